/*
 * Plays the hold gesture animation as the default sequence of a child ANIMATIONCONTROLLER, and
 * picks its trail and particle effects by whether the game ran at time scale 1 when it spawned.
 */
using UnityEngine;

public class HOLD_VISUAL : MonoBehaviour {

	public bool bStartedPaused;

	// Use this for initialization
	void Start () {
		ANIMATIONCONTROLLER controller =  GetComponentInChildren<ANIMATIONCONTROLLER>();
		int iDefault = 0;
		controller.AddAnimationSequence( iDefault, "anim_GestureHold" );
		controller.PlayNow_EmptyQueue( 0, iDefault );
		controller.DefaultSequence = iDefault;

		// Any time scale other than exactly 1, slowed or sped up, counts as paused here.
		bStartedPaused = ( Time.timeScale != 1 );

		if( bStartedPaused )
		{
			foreach( DESTROYWITHCHILDREN Obj in GetComponentsInChildren<DESTROYWITHCHILDREN>() )
			{
				Destroy( Obj );
			}
			// Particle emitters are removed together with their whole game objects, not only the
			// component.
			foreach( ParticleEmitter Obj in GetComponentsInChildren<ParticleEmitter>() )
			{
				Destroy( Obj.gameObject );
			}
			foreach( TrailRenderer Obj in GetComponentsInChildren<TrailRenderer>() )
			{
				Obj.enabled = false;
				Obj.GetComponent<TimedTrailRenderer>().enabled = true;
			}
		}
		else
		{
			foreach( TrailRenderer Obj in GetComponentsInChildren<TrailRenderer>() )
			{
				Obj.enabled = true;
				Obj.GetComponent<TimedTrailRenderer>().enabled = false;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Only an object spawned at normal speed removes itself when the scale changes; one
		// spawned paused stays.
		if( Time.timeScale != 1 && !bStartedPaused )
		{
			Destroy( gameObject );
		}
	
	}
}
