/*
 * Destroys its object once m_LifeTime seconds have passed. Age is counted with
 * PERSISTANTCONTROL.realDelta when m_IgnoreTimescale is set, and with Time.deltaTime otherwise.
 */
using UnityEngine;

public class DESTROYWITHTIME : MonoBehaviour {

	private float m_Age;
	public float m_LifeTime = 2.0f;
	public bool m_IgnoreTimescale;

	void Update () {
	    if( m_IgnoreTimescale )	
		{
			m_Age += PERSISTANTCONTROL.realDelta;	
		}
		else
		{
			m_Age += Time.deltaTime;
		}
		if( m_Age >= m_LifeTime )
		{
			Destroy(this.gameObject);
		}
	}
}
