/*
 * Plays the tap gesture animation on a spawned effect. If the effect appears while time is scaled,
 * its child-linked destroy components and its particles are removed. It then destroys itself after
 * the sequence length, regardless of time scale. An effect spawned at normal speed is destroyed as
 * soon as time scaling changes.
 */
using UnityEngine;

public class TAP_VISUAL : MonoBehaviour
{	
    public bool bStartedPaused;
	void Start ()
	{
		ANIMATIONCONTROLLER AC = this.GetComponentInChildren<ANIMATIONCONTROLLER>();

		int animID = 0;
		AC.AddAnimationSequence(animID, new string[] { "anim_GestureTap" } );
		AC.PlayNow_EmptyQueue(0, animID );
		AC.DefaultSequence = -1;

		// Recorded once, so Update can tell an effect made during a pause from one made before it.
		this.bStartedPaused = (Time.timeScale != 1.0f);

		if(this.bStartedPaused)
		{
			DESTROYWITHCHILDREN[] DWC = this.GetComponentsInChildren<DESTROYWITHCHILDREN>();
			foreach(DESTROYWITHCHILDREN dwc in DWC)
			{
				Destroy(dwc);
			}

			ParticleEmitter[] P = this.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter p in P)
			{
				Destroy(p.gameObject);
			}


			
			DESTROYWITHTIME DWT = this.gameObject.AddComponent<DESTROYWITHTIME>();
			DWT.m_IgnoreTimescale = true;
			DWT.m_LifeTime = AC.GetSequenceLength(animID);
			
			AC.m_bAnimateIgnoringTimescale = true;
		}
	}
	
	void Update()
	{
		if(Time.timeScale != 1.0f && this.bStartedPaused == false )
		{
			Destroy(this.gameObject);
		}
	}
}
