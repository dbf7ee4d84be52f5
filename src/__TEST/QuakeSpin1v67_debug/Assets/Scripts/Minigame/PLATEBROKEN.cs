/*
 * Lets broken plate pieces move under physics for m_fPhysXTime seconds, then, once only, freezes
 * the pieces and removes the rigidbody from the root and each direct child.
 */
using UnityEngine;

public class PLATEBROKEN: MonoBehaviour 
{
	private float m_fTimer;
	public float m_fPhysXTime = 3.0f;
	private bool m_bPhysxEnabled = true;
	
	void Start()
	{
		m_fTimer = 0.0f;
	}
	
	void Update()
	{
		m_fTimer += Time.deltaTime;
		if ( m_bPhysxEnabled && m_fTimer >= m_fPhysXTime )
		{
			rigidbody.isKinematic = true;
			Destroy( rigidbody );
			for ( int i=0; i<transform.GetChildCount(); i++ )
			{
				transform.GetChild(i).rigidbody.isKinematic = true;
				Destroy( transform.GetChild(i).rigidbody );	
			}
			m_bPhysxEnabled = false;
		}
	}
}
