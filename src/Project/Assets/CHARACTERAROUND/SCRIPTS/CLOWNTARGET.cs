/*
 * Runs one shootable clown target in one of four modes chosen by ClownType: walker, runner,
 * unicycle rider on a wire, or trapeze. Start registers each mode's animation sequences. Unicycle
 * riders are spawned later by CreateUniCycleClown, and the trapeze stays frozen until
 * StartTrapezeClown. OnHit plays a hit reaction, gated by m_bReacting so that one hit counts per
 * reaction. OnExitTrigger, reached from exit volumes, decides whether the clown has reached the
 * far side, reports the exit once to the game or tutorial manager and removes the clown or rider.
 */
using UnityEngine;

public class CLOWNTARGET : CA_TARGET {
	
	public enum CLOWNTYPE
	{
		WALKER = 100,
		RUNNER = 101,
		UNICYCLE = 102,
		TRAPEZE = 103,
	}
	
	/// <summary>
	/// These values serve as sequence IDs on every controller used here, so the same number can be
	/// registered on more than one controller.
	/// </summary>
	public enum TARGETANIMS
	{
		WALK1M,
		WALKTRIP,
		RUN2M,
		RUNHITREACT,
		WIRELOOP,
		CYCLEPEDAL1,
		CYCLEPEDAL2,
		CYCLEHITREACT,
		TRAPEZESWING,
		TRAPEZECLOWN,
	}
	
	/// <summary>
	/// Static and shared by every clown; TUTORIAL_SWITCH.TutorialActive picks which one is called.
	/// They are used without a null check, so the matching one must be assigned before any exit is
	/// reported.
	/// </summary>
	public static CLOWNAROUNDMANAGER m_Manager = null;
	public static CLOWNAROUNDMANAGER_TUTORIAL m_TutorialManager = null;
	
	public CLOWNTYPE ClownType;
	/// <summary>
	/// Playback speed of the wire loop that carries the unicycle; each unicycle hit flips its sign
	/// to reverse the direction of travel.
	/// </summary>
	public float CycleSpeed = 1.0f;
	public float SwingSpeed = 0.2f;
	public GameObject UniCycleClownPrefab;
	
	public STARTPOS StartPos = STARTPOS.LEFT_LAYER1;
	
	ANIMATIONCONTROLLER AnimCtrl = null;
	/// <summary>
	/// Set on the first hit so that later hits are ignored until it clears. It clears in Update
	/// once the walk or run loop plays again, or when a unicycle rider exits.
	/// </summary>
	bool m_bReacting = false;
	
	
	bool m_bHasUniCycleClown = false;
	GameObject m_UniCycleClownDummy = null;
	ANIMATIONCONTROLLER AnimCtrlUnicycleBike = null;
	ANIMATIONCONTROLLER AnimCtrlUnicycleClown = null;
	
	bool m_bSwinging = false;
	ANIMATIONCONTROLLER AnimCtrlTrapezeClown = null;
	
	/// <summary>
	/// Keeps OnTargetExit to one call per run; CreateUniCycleClown and StartTrapezeClown reset it.
	/// </summary>
	bool m_bExited = false;
	
	/// <summary>
	/// Seconds since the unicycle rider spawned. OnExitTrigger ignores exits while it is 2 or less,
	/// and a hit sets it to 3 so exits count at once.
	/// </summary>
	float m_fAllowDestroy = 0;
	
