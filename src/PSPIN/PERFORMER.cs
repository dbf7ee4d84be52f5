/*
 * Moves the plate-spinning performer between numbered pole positions and runs its pick-up, place
 * and spin actions, driven by one of two manager components on "go_PlateSpinningBase". The state
 * machine is read from the animation itself. Each Update, GetAction works out which clip is
 * playing. FinishAction chains follow-up clips when a clip has just ended. While the performer is
 * idle, Update either starts travelling to the manager's selected position or starts one pole
 * interaction. FadeAction is the single entry point for starting an action. It mirrors left/right
 * actions, applies instant root offsets, cross-fades the performer clip and plays the matching
 * pole clip.
 */
using UnityEngine;
using System.Collections;

public class PERFORMER : MonoBehaviour 
{
	/// <summary>
	/// Each value is an index into both PerformerAnimClips and PoleAnimClips. END equals the clip
	/// count (18), which GetAction's scan reaches when no clip is playing.
	/// </summary>
	public enum ACTION
	{
		NONE					= 0,
		IDLE					= 1,
		STEPRIGHT				= 2,//negative scale
		STEPLEFT				= 3,//negative scale
		PICKUP					= 4,
		GRABPOLEPLACING			= 5,
		PLACINGIDLE				= 6,
		PLACEPLATE				= 7,
		ENDPLACEPLATE			= 8,
		GRABPOLESPINNING		= 9,
		SPINPOLE				= 10,
		ENDGRABPOLE				= 11,
		TURNRIGHT_1M_I2S		= 12,//negative scale
		TURNLEFT_1M_I2S			= 13,//negative scale
		TURNRIGHT_1M_S2I		= 14,//negative scale
		TURNLEFT_1M_S2I			= 15,//negative scale
		SPRINTLOOP_2M			= 16,	
		SPRINTLOOP_1M			= 17,	
		
		END						= 18,
	};
	
	public float m_SideStepSpeed = 2.0f;
	public float m_GrabStepSpeed = 2.0f;
	public float m_RunSpeed = 4.0f;
	
	private GameObject m_Manager;
	private PSPINMANAGER    m_ManagerScript;
	private PSPINMANAGER_TUTORIAL    m_TutorialManagerScript;
	
	public float m_PickupAnimTime;
	public float m_PutOnPoleAnimTime;
	public float m_fAnimationTimer;
	
	private GameObject m_RightHandBone;
	
	private GameObject m_HoldingPlate;
	
	private bool m_bIsCarryingAPlate;
	
	/// <summary>
	/// Order must match ACTION, because GetAction turns the position of the playing clip back into
	/// an action.
	/// </summary>
	[System.NonSerialized]
	public  string[] PerformerAnimClips = new string[] {
		"None",
		"Idle",
		"Idle to step Left",
		"Idle to step right",
		"Idle - Pick Up Plate - Idle",
		"Idle - Grab Pole",
		"Grab Pole Idle",
		"Grab Pole Idle to Plate Spin on Pole",
		"Plate Spin to Idle",
		"Shake Pole",
		"tut_Shake Pole New",
		"Release Pole",
		"Turn Left 1m - idle to sprint",
		"Turn Right 1m - Idle to Sprint",
		"Turn Left 1m - Sprint to Idle",
		"Turn Right 1m - sprint to idle",
		"Sprint Loop 2m",
		"Sprint slower 1m",
	};
	
	/// <summary>
	/// Parallel to PerformerAnimClips; FadeAction skips the pole animation for any "None" entry.
	/// </summary>
	[System.NonSerialized]
	public  string[] PoleAnimClips = new string[] {
		"None",
		"Idle",
		"None",
		"None",
		"None",
		"Grab Pole",
		"Grab Pole Idle",
		"Grab Pole to Spin Plate",
		"Spin Plate",
		"Grab Pole Right Arm",
		"Shake Pole",
		"Release Pole",
		"None",
		"None",
		"None",
		"None",
		"None",
		"None",
	};
	
	/// <summary>
	/// m_LastActionFinished is non-NONE only on the frame after a clip stops, and it holds the
	/// action that stopped.
	/// </summary>
	private ACTION m_CurrentAction;
	private ACTION m_PreviousAction;
	private ACTION m_LastActionFinished;
	
	private PLATESTACK m_StackUsing;
	
