/*
 * Pops balloons that touch the knife tip's trigger. At Start it finds the manager object by name,
 * preferring KNIFETHROWMANAGER and falling back to the tutorial manager. On each balloon hit it
 * plays its audio, destroys the balloon, reports the hit to whichever manager was found and spawns
 * an optional effect.
 */
using UnityEngine;

public class KNIFETIP : MonoBehaviour
{
	private KNIFETHROWMANAGER m_NewKnifeBoardScript;
	private KNIFETHROWMANAGER_TUTORIAL m_NewKnifeBoardTutorialScript;
	public GameObject ParticleEffect;

	// Use this for initialization
	void Start ()
	{
		m_NewKnifeBoardScript = GameObject.Find("go_KnifeThrowingManager").GetComponent<KNIFETHROWMANAGER>();
		if (m_NewKnifeBoardScript == null)
		{
			m_NewKnifeBoardTutorialScript = GameObject.Find("go_KnifeThrowingManager").GetComponent<KNIFETHROWMANAGER_TUTORIAL>();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	void OnCollisionEnter (Collision TheCollision)
	{

	}

	void OnTriggerEnter (Collider TheCollider)
	{
		if(TheCollider.gameObject.tag == "BalloonInstance")
		{
			// The effect spawns at the balloon's centre, while the manager is told the tip's own
			// position.
			Vector3 a_PopPosition = TheCollider.gameObject.transform.position;

			audio.Play();

			Destroy(TheCollider.gameObject);

			if(m_NewKnifeBoardTutorialScript)
			{
				m_NewKnifeBoardTutorialScript.BalloonPopped(this.transform.position);
			}
			else
			{
				m_NewKnifeBoardScript.BalloonPopped(this.transform.position);
			}

			if (ParticleEffect!=null)
				Instantiate( ParticleEffect, a_PopPosition, Quaternion.identity );
		}
	}
}