	// Use this for initialization
	void Start () {
		switch(ClownType)
		{
		case CLOWNTYPE.WALKER:
			AnimCtrl = GetComponent<ANIMATIONCONTROLLER>();
			AnimCtrl.AddAnimationSequence((int)TARGETANIMS.WALK1M, "Walk Loop 1m");
			AnimCtrl.AddAnimationSequence((int)TARGETANIMS.WALKTRIP, "Walk Trip into Idle");
			AnimCtrl.DefaultSequence = (int)TARGETANIMS.WALK1M;
			break;
		case CLOWNTYPE.RUNNER:
			AnimCtrl = GetComponent<ANIMATIONCONTROLLER>();
			AnimCtrl.AddAnimationSequence((int)TARGETANIMS.RUN2M, "Run Loop 2m");
			AnimCtrl.AddAnimationSequence((int)TARGETANIMS.RUNHITREACT, "Run Hit React");
			AnimCtrl.DefaultSequence = (int)TARGETANIMS.RUN2M;
			break;
		case CLOWNTYPE.UNICYCLE:
			AnimCtrl = GetComponent<ANIMATIONCONTROLLER>();
			AnimCtrl.AddAnimationSequence((int)TARGETANIMS.WIRELOOP, "Loop");
			// No registered sequence is made the default here; the wire loop starts only when
			// CreateUniCycleClown plays it.
			AnimCtrl.DefaultSequence = -1;
			// The rider prefab is parented under this bone. If the path is missing, FindChild
			// returns null and .gameObject throws.
			m_UniCycleClownDummy = transform.FindChild("wire_Bone06/ClownDummy").gameObject;
			break;
		case CLOWNTYPE.TRAPEZE:
			AnimCtrl = transform.FindChild("TargetTrapeze").GetComponent<ANIMATIONCONTROLLER>();
			AnimCtrl.AddAnimationSequence((int)TARGETANIMS.TRAPEZESWING, "Trapeze - Loop");
			AnimCtrl.DefaultSequence = -1;
			
			// Starts the swing and then sets its speed to 0, which holds the trapeze and its clown
			// in their first pose until StartTrapezeClown speeds them up.
			AnimCtrl.PlayNow_EmptyQueue(0, (int)TARGETANIMS.TRAPEZESWING);
			AnimCtrl.SetAnimationSpeed(0, 0.0f);
			
			AnimCtrlTrapezeClown = transform.FindChild("TargetTrapeze/Clown01_M").GetComponent<ANIMATIONCONTROLLER>();
			AnimCtrlTrapezeClown.AddAnimationSequence((int)TARGETANIMS.TRAPEZECLOWN, "Trapeze - Loop");
			AnimCtrlTrapezeClown.DefaultSequence = (int)TARGETANIMS.TRAPEZECLOWN;
			AnimCtrlTrapezeClown.PlayNow_EmptyQueue(0, (int)TARGETANIMS.TRAPEZECLOWN);
			AnimCtrlTrapezeClown.SetAnimationSpeed(0, 0.0f);
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Counts up for every type, but only unicycle exits read it.
		m_fAllowDestroy += Time.deltaTime;
		switch(ClownType)
		{
		case CLOWNTYPE.WALKER:
			// Once the walk loop is playing again after the trip, the clown can react to a new
			// hit.
			if (AnimCtrl.IsPlaying(0, (int)TARGETANIMS.WALK1M)) {
				m_bReacting = false;
			}
			break;
		case CLOWNTYPE.RUNNER:
			if (AnimCtrl.IsPlaying(0, (int)TARGETANIMS.RUN2M)) {
				m_bReacting = false;
			}
			break;
		case CLOWNTYPE.TRAPEZE:
			// While swinging, the swing clip no longer playing means the run is over. The exit is
			// reported here because OnExitTrigger does nothing for trapeze clowns.
			if (m_bSwinging && !AnimCtrl.IsPlaying(0, (int)TARGETANIMS.TRAPEZESWING))
			{
				if (!m_bExited) {
					if(!TUTORIAL_SWITCH.TutorialActive) {
						m_Manager.OnTargetExit(this);
					}
					else {
						m_TutorialManager.OnTargetExit(this);
					}
				}
				m_bExited = true;
				m_bSwinging = false;
			}
			break;
		}
	}
	
	/// <summary>
	/// Does nothing if a rider already exists or the clown is not a unicycle. It restarts the wire
	/// loop forward, resets the exit timer, spawns the rider prefab at the dummy bone with a zeroed
	/// local transform, and registers the same three sequences on the bike and on the clown inside
	/// it.
	/// </summary>
	public void CreateUniCycleClown(CA_TARGET.STARTPOS start) {
		if(!m_bHasUniCycleClown && ClownType == CLOWNTYPE.UNICYCLE) {
			m_bExited = false;
			m_bHasUniCycleClown = true;
			StartPos = start;
			
			AnimCtrl.SetAnimationSpeed(0, CycleSpeed);
			AnimCtrl.PlayNow_EmptyQueue(0, (int)TARGETANIMS.WIRELOOP);
			
			m_fAllowDestroy = 0;
			
			AnimCtrlUnicycleBike = ((GameObject)Instantiate(UniCycleClownPrefab)).GetComponent<ANIMATIONCONTROLLER>();
			AnimCtrlUnicycleBike.AddAnimationSequence((int)TARGETANIMS.CYCLEPEDAL1, "Unicycle - Pedle Loop 1m");
			AnimCtrlUnicycleBike.AddAnimationSequence((int)TARGETANIMS.CYCLEPEDAL2, "Unicycle - Pedle Loop Other Direction 1m");
			AnimCtrlUnicycleBike.AddAnimationSequence((int)TARGETANIMS.CYCLEHITREACT, "Unicycle - Hit React 2m");
			AnimCtrlUnicycleBike.DefaultSequence = (int)TARGETANIMS.CYCLEPEDAL1;
			AnimCtrlUnicycleBike.transform.parent = m_UniCycleClownDummy.transform;
			AnimCtrlUnicycleBike.transform.localPosition = Vector3.zero;
			AnimCtrlUnicycleBike.transform.localRotation = Quaternion.identity;
			
			// The rider's clown controller is searched for under the prefab's first child, so the
			// prefab must keep that layout.
			AnimCtrlUnicycleClown = AnimCtrlUnicycleBike.transform.GetChild(0).GetComponentInChildren<ANIMATIONCONTROLLER>();
			AnimCtrlUnicycleClown.AddAnimationSequence((int)TARGETANIMS.CYCLEPEDAL1, "Unicycle - Pedle Loop 1m");
			AnimCtrlUnicycleClown.AddAnimationSequence((int)TARGETANIMS.CYCLEPEDAL2, "Unicycle - Pedle Loop Other Direction 1m");
			AnimCtrlUnicycleClown.AddAnimationSequence((int)TARGETANIMS.CYCLEHITREACT, "Unicycle - Hit React 2m");
			AnimCtrlUnicycleClown.DefaultSequence = (int)TARGETANIMS.CYCLEPEDAL1;
			
			// Mirrors the whole target by the sign of its x scale while keeping the size: left
			// starts get a positive x, right starts a negative one. For example, -1.2 becomes 1.2
			// for a left start.
			switch(StartPos)
			{
			case STARTPOS.LEFT_LAYER1:
			case STARTPOS.LEFT_LAYER2:
			case STARTPOS.LEFT_LAYER3:
				Vector3 LVec = transform.localScale;
				LVec.x = Mathf.Abs(LVec.x);
				transform.localScale = LVec;
				break;
			case STARTPOS.RIGHT_LAYER1:
			case STARTPOS.RIGHT_LAYER2:
			case STARTPOS.RIGHT_LAYER3:
				Vector3 RVec = transform.localScale;
				RVec.x = -Mathf.Abs(RVec.x);
				transform.localScale = RVec;
				break;
			}
		}
	}
	
	/// <summary>
	/// Uses AnimCtrl and AnimCtrlTrapezeClown as Start set them up, so the object must already have
	/// been TRAPEZE when Start ran. Update reports the exit when the swing ends.
	/// </summary>
	public void StartTrapezeClown(CA_TARGET.STARTPOS start) {
		ClownType = CLOWNTYPE.TRAPEZE;
		StartPos = start;
		m_bSwinging = true;
		m_bExited = false;
		
		AnimCtrl.PlayNow_EmptyQueue(0, (int)TARGETANIMS.TRAPEZESWING);
		AnimCtrl.SetAnimationSpeed(0,SwingSpeed);
		
		AnimCtrlTrapezeClown.PlayNow_EmptyQueue(0, (int)TARGETANIMS.TRAPEZECLOWN);
		AnimCtrlTrapezeClown.SetAnimationSpeed(0, 1.0f);
			
		// The mirroring here is the reverse of the unicycle's: right starts get a positive x scale
		// and left starts a negative one.
		switch(StartPos)
		{
		case STARTPOS.RIGHT_LAYER1:
		case STARTPOS.RIGHT_LAYER2:
		case STARTPOS.RIGHT_LAYER3:
			Vector3 LVec = transform.localScale;
			LVec.x = Mathf.Abs(LVec.x);
			transform.localScale = LVec;
			break;
		case STARTPOS.LEFT_LAYER1:
		case STARTPOS.LEFT_LAYER2:
		case STARTPOS.LEFT_LAYER3:
			Vector3 RVec = transform.localScale;
			RVec.x = -Mathf.Abs(RVec.x);
			transform.localScale = RVec;
			break;
		}
	}
	
	public override void OnHit(HITAREA hit) {
		if(!m_bReacting) {
			m_bReacting = true;
			switch(ClownType)
			{
			case CLOWNTYPE.WALKER:
				AnimCtrl.PlayNow_EmptyQueue(0, (int)TARGETANIMS.WALKTRIP);
				break;
			case CLOWNTYPE.RUNNER:
				AnimCtrl.PlayNow_EmptyQueue(0, (int)TARGETANIMS.RUNHITREACT);
				break;
			case CLOWNTYPE.UNICYCLE:
				if(AnimCtrlUnicycleBike != null && AnimCtrlUnicycleClown != null && m_bHasUniCycleClown) {
					// 3 is above the 2-second threshold in OnExitTrigger, so a rider that has been
					// hit can leave straight away.
					m_fAllowDestroy = 3.0f;
					AnimCtrlUnicycleBike.PlayNow_EmptyQueue(0, (int)TARGETANIMS.CYCLEHITREACT);
					AnimCtrlUnicycleClown.PlayNow_EmptyQueue(0, (int)TARGETANIMS.CYCLEHITREACT);
					// Each hit toggles the pedal loop and the sign of the wire speed, so the rider
					// turns around. With CycleSpeed 1 the speed goes 1, -1, 1 over successive
					// hits.
					if(AnimCtrlUnicycleBike.DefaultSequence == (int)TARGETANIMS.CYCLEPEDAL1)
					{
						AnimCtrlUnicycleBike.DefaultSequence = (int)TARGETANIMS.CYCLEPEDAL2;
						AnimCtrlUnicycleClown.DefaultSequence = (int)TARGETANIMS.CYCLEPEDAL2;
						AnimCtrl.SetAnimationSpeed(0, -CycleSpeed);
					}
					else
					{
						AnimCtrlUnicycleBike.DefaultSequence = (int)TARGETANIMS.CYCLEPEDAL1;
						AnimCtrlUnicycleClown.DefaultSequence = (int)TARGETANIMS.CYCLEPEDAL1;
						AnimCtrl.SetAnimationSpeed(0, CycleSpeed);
					}
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns true when the target used the exit; EXITTRIGGER then destroys the marker. Trapeze
	/// clowns always return false.
	/// </summary>
	public override bool OnExitTrigger(bool isLeft) {
		switch(ClownType)
		{
		case CLOWNTYPE.WALKER:
		case CLOWNTYPE.RUNNER:
			// A StartPos whose integer value is below 3 counts as a left start, and only the
			// trigger on the other side counts. For example, with value 0 and a left trigger the
			// values are equal, so the exit is ignored; a right trigger counts.
			if(isLeft != ((int)StartPos < 3)) {
				if (!m_bExited) {
					if(!TUTORIAL_SWITCH.TutorialActive) {
						m_Manager.OnTargetExit(this);
					}
					else {
						m_TutorialManager.OnTargetExit(this);
					}
				}
				m_bExited = true;
				Destroy(gameObject);
				return true;
			}
			break;
		case CLOWNTYPE.UNICYCLE:
			if(m_fAllowDestroy <= 2.0f) {
				return false;
			}
			if(AnimCtrlUnicycleBike != null && AnimCtrlUnicycleClown != null && m_bHasUniCycleClown) {
				bool bLeft = ((int)StartPos < 3);
				// After an odd number of hits the rider is heading back, so the side that counts
				// as the exit flips.
				if(AnimCtrlUnicycleBike.DefaultSequence == (int)TARGETANIMS.CYCLEPEDAL2) {
					bLeft = !bLeft;
				}
				if(isLeft != bLeft) {
					m_bReacting = false;
					// Only the rider is destroyed. The wire object stays, and clearing
					// m_bHasUniCycleClown lets CreateUniCycleClown spawn a new rider.
					Destroy(AnimCtrlUnicycleBike.gameObject);
					if(!m_bExited) {
						if(!TUTORIAL_SWITCH.TutorialActive) {
							m_Manager.OnTargetExit(this);
						}
						else {
							m_TutorialManager.OnTargetExit(this);
						}
					}
					m_bExited = true;
					m_bHasUniCycleClown = false;
					AnimCtrlUnicycleBike = null;
					AnimCtrlUnicycleClown = null;
					return true;
				}
			}
			break;
		}
		return false;
	}
}
