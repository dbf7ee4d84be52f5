using UnityEngine;

/// <summary>
/// Turns this object gradually toward the average position of m_Transforms plus a fixed offset,
/// blending part of the way each frame.
/// </summary>
public class LOOKAT : MonoBehaviour {

    public Transform[] m_Transforms;
    public float m_XOff;
    public float m_YOff;
    public float m_ZOff;
    public float m_fSpeed = 0.01f;

	// Use this for initialization
	void Start () {
	
	}
	
	void Update () 
    {
        Vector3 target = new Vector3(0, 0, 0);
        foreach (Transform t in m_Transforms)
        {
            target += t.position;
        }
        target /= m_Transforms.Length;
        target.x += m_XOff;
        target.y += m_YOff;
        target.z += m_ZOff;

        Vector3 targetDir = target - transform.position;
        Quaternion lookDir = Quaternion.LookRotation(targetDir);
        // Moving a fixed fraction per frame eases the turn. At 0.01, each frame covers 1% of the
        // remaining angle.
        transform.rotation = Quaternion.Slerp(transform.rotation, lookDir, m_fSpeed);
	}
}