	public Vector3 m_vZeroPos;//offscreen pos
	
	/// <summary>
	/// Compared with the manager's selected position ID, and used to look up the plate stack and
	/// the pole in front of the performer.
	/// </summary>
	private int m_iPerformerPosition;
	
	/// <summary>
	/// When set, FadeAction swaps left/right variants and several translations and position updates
	/// flip sign.
	/// </summary>
	public bool NegativeScale;
	
	public bool m_bTravelling;
	
	public bool m_bTravLeft;
	
	/// <summary>
	/// Positions still to cover on the current trip; FinishAction uses it to pick the next segment.
	/// </summary>
	public int m_iPositionsToTravel;

	public bool IsCarryingAPlate
	{
		get { return m_bIsCarryingAPlate; }
	}
	
	public int PerformerPosition
	{
		get { return m_iPerformerPosition; }
		set { m_iPerformerPosition = value; }
	}
	// Use this for initialization
	void Start () 
	{
		// The manager must be found before Reset, because Reset's FadeAction asks the manager for
		// the pole at position 0.
		m_Manager = GameObject.Find("go_PlateSpinningBase");
		m_ManagerScript = m_Manager.GetComponent<PSPINMANAGER>();
		if(!m_ManagerScript)
		{
			m_TutorialManagerScript = m_Manager.GetComponent<PSPINMANAGER_TUTORIAL>();	
		}
		m_RightHandBone = GameObject.Find("Point_PlatePos");
		m_HoldingPlate = null;
		
		// Clip speeds scale playback, so the pickup timer in Update divides by m_GrabStepSpeed to
		// stay aligned with the clip.
		animation[PerformerAnimClips[(int)ACTION.STEPRIGHT]].speed = m_SideStepSpeed;
		animation[PerformerAnimClips[(int)ACTION.STEPLEFT]].speed = m_SideStepSpeed;
		
		animation[PerformerAnimClips[(int)ACTION.TURNRIGHT_1M_I2S]].speed = m_RunSpeed;
		animation[PerformerAnimClips[(int)ACTION.TURNLEFT_1M_I2S]].speed = m_RunSpeed;
		animation[PerformerAnimClips[(int)ACTION.TURNRIGHT_1M_S2I]].speed = m_RunSpeed;
		animation[PerformerAnimClips[(int)ACTION.TURNLEFT_1M_S2I]].speed = m_RunSpeed;
		animation[PerformerAnimClips[(int)ACTION.SPRINTLOOP_2M]].speed = m_RunSpeed;
		animation[PerformerAnimClips[(int)ACTION.SPRINTLOOP_1M]].speed = m_RunSpeed;
		
		animation[PerformerAnimClips[(int)ACTION.PICKUP]].speed = m_GrabStepSpeed;
		animation[PerformerAnimClips[(int)ACTION.GRABPOLEPLACING]].speed = m_GrabStepSpeed;
		animation[PerformerAnimClips[(int)ACTION.PLACEPLATE]].speed = m_GrabStepSpeed;
		animation[PerformerAnimClips[(int)ACTION.ENDPLACEPLATE]].speed = m_GrabStepSpeed;
		animation[PerformerAnimClips[(int)ACTION.GRABPOLESPINNING]].speed = m_GrabStepSpeed;
		animation[PerformerAnimClips[(int)ACTION.ENDGRABPOLE]].speed = m_GrabStepSpeed;
		
		Reset();		
	}
	
	public void PlateStackInit()
	{
		System.Collections.ArrayList plateStacks = new System.Collections.ArrayList ();
		GameObject[] bowls = GameObject.FindGameObjectsWithTag("PlateStack");
		foreach(GameObject bowl in bowls) 
		{
			plateStacks.Add(bowl.GetComponent<PLATESTACK>());
		}
	}
	
