/*
 * Plays a fade on a drag-gesture visual and destroys the object when the callback at 0.8 on that
 * animation fires. If Time.timeScale is not 1 at spawn, the particles are removed and the timed
 * trail replaces the ordinary one. If the time scale leaves 1 after an unpaused start, Update
 * destroys the object at once.
 */
using UnityEngine;

public class DRAG_VISUAL : MonoBehaviour {
	public bool bStartedPaused = false;
	// Use this for initialization
	void Start () {
		ANIMATIONCONTROLLER ac = GetComponentInChildren<ANIMATIONCONTROLLER>();
		ac.AddAnimationSequence(0,new string[] {"anim_GestureDragFade"});
		ac.AddCallback("anim_GestureDragFade",0.8f,KillNow);
		TrailRenderer trail = transform.FindChild("FingerPos_Trail").GetComponent<TrailRenderer>();
		
		trail.material.renderQueue = transform.FindChild("Mask").renderer.sharedMaterial.renderQueue + 1;
		// Both trail components get the same queue, one after the mask, so whichever is enabled
		// draws after it.
		transform.FindChild("FingerPos_Trail").GetComponent<TimedTrailRenderer>().RenderQueue = transform.FindChild("Mask").renderer.sharedMaterial.renderQueue + 1;

		bStartedPaused =(Time.timeScale!=1.0f);
		if(bStartedPaused)
		{
			foreach (ParticleEmitter pe in GetComponentsInChildren<ParticleEmitter>())
			{
				Destroy(pe.gameObject);
			}

			foreach (TrailRenderer tr in GetComponentsInChildren<TrailRenderer>())
			{
				tr.enabled = false;
				tr.GetComponent<TimedTrailRenderer>().enabled = true;
			}
		}
		else
		{
			foreach (TrailRenderer tr in GetComponentsInChildren<TrailRenderer>())
			{
				tr.enabled = true;
				tr.GetComponent<TimedTrailRenderer>().enabled = false;
			}
		}
	}

	void Update () {
		if(Time.timeScale!=1.0f && !bStartedPaused)
		{
			KillNow();
		}
	}
	void KillNow(){Destroy(this.gameObject);}
}
