/*
 * A thrown pie. On its first physics step it takes ApplyForce as its velocity. The first tagged
 * contact other than the floor maps the tag to a HITAREA, finds the CLOWNTARGET above the hit
 * collider, calls OnHit and the manager's static OnHitTarget, and then splats. DoSplat spawns the
 * splat and broken prefabs, stops the whistle, plays a splat sound and destroys the pie.
 */
using UnityEngine;

public class PIESCRIPT : MonoBehaviour {
	
	public GameObject SplatPrefab;
	public GameObject BrokenPrefab;
	
	private bool m_bForceApplied = false;
	private bool m_bCollisionFound = false;
	private bool m_bFloorHit = false;
	public Vector3 ApplyForce = Vector3.zero;
	
	/// <summary>
	/// Tags are matched by comparing string hash codes, which are computed in Start.
	/// </summary>
	private int m_UntaggedHash = 0;
	private int m_BodyHash = 0;
	private int m_HeadHash = 0;
	private int m_ArmHash = 0;
	private int m_LegHash = 0;
	private int m_FootHash = 0;
	private int m_FloorHash = 0;
	
	AudioSource m_MyWhistle = null;
	
	// Use this for initialization
	void Start () {
		m_UntaggedHash = ("Untagged").GetHashCode();
		m_BodyHash = ("Body_Collider").GetHashCode();
		m_HeadHash = ("Head_Collider").GetHashCode();
		m_ArmHash  = ("Arm_Collider").GetHashCode();
		m_LegHash  = ("Leg_Collider").GetHashCode();
		m_FootHash = ("Foot_Collider").GetHashCode();
		m_FloorHash = ("Floor").GetHashCode();
		
		m_MyWhistle = AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.CA_WHISTLE);
	}
	
	// Update is called once per frame
	void Update () {
		if(m_bFloorHit) {
			DoSplat();
		}
	}
	
	void FixedUpdate () {
		
		if(!m_bForceApplied)
		{
			m_bForceApplied = true;
			
			// Setting velocity directly means ApplyForce is a speed in units per second, and the
			// pie's mass has no effect.
			rigidbody.velocity = ApplyForce;
		}
	}
	
	void FindAndCallTargetOnHit(GameObject go, CA_TARGET.HITAREA hitarea) {
		CLOWNTARGET Target = null;
		while(go != null && Target == null)
		{
			Target = go.GetComponent<CLOWNTARGET>();
			if(Target == null && go.transform.parent != null) {
				go = go.transform.parent.gameObject;
			}
			else {
				break;
			}
		}
		if(Target != null) {
			Target.OnHit(hitarea);
			if(!TUTORIAL_SWITCH.TutorialActive) {
				CLOWNAROUNDMANAGER.OnHitTarget(Target.ClownType, Target.StartPos, hitarea, transform.position);
			}
			else {
				CLOWNAROUNDMANAGER_TUTORIAL.OnHitTarget(Target.ClownType, Target.StartPos, hitarea, transform.position);
			}
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		// Collisions take the same path as triggers, so both kinds of collider give the same
		// result.
		OnTriggerEnter(collision.collider);
	}
	
	void OnTriggerEnter(Collider other) {
		
		// Only the first non-floor tagged contact counts.
		if(m_bCollisionFound) {
			return;
		}
		
		int hash = other.gameObject.tag.GetHashCode();
		
		if(hash == m_UntaggedHash) {
			return;
		}
		else if(hash == m_FloorHash) {
			// A floor hit splats on the next Update. A tagged contact arriving before then clears
			// this flag and splats at once.
			m_bFloorHit = true;
			return;
		}
		
		// Any tag other than the five body-part tags still ends the flight and splats, but calls
		// no OnHit.
		m_bFloorHit = false;
		m_bCollisionFound = true;
		
		if(hash == m_BodyHash) {
			FindAndCallTargetOnHit(other.gameObject, CA_TARGET.HITAREA.BODY);
		}
		else if(hash == m_HeadHash) {
			FindAndCallTargetOnHit(other.gameObject, CA_TARGET.HITAREA.HEAD);
		}
		else if(hash == m_ArmHash) {
			FindAndCallTargetOnHit(other.gameObject, CA_TARGET.HITAREA.ARM);
		}
		else if(hash == m_LegHash) {
			FindAndCallTargetOnHit(other.gameObject, CA_TARGET.HITAREA.LEG);
		}
		else if(hash == m_FootHash) {
			FindAndCallTargetOnHit(other.gameObject, CA_TARGET.HITAREA.FOOT);
		}
		
		DoSplat();
	}
	
	void DoSplat() {
		if(SplatPrefab != null) {
			Instantiate(SplatPrefab, transform.position, Quaternion.identity);
		}
		if(BrokenPrefab != null) {
			Instantiate(BrokenPrefab, transform.position, transform.rotation);
		}
		
		AUDIOPLAYER.KillOneShot(m_MyWhistle);
		
		// Random.Range(0, 3) yields 0, 1 or 2, so it picks CA_PIESPLAT1 or one of the next two
		// enum values.
		AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.CA_PIESPLAT1+Random.Range(0, 3));
		
		Destroy(gameObject);
	}
}
