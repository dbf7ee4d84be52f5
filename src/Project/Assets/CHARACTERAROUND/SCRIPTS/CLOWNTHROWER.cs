/*
 * Drives the pie-throwing clown. Each frame it turns toward the camera's pie trajectory, flattened
 * to the ground plane, and queues a pie grab whenever the active manager reports pies left.
 * ThrowPie plays the throw. Animation callbacks then show the hand pie partway through the grab
 * and, on release, spawn a PIESCRIPT projectile aimed at the camera's aim point.
 * TUTORIAL_SWITCH.TutorialActive decides whether the normal or the tutorial manager is asked.
 */
using UnityEngine;

public class CLOWNTHROWER : MonoBehaviour {
	
	private enum THROWERANIMS
	{
		IDLE,
		GETPIE,
		THROWPIE,
	}
	
	public GameObject PiePrefab;
	
	private CLOWNAROUNDMANAGER m_ManagerScript;
	private CLOWNAROUNDMANAGER_TUTORIAL m_TutorialManagerScript;
	private CA_CAMERA m_CamerScript;
	
	
	GameObject HandPie = null;
	
	ANIMATIONWRAPPER AnimWrapper = null;
	bool m_bAnimHasPie = false;
	/// <summary>
	/// Once set, pies are never checked again and the clown stays idle.
	/// </summary>
	bool m_bNoMorePies = false;
	
	bool UsedMath = false;
	Vector3 UsedTraj = Vector3.zero;
	Vector3 EndPoint = Vector3.zero;
	Vector3 StartPoint = Vector3.zero;
	public float ThrowPower = 1.0f;
	
	/// <summary>
	/// The tutorial manager is looked up once, in the first Update where the tutorial is active.
	/// </summary>
	bool bGotTutorial = false;
	
	// Use this for initialization
	void Start () {
		m_ManagerScript = GameObject.FindGameObjectWithTag("GameController").GetComponent<CLOWNAROUNDMANAGER>();
		m_CamerScript = FRONTENDCONTROLLER.SceneCamera.GetComponent<CA_CAMERA>();
		
		AnimWrapper = GetComponent<ANIMATIONWRAPPER>();
		
		HandPie = GameObject.FindGameObjectWithTag("KnifeHolding");
		
		AnimWrapper.AddAnimationSequence((int)THROWERANIMS.IDLE, "Idle Loop");
		AnimWrapper.AddAnimationSequence((int)THROWERANIMS.GETPIE, "Get Out Pie", "Hold Pie");
		AnimWrapper.AddAnimationSequence((int)THROWERANIMS.THROWPIE, "Throw Pie into Idle");
		
		AnimWrapper.QueueSequenceNow((int)THROWERANIMS.IDLE, 0.2f, true);
		
		// 25.0f/30.0f is about 0.83 into the grab clip.
		AnimWrapper.AddCallback("Get Out Pie", 25.0f/30.0f, "OnGrabPie");
		AnimWrapper.AddCallback("Throw Pie into Idle", 0.1f, "OnReleasePie");
		
		HandPie.renderer.enabled = false;
	}
	
	void OnGrabPie(AnimationEvent AE) {
		HandPie.renderer.enabled = true;
	}
	
	void OnReleasePie(AnimationEvent AE) {
		HandPie.renderer.enabled = false;
		
		GameObject ThrownPie = (GameObject)Instantiate(PiePrefab, HandPie.transform.position, HandPie.transform.rotation);
		
		Vector3 UsageVec;
		Vector3 HandPos = HandPie.transform.position;
		Vector3 AimAtPoint = m_CamerScript.GetAimPosition();
		// If no trajectory is found, it falls back to a straight unit vector toward the aim point,
		// so the launch speed equals ThrowPower. PIESCRIPT uses ApplyForce directly as the pie's
		// velocity.
		if(!MYMATH.GetPhysicsAimTrajectory(HandPos, AimAtPoint, ThrowPower, out UsageVec))
		{
			UsageVec = (m_CamerScript.GetAimPosition() - HandPie.transform.position).normalized;
		}
		
		ThrownPie.GetComponent<PIESCRIPT>().ApplyForce = UsageVec * ThrowPower;
		
	}
	
	// Update is called once per frame
	void Update () {
		if(TUTORIAL_SWITCH.TutorialActive && !bGotTutorial) {
			m_TutorialManagerScript = GameObject.FindGameObjectWithTag("GameController").GetComponent<CLOWNAROUNDMANAGER_TUTORIAL>();
			bGotTutorial = true;
		}
		
		
		if(UsedMath)
		{
			Debug.DrawLine(StartPoint, StartPoint + UsedTraj*3);
		}
		
		// Queues one grab per pie: m_bAnimHasPie blocks further grabs until ThrowPie clears it.
		if(!m_bAnimHasPie && !m_bNoMorePies) {
			bool PieCheck = (!TUTORIAL_SWITCH.TutorialActive ? 
								m_ManagerScript.HasPiesLeft() : m_TutorialManagerScript.HasPiesLeft());
			if(PieCheck) {
				AnimWrapper.QueueSequenceAtEnd((int)THROWERANIMS.GETPIE, true);
				m_bAnimHasPie = true;
			}
			else {
				AnimWrapper.QueueSequenceAtEnd((int)THROWERANIMS.IDLE, true);
				m_bNoMorePies = true;
			}
		}
		
		Vector3 NewRot = m_CamerScript.GetPieTrajectory();
		// Zeroing y keeps the clown upright by turning it only about the vertical axis.
		NewRot.y = 0;
		transform.rotation = Quaternion.LookRotation(NewRot, Vector3.up);
	}
	
	/// <summary>
	/// Clearing m_bAnimHasPie lets the next Update queue another grab after the throw, if pies
	/// remain.
	/// </summary>
	public void ThrowPie() {
		
		PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_THROWPIE);
		
		AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.CA_THROW);
		AnimWrapper.QueueSequenceNow((int)THROWERANIMS.THROWPIE, 0.1f, false);
		HandPie.renderer.enabled = true;
		m_bAnimHasPie = false;
	}
}
