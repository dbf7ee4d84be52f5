using UnityEngine;

/// <summary>
/// Turns toward m_Performer at a capped rate each frame.
/// </summary>
public class CAMERALOOKAT : MonoBehaviour
{
	public Transform m_Performer;
	public float m_fRotSpeed = 180f;	// 180 degrees per second as default

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Rotation is capped at m_fRotSpeed degrees per second, so the default of 180 gives at
		// most a half turn per second.
		transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(m_Performer.position - transform.position), m_fRotSpeed * Time.deltaTime);
	}
}
