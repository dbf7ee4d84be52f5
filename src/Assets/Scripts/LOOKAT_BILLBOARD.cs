using UnityEngine;

/// <summary>
/// Turns this object gradually toward the average position of m_Transforms plus an offset. It uses
/// the direction to m_Camera as the up hint, so the object rolls to keep that side toward the
/// camera.
/// </summary>
public class LOOKAT_BILLBOARD : MonoBehaviour {

    public Transform[] m_Transforms;
    public Transform m_Camera;
    public float m_XOff;
    public float m_YOff;
    public float m_ZOff;
    public float m_fSpeed = 0.01f;

	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// LateUpdate runs after every Update, so the averaged positions are this frame's final ones.
	/// </summary>
	void LateUpdate () 
    {
        Vector3 target = new Vector3(0, 0, 0);
        // With no transforms, the target is just the offset measured from the world origin.
        if (m_Transforms.Length > 0)
        {
            foreach (Transform t in m_Transforms)
            {
                target += t.position;
            }
            target /= m_Transforms.Length;
        }
        target.x += m_XOff;
        target.y += m_YOff;
        target.z += m_ZOff;

        Vector3 targetDir = target - transform.position;
        Vector3 Upish = m_Camera.position - transform.position;

        Quaternion lookDir = Quaternion.LookRotation(targetDir, Upish);
   	    transform.rotation = Quaternion.Slerp(transform.rotation, lookDir, m_fSpeed);
	}

}