	/// <summary>
	/// Scans every object tagged "PlateStack" on each call and returns the first whose m_iPosID
	/// matches, or null.
	/// </summary>
	private PLATESTACK FindStack(int iPos)
	{
		GameObject[] bowls = GameObject.FindGameObjectsWithTag("PlateStack");
		foreach(GameObject bowl in bowls) 
		{
			if(bowl.GetComponent<PLATESTACK>().m_iPosID == iPos)
			{
				return bowl.GetComponent<PLATESTACK>();
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Requires a held plate; re-enables its PLATE component and lets it fall instead of being
	/// placed.
	/// </summary>
	private void DropPlate()
	{
		m_HoldingPlate.GetComponent<PLATE>().enabled = true;
		m_HoldingPlate.GetComponent<PLATE>().InitDrop();
		m_bIsCarryingAPlate = false;
		m_HoldingPlate = null;	
	}
	
	/// <summary>
	/// Runs after animation each frame, so the held plate snaps to the animated hand bone rather
	/// than lagging one frame behind.
	/// </summary>
	void LateUpdate()
	{
		if(m_HoldingPlate != null)
		{
			m_HoldingPlate.transform.parent = transform;
			m_HoldingPlate.transform.position = m_RightHandBone.transform.position;
			m_HoldingPlate.transform.rotation = m_RightHandBone.transform.rotation;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Re-read every frame; the tutorial manager is used only when no PSPINMANAGER component is
		// present.
		m_ManagerScript = m_Manager.GetComponent<PSPINMANAGER>();
		if(!m_ManagerScript)
		{
			m_TutorialManagerScript = m_Manager.GetComponent<PSPINMANAGER_TUTORIAL>();	
		}
		// to allow plate to spawn on hand during anim
		if(animation.IsPlaying(PerformerAnimClips[(int)ACTION.PICKUP]))
		{
			m_fAnimationTimer += Time.deltaTime;
			// The plate appears partway through the pickup clip, e.g. m_PickupAnimTime 1.0 at
			// speed 2.0 spawns it after 0.5 s. The carrying flag stops a second plate being taken.
			if(m_fAnimationTimer >= m_PickupAnimTime/m_GrabStepSpeed && !m_bIsCarryingAPlate)
			{
				m_HoldingPlate = m_StackUsing.PickUpPlate();
				m_bIsCarryingAPlate = true;
			}
		}
		
		// GetAction must run first, since FinishAction reacts to the m_LastActionFinished value it
		// sets.
		GetAction();
		FinishAction();
		if(IsIdle)
		{
			int iChosenPos = m_ManagerScript?m_ManagerScript.m_iSelectedPosID:m_TutorialManagerScript.m_iSelectedPosID;
			if(iChosenPos != m_iPerformerPosition)
			{
				m_bTravelling = true;
				m_bTravLeft = iChosenPos < m_iPerformerPosition;
				// A distance of 1 uses a single step clip; 2 or more starts a run with a turn
				// clip, and FinishAction continues it.
				m_iPositionsToTravel = Mathf.Abs(iChosenPos - m_iPerformerPosition);
				//do stepping
				if(m_iPositionsToTravel < 2)
				{
					FadeAction(m_bTravLeft?ACTION.STEPLEFT:ACTION.STEPRIGHT);
				}
				else
				{ 
					FadeAction(m_bTravLeft?ACTION.TURNLEFT_1M_I2S:ACTION.TURNRIGHT_1M_I2S);
				}
			}
			else
			{
				// performer at pole position 
				// check for plate stack
				if(!IsCarryingAPlate && (m_StackUsing = FindStack(m_iPerformerPosition)) && m_StackUsing.HasPlates())
				{
					// Pole interactions form a first-match chain, so only one starts per frame.
					// This first test also assigns m_StackUsing, which the pickup timer above
					// reads.
					FadeAction(ACTION.PICKUP,0.25f);
					m_fAnimationTimer = 0;				
				}	
				else
				if((m_CurrentAction == ACTION.GRABPOLEPLACING || m_CurrentAction == ACTION.PLACINGIDLE ) && (m_ManagerScript?m_ManagerScript.GetReleasePoleInput():m_TutorialManagerScript.GetReleasePoleInput()))
				{
					// Release is only accepted while holding the pole in the placing pose.
					FadeAction(ACTION.IDLE,1.0f);
					m_fAnimationTimer = 0;				
				}
				else
				if(IsCarryingAPlate && (m_ManagerScript?m_ManagerScript.GetDropPlateInput():m_TutorialManagerScript.GetDropPlateInput()) && (m_ManagerScript?m_ManagerScript.IsPoleActive(m_iPerformerPosition):m_TutorialManagerScript.IsPoleActive(m_iPerformerPosition)) && (m_ManagerScript?m_ManagerScript.IsPlateOnPole(m_iPerformerPosition):m_TutorialManagerScript.IsPlateOnPole(m_iPerformerPosition)))
				{
					// Dropping needs an active pole that already carries a plate; with an empty
					// pole the grab branch below applies instead.
					DropPlate();
				}
				else
				if((m_CurrentAction != ACTION.GRABPOLEPLACING && m_CurrentAction != ACTION.PLACINGIDLE ) && IsCarryingAPlate && (m_ManagerScript?m_ManagerScript.GetGrabPoleInput():m_TutorialManagerScript.GetGrabPoleInput()) && (m_ManagerScript?m_ManagerScript.IsPoleActive(m_iPerformerPosition):m_TutorialManagerScript.IsPoleActive(m_iPerformerPosition)) && !(m_ManagerScript?m_ManagerScript.IsPlateOnPole(m_iPerformerPosition):m_TutorialManagerScript.IsPlateOnPole(m_iPerformerPosition)))
				{
					// Grabbing to place needs a held plate, an active pole without a plate, and
					// not already being in a placing pose.
					FadeAction(ACTION.GRABPOLEPLACING,0.25f);
					m_fAnimationTimer = 0;	
					GESTURES.PurgeAction(20);
				}
				else
				if((m_CurrentAction == ACTION.PLACINGIDLE || m_CurrentAction == ACTION.GRABPOLEPLACING) && (m_ManagerScript?m_ManagerScript.GetPlacePlateInput():m_TutorialManagerScript.GetPlacePlateInput()))
				{
					// Place input moves from either placing pose into the place clip; FinishAction
					// then hands the plate to the manager.
					FadeAction(ACTION.PLACEPLATE,0.25f);
					m_fAnimationTimer = 0;	
				}
				else
				if(!IsCarryingAPlate && (m_ManagerScript?m_ManagerScript.IsPoleActive(m_iPerformerPosition):m_TutorialManagerScript.IsPoleActive(m_iPerformerPosition)) && (m_ManagerScript?m_ManagerScript.IsPlateOnPole(m_iPerformerPosition):m_TutorialManagerScript.IsPlateOnPole(m_iPerformerPosition)) && (m_ManagerScript?m_ManagerScript.IsPlayerSpinning():m_TutorialManagerScript.IsPlayerSpinning()) && (m_CurrentAction != ACTION.SPINPOLE && m_CurrentAction != ACTION.GRABPOLESPINNING))
				{
					// The spin clip's speed is reset to 1 before a new spin starts.
					animation[PerformerAnimClips[(int)ACTION.SPINPOLE]].speed = 1.0f;
					FadeAction(ACTION.GRABPOLESPINNING,0.25f);
					m_fAnimationTimer = 0;					
				}
				else
				if(m_CurrentAction == ACTION.SPINPOLE && (!(m_ManagerScript?m_ManagerScript.IsPlayerSpinning():m_TutorialManagerScript.IsPlayerSpinning()) || !(m_ManagerScript?m_ManagerScript.IsPlateOnPole(m_iPerformerPosition):m_TutorialManagerScript.IsPlateOnPole(m_iPerformerPosition)) ))
				{
					animation[PerformerAnimClips[(int)ACTION.SPINPOLE]].speed = 1.0f;
					// Spinning stops when the player stops spinning or the pole loses its plate.
					FadeAction(ACTION.IDLE,0.25f);
					m_fAnimationTimer = 0;					
				}
			}
		}
	}
	
	public bool IsIdle
	{
		// Pole-holding and spinning states count as idle so input can still move on from them, but
		// travelling never does.
		get { return (m_CurrentAction == ACTION.IDLE || m_CurrentAction == ACTION.SPINPOLE || m_CurrentAction == ACTION.GRABPOLESPINNING || m_CurrentAction == ACTION.GRABPOLEPLACING || m_CurrentAction == ACTION.PLACINGIDLE) && !m_bTravelling; }
	}
	public bool IsSpinning
	{
		get { return m_CurrentAction == ACTION.SPINPOLE; }
	}
	
	private void Reset()
	{
		m_fAnimationTimer = 0;
		m_bIsCarryingAPlate = false;
		m_iPerformerPosition = 0;
		FadeAction(ACTION.IDLE);
	}
	
	private void GetAction()
	{
		// Counts up from NONE over the clip names until one is playing, giving that clip's action.
		// If none play, the count ends at END.
		m_PreviousAction = m_CurrentAction;
		m_CurrentAction = ACTION.NONE;
		m_LastActionFinished = ACTION.NONE;
		foreach(string clip in PerformerAnimClips)
		{
			if(animation.IsPlaying(clip))
			{
				break;
			}
			m_CurrentAction++;	
		}
		
		// Nothing playing means the previous action just finished; it is kept as current so IsIdle
		// and the input checks still see it.
		if(m_CurrentAction == ACTION.END)
		{
			m_LastActionFinished = m_PreviousAction; //finished behaviour
			m_CurrentAction = m_PreviousAction; //default other animations e.g. idle
		}
	}
	
	private void StartAction(ACTION Action, bool NegativeScale)
	{
		// Applies instant root moves or turns before a clip plays, making up for clips whose
		// motion is not at the origin. FinishAction undoes or completes them.
		switch (Action)
		{
		case ACTION.STEPLEFT:
			{
				if(NegativeScale)
				{
					transform.Translate(-Vector3.right);	
				}
				else
				{
					transform.Translate(-Vector3.left);	
				}
			}
			break;
		case ACTION.TURNRIGHT_1M_S2I:
			{
				transform.Translate(Vector3.right * (NegativeScale?1:-1));	
			}
			break;
		case ACTION.TURNLEFT_1M_S2I:
			{
				transform.Translate(Vector3.left * (NegativeScale?1:-1));	
			}
			break;
		case ACTION.SPRINTLOOP_1M:
			{
				if(m_bTravLeft)
				{
					// Faces the run direction; FinishAction for the sprint clips rotates back by
					// the opposite angle.
					transform.Rotate(Vector3.up,90.0f);	
				}
				else
				{
					transform.Rotate(Vector3.up,-90.0f);	
				}
			}
			break;
		case ACTION.SPRINTLOOP_2M:
			{
				if(m_bTravLeft)
				{
					transform.Rotate(Vector3.up,90.0f);	
				}
				else
				{
					transform.Rotate(Vector3.up,-90.0f);	
				}
			}
			break;
		default:
			break;
		}
	}
	
	private void FadeAction(ACTION Action, float fTime = 0.0f)
	{
		// swap actions if negative scale
		if(NegativeScale)
		{
			// With NegativeScale, a right request becomes the left action and the other way round,
			// for steps and both turn kinds.
			if(Action == ACTION.STEPRIGHT)
			{
				Action = ACTION.STEPLEFT;	
			}
			else
			if(Action == ACTION.STEPLEFT)
			{
				Action = ACTION.STEPRIGHT;	
			}
			else
			if(Action == ACTION.TURNLEFT_1M_I2S)
			{
				Action = ACTION.TURNRIGHT_1M_I2S;	
			}
			else
			if(Action == ACTION.TURNRIGHT_1M_I2S)
			{
				Action = ACTION.TURNLEFT_1M_I2S;	
			}
			else
			if(Action == ACTION.TURNLEFT_1M_S2I)
			{
				Action = ACTION.TURNRIGHT_1M_S2I;	
			}
			else
			if(Action == ACTION.TURNRIGHT_1M_S2I)
			{
				Action = ACTION.TURNLEFT_1M_S2I;	
			}
		}
		
		// The offset is applied before the cross-fade, using the already swapped action.
		StartAction(Action, NegativeScale);
		animation.CrossFade(PerformerAnimClips[(int)Action],fTime);
		// The pole is looked up at the current position, so a pole clip plays only for the pole in
		// front of the performer.
		GameObject pole = m_ManagerScript?m_ManagerScript.GetPoleAt(m_iPerformerPosition):m_TutorialManagerScript.GetPoleAt(m_iPerformerPosition);
		if(pole != null)
		{
			if(PoleAnimClips[(int)Action] != "None")
			{
				pole.animation.CrossFade(PoleAnimClips[(int)Action],fTime);
			}
		}
	}
	
	private void QueAction(ACTION Action, float fTime = 0.1f)
	{
		// Queues the clip to start after the current ones complete, rather than cutting them.
		animation.CrossFadeQueued(PerformerAnimClips[(int)Action],fTime,QueueMode.CompleteOthers);
	}
	
	private void FinishAction()
	{
		switch(m_LastActionFinished)
		{
			case ACTION.STEPRIGHT:
			{
				// A right step's offset is applied on completion. A left step's offset is applied
				// at the start in StartAction.
				FadeAction(ACTION.IDLE);
				if(NegativeScale)
				{
					transform.Translate(Vector3.right);
				}
				else
				{
					transform.Translate(Vector3.left);
				}
				m_bTravelling = false;
				m_iPositionsToTravel = 0;
				// Net effect: a rightward request always adds 1. With NegativeScale, STEPRIGHT is
				// played for a left request, so it subtracts.
				m_iPerformerPosition += NegativeScale?-1:1;	
			}
			break;
			case ACTION.STEPLEFT:
			{
				//start transitioning into next step here
				FadeAction(ACTION.IDLE,0.1f);
				m_bTravelling = false;
				m_iPositionsToTravel = 0;
				// With NegativeScale, STEPLEFT is played for a right request, so this adds 1.
				m_iPerformerPosition -= NegativeScale?-1:1;
			}
			break;
			case ACTION.PICKUP:
			{
				// Tells whichever manager is active that the pickup completed, then returns to
				// idle.
				if(m_ManagerScript)
				{
					m_ManagerScript.PlatePickedUp = true;
				}
				else
				{
					m_TutorialManagerScript.PlatePickedUp = true;
				}
				FadeAction(ACTION.IDLE);
			}
			break;
			case ACTION.GRABPOLEPLACING:
			{
				//this one doesnt need to wait at a point in time, they can just uninterrupiptedly hold it until
				//the input is received so move straight to final pose
				FadeAction(ACTION.PLACINGIDLE);
			}
			break;
			
			case ACTION.PLACEPLATE:
			{
				// The plate goes to the manager and m_HoldingPlate is cleared so LateUpdate stops
				// moving it. IsCarryingAPlate stays true until ENDPLACEPLATE finishes.
				m_HoldingPlate.GetComponent<PLATE>().enabled = true;
				if(m_ManagerScript != null)
				{
					m_ManagerScript.InitialisePlate(m_iPerformerPosition,m_HoldingPlate);
				}
				else
				{
					m_TutorialManagerScript.InitialisePlate(m_iPerformerPosition,m_HoldingPlate);
				}
				m_HoldingPlate = null;
				FadeAction(ACTION.ENDPLACEPLATE);
			}
			break;
			case ACTION.ENDPLACEPLATE:
			{
				m_bIsCarryingAPlate = false;
				FadeAction(ACTION.IDLE);
			}
			break;
			case ACTION.GRABPOLESPINNING:
			{
				//this one doesnt need to wait at a point in time, they can just uninterrupiptedly hold it until
				//the input is received so move straight to final pose
				m_bIsCarryingAPlate = false;
				// Holding the pole for spinning needs no wait, so it goes straight to the spin
				// loop.
				FadeAction(ACTION.SPINPOLE);
			}
			break;
			case ACTION.TURNLEFT_1M_I2S:
			{
				//start transitioning into next step here
				FadeAction(ACTION.IDLE);
				// One position has been covered. The remaining count picks the next segment: 1
				// gives the closing turn, 2 a 1-position sprint, and more a 2-position sprint. A
				// FadeAction issued later in the same frame overrides the IDLE fade.
				m_iPerformerPosition -= NegativeScale?-1:1;
				transform.Translate(Vector3.left * (NegativeScale?1:-1));
				--m_iPositionsToTravel;
				if(m_iPositionsToTravel == 1)
				{
					FadeAction(NegativeScale?ACTION.TURNLEFT_1M_S2I:ACTION.TURNRIGHT_1M_S2I);
				}
				else
				if(m_iPositionsToTravel == 2)
				{
					FadeAction(ACTION.SPRINTLOOP_1M);	
				}
				else
				{
					FadeAction(ACTION.SPRINTLOOP_2M);		
				}
			}
			break;
			case ACTION.TURNRIGHT_1M_S2I:
			{
				//start transitioning into next step here
				FadeAction(ACTION.IDLE);
				// Closing turn: the trip ends here and the two-unit offset returns the root to the
				// pole position.
				m_iPerformerPosition -= NegativeScale?-1:1;
				m_bTravelling = false;
				m_iPositionsToTravel = 0;
				transform.Translate(Vector3.left * (NegativeScale?2:-2));
			}
			break;
			case ACTION.TURNRIGHT_1M_I2S:
			{
				//start transitioning into next step here
				FadeAction(ACTION.IDLE);
				// Trace from position 1 to 5 without NegativeScale: this turn reaches 2 with 3
				// left, so SPRINTLOOP_2M follows. That reaches 4 with 1 left, so TURNLEFT_1M_S2I
				// follows, and it ends at 5 and clears m_bTravelling.
				m_iPerformerPosition += NegativeScale?-1:1;
				transform.Translate(Vector3.right * (NegativeScale?1:-1));
				--m_iPositionsToTravel;
				if(m_iPositionsToTravel == 1)
				{
					FadeAction(NegativeScale?ACTION.TURNRIGHT_1M_S2I:ACTION.TURNLEFT_1M_S2I);
				}
				else
				if(m_iPositionsToTravel == 2)
				{
					FadeAction(ACTION.SPRINTLOOP_1M);	
				}
				else
				{
					FadeAction(ACTION.SPRINTLOOP_2M);		
				}
			}
			break;
			case ACTION.TURNLEFT_1M_S2I:
			{
				//start transitioning into next step here
				FadeAction(ACTION.IDLE);
				m_iPerformerPosition += NegativeScale?-1:1;
				m_bTravelling = false;
				m_iPositionsToTravel = 0;
				transform.Translate(Vector3.right * (NegativeScale?2:-2));
			}
			break;
			case ACTION.SPRINTLOOP_1M:
			{
				if(m_bTravLeft)
				{
					//default back to idle and set next position
					transform.Rotate(Vector3.up,-90.0f);	
					// Sprint position changes ignore NegativeScale and depend only on m_bTravLeft.
					--m_iPerformerPosition;
					//move back to centre
					transform.Translate(Vector3.right);
					
					--m_iPositionsToTravel;
					if(m_iPositionsToTravel == 1)
					{
						FadeAction(ACTION.TURNRIGHT_1M_S2I);
					}
					else
					if(m_iPositionsToTravel == 2)
					{
						FadeAction(ACTION.SPRINTLOOP_1M);	
					}
					else
					{
						FadeAction(ACTION.SPRINTLOOP_2M);		
					}
				}
				else
				{
					//default back to idle and set next position
					transform.Rotate(Vector3.up,90.0f);	
					++m_iPerformerPosition;
					//move back to centre
					transform.Translate(Vector3.left);
					
					--m_iPositionsToTravel;
					if(m_iPositionsToTravel == 1)
					{
						FadeAction(ACTION.TURNLEFT_1M_S2I);
					}
					else
					if(m_iPositionsToTravel == 2)
					{
						FadeAction(ACTION.SPRINTLOOP_1M);	
					}
					else
					{
						FadeAction(ACTION.SPRINTLOOP_2M);		
					}
				}
			}
			break;
			case ACTION.SPRINTLOOP_2M:
			{
				if(m_bTravLeft)
				{
					//default back to idle and set next position
					transform.Rotate(Vector3.up,-90.0f);	
					// A 2-position sprint with exactly 2 left still leaves 0. That count falls to
					// the else branch and starts another 2-position sprint.
					m_iPerformerPosition -= 2;
					//move back to centre
					transform.Translate(Vector3.right*2);
					
					m_iPositionsToTravel -= 2;
					if(m_iPositionsToTravel == 1)
					{
						FadeAction(ACTION.TURNRIGHT_1M_S2I);
					}
					else
					if(m_iPositionsToTravel == 2)
					{
						FadeAction(ACTION.SPRINTLOOP_1M);	
					}
					else
					{
						FadeAction(ACTION.SPRINTLOOP_2M);		
					}
				}
				else
				{
					//default back to idle and set next position
					transform.Rotate(Vector3.up,90.0f);	
					m_iPerformerPosition += 2;
					//move back to centre
					transform.Translate(Vector3.left*2);
					
					m_iPositionsToTravel -= 2;
					if(m_iPositionsToTravel == 1)
					{
						FadeAction(ACTION.TURNLEFT_1M_S2I);
					}
					else
					if(m_iPositionsToTravel == 2)
					{
						FadeAction(ACTION.SPRINTLOOP_1M);	
					}
					else
					{
						FadeAction(ACTION.SPRINTLOOP_2M);		
					}
				}
			}
			break;
			
			default:
			break;
		}
	}
}
