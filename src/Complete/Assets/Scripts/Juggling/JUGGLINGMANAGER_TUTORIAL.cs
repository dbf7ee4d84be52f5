/*
 * Runs a scripted juggling tutorial. It builds tables that map each action to an ordered list of
 * animation steps, then each frame it advances a tutorial stage machine, plays matching character
 * and ball clips, and fills or drains a power gauge. Tap callbacks from RANDOMTAPGENERATOR add
 * score, change the score multiplier and chain the next tap. Once the gauge counts as full, the
 * current trick's gesture is armed, and completing it switches to that trick's sequence, which
 * ends back in the three-ball loop. The float m_fPowerGuageTimer is shared: taps, tutorial stages
 * and AnimationUpdate write it, and PowerGuageUpdate turns it into the full and empty flags that
 * the switches test.
 */
using UnityEngine;
using System.Collections.Generic;
public class JUGGLINGMANAGER_TUTORIAL : MonoBehaviour
{

	/// <summary>
	/// Start resets this to 1. It is 1-based: level 1 reads LevelLookUp[0].
	/// </summary>
	[System.NonSerialized]
	public int m_iLevel = 1;

	/// <summary>
	/// Start forces EASY. Its integer value indexes SecondsPerTrick, TrickDetails and
	/// JugglesPerBar.
	/// </summary>
	public DIFFICULTY m_iDifficulty;
	private GameObject LevelsPrefab;
    private JUGGLE_LEVEL[] LevelLookUp;

    public GameObject m_TapScorePrefab;
    public GameObject m_ScorePrefab;

	/// <summary>
	/// Holds the tricks for the current level and difficulty. m_iTrickIdx cycles through them, and
	/// each trick's StuntType is an offset from ACTION.UNDER_LEGS that picks its action.
	/// </summary>
	private TRICK_DETAIL[] m_TrickList;
	private int m_iTrickIdx = 0;

	#region ActionSwitch

	/// <summary>
	/// One exit from an animation step: the gesture to test, the action to switch to, whether a
	/// full gauge is needed, and whether an empty gauge alone fires it.
	/// </summary>
	public class ACTION_SWITCH
	{
		public TRICKGESTURE m_Gesture;
		public bool m_bRequiresFullPower;
		public ACTION m_Action;
        /// <summary>
        /// Only the drop switch built in GetActionSwitchList sets this, so an empty gauge can
        /// trigger a drop without any gesture.
        /// </summary>
        public bool m_bOnEmptyPowerLevel;
		public ACTION_SWITCH(KeyCode keycode, TRICKGESTURE Gesture, bool requiresfullpower, ACTION action, bool onempty = false)
		{
			m_bRequiresFullPower = requiresfullpower;
			m_Action = action;
			m_Gesture = Gesture;
            m_bOnEmptyPowerLevel = onempty;
		}
	}

	#endregion

	#region AnimationStep

	/// <summary>
	/// Keys of ActionDefinition. An ANIMATION_STEP holds one of these to name the clip it plays.
	/// </summary>
	public enum ANIMATION_ID
	{
		NONE,
		ZERO_BALL_LOOP,
		CATCH_BALLS,
		THREE_BALL_LOOP,
		UNDER_LEGS,
		BEHIND_BACK,
		UNDER_ARMS,

		THREE_BALL_INTO_ONE_HAND,
		ONE_HAND_LOOP,
		ONE_HAND_INTO_THREE_BALL_LOOP,

		THREE_BALL_INTO_MESS,
		MILTON_MESS_LOOP,
		BOSTON_MESS_LOOP,
		MESS_INTO_THREE_BALL,

		THREE_BALL_INTO_PENGUIN,
		PENGUIN_LOOP,
		PENGUIN_INTO_THREE_BALL,

		THREE_BALL_INTO_ELEVATOR_MACHINE,
		ELEVATOR_LOOP,
		MACHINE_LOOP,
		ELEVATOR_MACHINE_INOT_THREE_BALL,

		THREE_BALL_INTO_FOOT,
		FOOT_LOOP,
		FOOT_360,
		FOOT_INTO_THREE_BALL,

		DROP_BALLS,
		COVER_IDLE_LOOP,
		COVER_INTO_ONE_BALL_IDLE,
		END,
	};

	[System.Serializable]
	public enum JUGGLETRICKS
	{
		UNDER_LEGS,
		BEHIND_BACK,
		UNDER_ARM,
		MILTON_MESS_LOOP,
		BOSTON_MESS_LOOP,
		ONE_HAND_JUGGLE_LOOP,
		PENGUIN,
		ELEVATOR_LOOP,
		MACHINE_LOOP,
		FOOT_JUGGLE_360_TURN,
	};

	#endregion

	#region ActionDefinition

	/// <summary>
	/// Keys of AnimationSetup. The trick entries from UNDER_LEGS onward must keep this order
	/// because actions are computed as UNDER_LEGS + StuntType; for example StuntType 3 gives 4 + 3
	/// = 7, which is MILTON_MESS.
	/// </summary>
	public enum ACTION
	{
		NONE,
		ZERO_BALL_LOOP,
		CATCH_BALLS,
		THREE_BALL_LOOP,
		UNDER_LEGS,
		BEHIND_BACK,
		UNDER_ARMS,
		MILTON_MESS,
		BOSTON_MESS,
		ONE_HAND,
		PENGUIN,
		ELEVATOR_LOOP,
		MACHINE_LOOP,
		FOOT_JUGGLE_360_TURN,
		DROP_BALLS,
		/// <summary>
		/// When a firing switch chooses this, AnimationUpdate advances the step index and keeps the
		/// current action.
		/// </summary>
		CONTINUE_CURRENT_ANIM,
	};
	/// <summary>
	/// One clip in a sequence, plus the switches tested while it is the current step.
	/// m_NumAnimationSwitches bounds the loop over m_ActionSwitch, so it must not exceed that
	/// array's length.
	/// </summary>
	public class ANIMATION_STEP
	{
		public ANIMATION_ID m_Entry;
		public float m_fScore;
		public int m_NumAnimationSwitches;
		public ACTION_SWITCH[] m_ActionSwitch;
		public ANIMATION_STEP(ANIMATION_ID entry, float score, int numanimationswitches, params ACTION_SWITCH[] actions)
		{
			m_Entry = entry;
			m_fScore = score;
			m_NumAnimationSwitches = numanimationswitches;
			m_ActionSwitch = actions;
		}
	}
	/// <summary>
	/// An ordered clip sequence for one action. AnimationUpdate wraps m_CurrentStep to 0 when it
	/// reaches m_NumAnimationSteps, so that count must not exceed the array length.
	/// </summary>
	public class ANIMATIONSETUP
	{
		public int m_NumAnimationSteps;
		public ANIMATION_STEP[] m_AnimationStep;
		public ANIMATIONSETUP(int numsteps, params ANIMATION_STEP[] steps)
		{
			m_NumAnimationSteps = numsteps;
			m_AnimationStep = steps;
		}
	}
	/// <summary>
	/// Maps each animation ID to a clip name and wrap mode. The same name is played on both the
	/// character and the balls.
	/// </summary>
	public Dictionary<ANIMATION_ID, ACTIONDEFINITION> ActionDefinition;
	public class ACTIONDEFINITION
	{
		public string m_AnimationName;
		public WrapMode m_AnimationWrapMode;
		public ACTIONDEFINITION(string animname, WrapMode animwrapmode)
		{
			m_AnimationName = animname;
			m_AnimationWrapMode = animwrapmode;
		}
	}
	public Dictionary<ACTION, ANIMATIONSETUP> AnimationSetup;

	#endregion

	/// <summary>
	/// Watches only this gesture; TestForGesture later asks GESTURES whether it has completed.
	/// </summary>
	private void SetGestureDetection(TRICKGESTURE gest)
	{
        GESTURES.SetupDetection(new int[] { (int)gest });
	}
	/// <summary>
	/// Starts the JOHNDOECONTROLLER sequence for the gesture and uses its length as the cool-off
	/// before the gauge drains in trick mode. It also shows the timer at 0 in white.
	/// </summary>
	private void SetJohnsAction(TRICKGESTURE gest)
	{
		JOHNDOECONTROLLER.AnimateIn((int)gest, true);
		m_fTrickDecayCoolOff = JOHNDOECONTROLLER.GetSequenceLength((int)gest);
		SetJohnDoeTimer(0.0f);
		SetJohnDoeTimerColour(Color.white);
	}
	private void SetJohnDoeTimer(float time)
	{
		JOHNDOECONTROLLER.SetTimer(time);
	}
	private void SetJohnDoeTimerColour(Color col)
	{
		JOHNDOECONTROLLER.SetTimerColour(col);
	}
	private void SetJohnDoeAnimateOut()
	{
		JOHNDOECONTROLLER.AnimateOut();
	}
	/// <summary>
	/// The order matters: level data and m_TrickList must exist before SetupAnimations, and Reset
	/// needs LevelLookUp and m_iLevel.
	/// </summary>
	void Start()
	{
		LevelsPrefab = GameObject.FindGameObjectWithTag("LevelDetails");
        LevelLookUp = LevelsPrefab.GetComponent<JUGGLING_LEVELS>().m_LevelLookUp;
		m_iLevel = 1;
		m_iDifficulty = DIFFICULTY.EASY;
		// Drain rate per second is 1 / SecondsPerTrick. For example, 10 seconds gives 0.1 per
		// second, so a full gauge empties in 10 seconds once the cool-off has passed.
		m_fTrickDecay = 1.0f / LevelsPrefab.GetComponent<JUGGLING_LEVELS>().SecondsPerTrick[(int)m_iDifficulty];

		m_TrickList = LevelLookUp[m_iLevel - 1].TrickDetails[(int)m_iDifficulty].Details;
		m_iTrickIdx = 0;

		m_ScoreDummy = GameObject.Find("ScoreDummy");

        // Always false here, because the difficulty was just set to EASY.
        GESTUREGUIDECONTROLLER.m_HideOnMinimise = m_iDifficulty == DIFFICULTY.HARD;

		// GetActionSwitchList reads m_TrickList, so this call must follow the assignment above.
		SetupAnimations();
		Reset();

        AUDIOPLAYER.PlayMusic(AUDIOPLAYER.MUSICTYPE.JUGGLING_MUSIC);

		SetupTutorial();

		// PowerGuageUpdate overwrites this each frame with m_fPowerGuageTimer.
		POWERMETER3D.SetPowerLevel(0.1f);
	}
	/// <summary>
	/// Slot 0 is the drop switch: gesture -1, no full-power need, and it fires on an empty gauge.
	/// It is followed by one full-power switch per trick. For example, two tricks give an array of
	/// length 3; an empty trick list gives only the drop switch.
	/// </summary>
	private ACTION_SWITCH[] GetActionSwitchList()
	{
		int numtricks = m_TrickList.Length;

		ACTION_SWITCH[] actionswitcharray = new ACTION_SWITCH[numtricks + 1];

		actionswitcharray[0] = new ACTION_SWITCH(KeyCode.D, (TRICKGESTURE)(-1), false, ACTION.DROP_BALLS, true);

		for (int i = 1; i < numtricks + 1; i++)
		{
			// The action is UNDER_LEGS plus StuntType; StuntType 0 selects UNDER_LEGS itself.
			actionswitcharray[i] = new ACTION_SWITCH(KeyCode.Alpha1, m_TrickList[i - 1].RequiredMovement, true, (ACTION)((int)ACTION.UNDER_LEGS + m_TrickList[i - 1].StuntType));	// offset part catch with first trick
		}

		return actionswitcharray;
	}

	void SetupAnimations()
    {
		ActionDefinition = new Dictionary<ANIMATION_ID, ACTIONDEFINITION>();
        ActionDefinition[ANIMATION_ID.NONE] = new ACTIONDEFINITION(string.Empty, WrapMode.Once);
        ActionDefinition[ANIMATION_ID.ZERO_BALL_LOOP] = new ACTIONDEFINITION("0Ball Idle Loop", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.CATCH_BALLS] = new ACTIONDEFINITION("0Ball into 3Ball Juggle", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.THREE_BALL_LOOP] = new ACTIONDEFINITION("3Ball Juggle Loop", WrapMode.Loop);
		ActionDefinition[ANIMATION_ID.UNDER_LEGS] = new ACTIONDEFINITION("Trick - Under Legs", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.BEHIND_BACK] = new ACTIONDEFINITION("Trick - Benhind Back", WrapMode.Once);
        ActionDefinition[ANIMATION_ID.UNDER_ARMS] = new ACTIONDEFINITION("Trick - Under Arm", WrapMode.Once);

		ActionDefinition[ANIMATION_ID.THREE_BALL_INTO_MESS] = new ACTIONDEFINITION("3Ball Juggle into Mess Juggle", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.MILTON_MESS_LOOP] = new ACTIONDEFINITION("Trick - Milton Mess Loop", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.BOSTON_MESS_LOOP] = new ACTIONDEFINITION("Trick - Boston Mess Loop", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.MESS_INTO_THREE_BALL] = new ACTIONDEFINITION("Mess Loop into 3Ball Juggle", WrapMode.Once);
        
		ActionDefinition[ANIMATION_ID.THREE_BALL_INTO_ONE_HAND] = new ACTIONDEFINITION("3Ball Juggle into 1Hand Juggle", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.ONE_HAND_LOOP] = new ACTIONDEFINITION("Trick - 1Hand Juggle Loop", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.ONE_HAND_INTO_THREE_BALL_LOOP] = new ACTIONDEFINITION("1Hand Juggle into 3Ball Juggle", WrapMode.Once);

		ActionDefinition[ANIMATION_ID.THREE_BALL_INTO_PENGUIN] = new ACTIONDEFINITION("3Ball into Penguin", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.PENGUIN_LOOP] = new ACTIONDEFINITION("Trick - Penguin", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.PENGUIN_INTO_THREE_BALL] = new ACTIONDEFINITION("Penguin into 3Ball Loop", WrapMode.Once);

		ActionDefinition[ANIMATION_ID.THREE_BALL_INTO_ELEVATOR_MACHINE] = new ACTIONDEFINITION("3Ball into Elevator or Machine", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.ELEVATOR_LOOP] = new ACTIONDEFINITION("Trick - Elevator Loop", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.MACHINE_LOOP] = new ACTIONDEFINITION("Trick - Machine Loop", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.ELEVATOR_MACHINE_INOT_THREE_BALL] = new ACTIONDEFINITION("Elevator into 3Ball Loop", WrapMode.Once);
        
		ActionDefinition[ANIMATION_ID.THREE_BALL_INTO_FOOT] = new ACTIONDEFINITION("3Ball Loop into Foot Juggle", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.FOOT_LOOP] = new ACTIONDEFINITION("Trick - Foot Juggle Loop", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.FOOT_360] = new ACTIONDEFINITION("Trick - Foot Juggle 360 turn", WrapMode.Once);
        ActionDefinition[ANIMATION_ID.FOOT_INTO_THREE_BALL] = new ACTIONDEFINITION("Foot Juggle into 3Ball Juggle", WrapMode.Once);

		ActionDefinition[ANIMATION_ID.DROP_BALLS] = new ACTIONDEFINITION("Drop & Cover", WrapMode.Once);
		ActionDefinition[ANIMATION_ID.END] = new ACTIONDEFINITION(string.Empty, WrapMode.Once);

		AnimationSetup = new Dictionary<ACTION, ANIMATIONSETUP>();
		AnimationSetup[ACTION.NONE] = new ANIMATIONSETUP(1,
			new ANIMATION_STEP(ANIMATION_ID.ZERO_BALL_LOOP, 0.0f, 0)
		);
		// Reset starts here: an idle clip, then catching the balls, then into the three-ball loop.
		AnimationSetup[ACTION.ZERO_BALL_LOOP] = new ANIMATIONSETUP(3,
			new ANIMATION_STEP(ANIMATION_ID.ZERO_BALL_LOOP, 0.0f, 0),
            new ANIMATION_STEP(ANIMATION_ID.CATCH_BALLS, 0.0f, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0.0f, 0)
		);
		AnimationSetup[ACTION.CATCH_BALLS] = new ANIMATIONSETUP(2,
			new ANIMATION_STEP(ANIMATION_ID.CATCH_BALLS, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0.0f, 0)
		);
		// Only the THREE_BALL_LOOP step carries switches, so tricks and drops can start only from
		// the loop.
		ACTION_SWITCH[] switchlist = GetActionSwitchList();
		AnimationSetup[ACTION.THREE_BALL_LOOP] = new ANIMATIONSETUP(1,
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0.0f, switchlist.Length, switchlist)
		);
		// Every trick sequence ends on a THREE_BALL_LOOP step. When that step is reached,
		// AnimationUpdate resets the action to THREE_BALL_LOOP at step 0, which hands control back
		// to the switchable loop.
		AnimationSetup[ACTION.UNDER_LEGS] = new ANIMATIONSETUP(2,
			new ANIMATION_STEP(ANIMATION_ID.UNDER_LEGS, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0.0f, 0)
		);
		AnimationSetup[ACTION.BEHIND_BACK] = new ANIMATIONSETUP(2,
			new ANIMATION_STEP(ANIMATION_ID.BEHIND_BACK, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0.0f, 0)
		);
		AnimationSetup[ACTION.UNDER_ARMS] = new ANIMATIONSETUP(2,
			new ANIMATION_STEP(ANIMATION_ID.UNDER_ARMS, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0.0f, 0)
		);
		AnimationSetup[ACTION.MILTON_MESS] = new ANIMATIONSETUP(4,
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_INTO_MESS, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.MILTON_MESS_LOOP, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.MESS_INTO_THREE_BALL, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0.0f, 0)
		);
		AnimationSetup[ACTION.BOSTON_MESS] = new ANIMATIONSETUP(4,
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_INTO_MESS, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.BOSTON_MESS_LOOP, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.MESS_INTO_THREE_BALL, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0.0f, 0)
		);
		AnimationSetup[ACTION.ONE_HAND] = new ANIMATIONSETUP(4,
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_INTO_ONE_HAND, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.ONE_HAND_LOOP, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.ONE_HAND_INTO_THREE_BALL_LOOP, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0.0f, 0)
		);	
		AnimationSetup[ACTION.PENGUIN] = new ANIMATIONSETUP(4,
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_INTO_PENGUIN, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.PENGUIN_LOOP, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.PENGUIN_INTO_THREE_BALL, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0.0f, 0)
		);
		AnimationSetup[ACTION.ELEVATOR_LOOP] = new ANIMATIONSETUP(4,
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_INTO_ELEVATOR_MACHINE, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.ELEVATOR_LOOP, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.ELEVATOR_MACHINE_INOT_THREE_BALL, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0.0f, 0)
		);
		AnimationSetup[ACTION.MACHINE_LOOP] = new ANIMATIONSETUP(4,
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_INTO_ELEVATOR_MACHINE, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.MACHINE_LOOP, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.ELEVATOR_MACHINE_INOT_THREE_BALL, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0.0f, 0)
		);
		AnimationSetup[ACTION.FOOT_JUGGLE_360_TURN] = new ANIMATIONSETUP(4,
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_INTO_FOOT, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.FOOT_360, 0.0f, 0),
            new ANIMATION_STEP(ANIMATION_ID.FOOT_INTO_THREE_BALL, 0.0f, 0),
			new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0.0f, 0)
		);
		// A drop plays the drop clip, then catches the balls back into the loop.
		AnimationSetup[ACTION.DROP_BALLS] = new ANIMATIONSETUP(3,
            new ANIMATION_STEP(ANIMATION_ID.DROP_BALLS, 0.0f, 0),
            new ANIMATION_STEP(ANIMATION_ID.CATCH_BALLS, 0.0f, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0.0f, 0)
		);
	}

	/// <summary>
	/// Puts the game back at the ball-catch start, with 240 seconds on the clock, an empty gauge
	/// and a multiplier of 1, and hides the balls.
	/// </summary>
	private void Reset()
	{
		m_LastAction = ACTION.NONE;
		m_CurrentAction = ACTION.ZERO_BALL_LOOP;
		m_CurrentStep = 0;

		m_fTimer = 240.0f;
		// Each juggle adds 1 / JugglesPerBar; for example, 20 gives 0.05. TapSuccess scales this
		// by the tap quality, and only while tap scoring is on.
		m_fPowerPerJuggle = 1.0f / LevelLookUp[m_iLevel - 1].JugglesPerBar[(int)m_iDifficulty];
		// Uses integer division: levels 1 to 8 give size 1.0, and level 9 gives 1 + 1 * 2 = 3.0.
		POWERMETER.SetPowerSize(1.0f + (m_iLevel / 9) * 2.0f);
		POWERMETER.SetEnable(true);

		m_fScore = 0.0f;

		m_fPowerGuageTimer = 0.0f;
		m_bPowerGuageFull = false;
		m_bPowerGuageEmpty = false;

		bTrickSet = false;
		m_bTrickMode = false;

		m_bFinishedGame = false;
        m_ScoreMultiplier = 1;
		m_NumSucccessfullTaps = 0;

		m_Character = GameObject.Find("Juggler_F");
		m_Balls = GameObject.Find("Juggler_F_Balls");
		m_BallPfx = m_Balls.GetComponentsInChildren<ParticleEmitter>();
		// m_BallPFXEmitState starts true, so this call really switches the emitters off.
		SetBallPfxRenderState(false);

		foreach (Renderer rend in m_Balls.GetComponentsInChildren<Renderer>())
			rend.enabled = false;

		// Splits the screen into two equal columns with a margin of m around them and between
		// them. For example, at 1280x720: m = 72, a = 576, b = (1280 - 216) / 2 = 532, so the left
		// area starts at x 72 and the right at x 676.
		float w = Screen.width;
		float h = Screen.height;
		float m = m_fDisplayAreaBorder * h;
		float a = (h - m * 2.0f);
		float b = (w - m * 3.0f) * 0.5f;
		Rect LeftArea = new Rect(m, m, b, a);
		Rect RightArea = new Rect(m + m + b, m, b, a);
		RANDOMTAPGENERATOR.SetMode(RANDOMTAPGENERATOR.POSITION_MODE.SIQUENTIAL);
		RANDOMTAPGENERATOR.SetRenderAreas(new Rect[] { LeftArea, RightArea });
		RANDOMTAPGENERATOR.SetCallbacks(TapSuccess, TapFailed);
		TOUCHVISUALISER.SetTrackersState(false, true, true);
	}
	/// <summary>
	/// Pushes the gauge to the meter and derives the flags. Trick mode keeps the gauge "full" while
	/// it drains, so the full-power trick switch stays live until trick mode ends. The first full
	/// frame arms the current trick once; bTrickSet stops it from re-arming until AnimationUpdate
	/// clears the flag outside the loop.
	/// </summary>
	private void PowerGuageUpdate()
	{
		POWERMETER3D.SetPowerLevel(m_fPowerGuageTimer);

		m_bPowerGuageFull = m_bTrickMode || m_fPowerGuageTimer >= 1.0f;
		m_bPowerGuageEmpty = m_fPowerGuageTimer <= 0.0f;

		if (m_bPowerGuageFull && !bTrickSet)
		{
			SetGestureDetection(m_TrickList[m_iTrickIdx].RequiredMovement);
			SetJohnsAction(m_TrickList[m_iTrickIdx].RequiredMovement);
			bTrickSet = true;
			m_bTrickMode = true;
		}
	}
    private bool TestForGesture( TRICKGESTURE type )
    {
        return GESTURES.IsComplete((int)type);
    }
	/// <summary>
	/// Manages the gauge and the taps for the current action, tests the current step's switches,
	/// scores a fired switch, and starts the next clip when the current one is no longer playing.
	/// </summary>
	private void AnimationUpdate()
	{
		bool validinput = false;

        if (m_CurrentAction == ACTION.THREE_BALL_LOOP)
		{
			m_bAllowTimer = true;
            // Runs on the first loop frame after any other action, restarting the juggle sequence
            // and its cool-off.
            if (m_LastAction != ACTION.THREE_BALL_LOOP)
            {
				SetJohnsAction((TRICKGESTURE)JOHNDOESEQ.ACTION_JUGGLE);
            }

			if (m_bTrickMode)
			{
				// The cool-off comes from SetJohnsAction. After it runs out, the gauge drains and
				// the timer shows the drained share. SetupTutorial disables this drain.
				m_fTrickDecayCoolOff -= Time.deltaTime;
				if (m_fTrickDecayCoolOff <= 0.0f && !m_bDisablePowerDecay)
				{
					m_fPowerGuageTimer -= m_fTrickDecay * Time.deltaTime;
					SetJohnDoeTimer(1.0f - m_fPowerGuageTimer);
				}
				SetDoTap(false);
			}
			else
			{
				SetJohnDoeTimer(0.0f);
				// Taps run outside trick mode only from the Tapping stage onward.
				SetDoTap(m_eTutorialStage > Stage.Pausing);
				SetBallPfxRenderState(false);
			}
			if (m_fPowerGuageTimer <= 0.0f)
				m_fPowerGuageTimer = 0.0f;
		}
        else
        {
            // Runs every frame outside the loop, so during catches, tricks and drops the gauge is
            // held at 0.5 and taps stay cleared.
            bTrickSet = false;
            m_bTrickMode = false;
			m_fPowerGuageTimer = 0.5f;
			SetJohnDoeAnimateOut();
			ResetTaps();
        }
		// Recorded before the switches are tested, so the next frame compares against this frame's
		// action.
		m_LastAction = m_CurrentAction;

		ANIMATIONSETUP setup = AnimationSetup[m_CurrentAction];
		ANIMATION_STEP step = setup.m_AnimationStep[m_CurrentStep];

		ACTION chosenaction = ACTION.NONE;

		for (int i = 0; i < step.m_NumAnimationSwitches; i++)
		{
			ACTION_SWITCH animswitch = step.m_ActionSwitch[i];

			// A switch is tested if it is the drop switch, or if the trick list is not empty and
			// its action matches the current trick's. Only the current trick can fire.
			if (m_TrickList.Length > 0 && (int)animswitch.m_Action == (int)(ACTION.UNDER_LEGS + m_TrickList[m_iTrickIdx].StuntType) || animswitch.m_Action == ACTION.DROP_BALLS)
			{
				if (TestForGesture(animswitch.m_Gesture) || (animswitch.m_bOnEmptyPowerLevel && m_bPowerGuageEmpty))
				{
					if (!animswitch.m_bRequiresFullPower || m_bPowerGuageFull)
					{
						ACTION newaction = animswitch.m_Action;
						if (newaction == ACTION.CONTINUE_CURRENT_ANIM)
						{
							m_CurrentStep++;
						}
						else
						{
							// Starts the new sequence at its first step. m_bGestureComplete is set
							// for any firing switch, a drop included, and the tutorial's Gesture
							// stage reads it.
							m_CurrentAction = newaction;
							m_CurrentStep = 0;
							m_bGestureComplete = true;
							SetBallPfxRenderState(true);
						}
						validinput = true;
						chosenaction = newaction;
						break;
					}
				}
			}
		}

		// Re-read because a switch may have changed the action or the step.
		setup = AnimationSetup[m_CurrentAction];
		step = setup.m_AnimationStep[m_CurrentStep];

		if (validinput)
		{
			if (m_TrickList.Length > 0 && m_fTimer > 0 && chosenaction != ACTION.DROP_BALLS)
			{
                SetJohnDoeTimer(0.999f);
                SetJohnDoeTimerColour(Color.green);
				// Trick score is ScoreOnSuccess times the multiplier; for example, 200 x 4 = 800.
				// It is awarded only while time remains and not for a drop.
				float score = (float)m_TrickList[m_iTrickIdx].ScoreOnSuccess * (float)m_ScoreMultiplier;
				m_fScore += score;
                DisplayScore((uint)score);
                PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_TRICKJUGGINLING);
			}
			if (chosenaction == ACTION.DROP_BALLS)
			{
				AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.TEETER_CROWD);
				SetJohnDoeTimerColour(Color.red);
				SetJohnDoeTimer(0.999f);
			}

			if (m_bTrickMode)
				m_iTrickIdx = (m_iTrickIdx += 1) % m_TrickList.Length;
        }
        ANIMATION_ID animationtoplay = step.m_Entry;
        string charanimationname = ActionDefinition[animationtoplay].m_AnimationName;
        string ballanimationname = charanimationname;
        string idleanim = charanimationname;

        // With WrapMode.Loop the loop clip keeps playing, so this branch runs only when a
        // once-clip ends or when a new action needs its first clip.
        if (m_Character.animation.IsPlaying(charanimationname) == false) // Animation has finished or need to start a new one.
        {
            // If no switch fired, the sequence moves on to its next step. Past the last step it
            // wraps to 0.
            if (!validinput)
            {
                m_CurrentStep++;
                validinput = true;
            }
            if (m_CurrentStep >= setup.m_NumAnimationSteps)
            {
                m_CurrentStep = 0;
            }
            step = setup.m_AnimationStep[m_CurrentStep];

            animationtoplay = step.m_Entry;
            charanimationname = ActionDefinition[animationtoplay].m_AnimationName;
            ballanimationname = charanimationname;
            ballanimationname = ActionDefinition[animationtoplay].m_AnimationName;

            // On a drop, the balls play an off-screen clip while PHYSXJUGBALL activates physics,
            // and the ball particles turn off.
            if (animationtoplay == ANIMATION_ID.DROP_BALLS)
            {
                ballanimationname = "Offscreen Idle";
                this.GetComponent<PHYSXJUGBALL>().ActivatePhysx();
                SetBallPfxRenderState(false);
            }

            // idleanim still names the clip from before this block. It is set to play once, and if
            // it equals the new clip, the next two assignments override that.
            m_Character.animation[idleanim].wrapMode = WrapMode.Once; 
            m_Balls.animation[idleanim].wrapMode = WrapMode.Once;
            m_Character.animation[charanimationname].wrapMode = ActionDefinition[animationtoplay].m_AnimationWrapMode;
            m_Balls.animation[charanimationname].wrapMode = ActionDefinition[animationtoplay].m_AnimationWrapMode;

            m_Character.animation.Play(charanimationname);
            m_Balls.animation.Play(ballanimationname);
        }
        // Reaching the loop clip inside any sequence returns control to the THREE_BALL_LOOP
        // action, whose step carries the switches.
        if ( animationtoplay == ANIMATION_ID.THREE_BALL_LOOP )
        {
			m_CurrentAction = ACTION.THREE_BALL_LOOP;
			m_CurrentStep = 0;
        }
	}
	void Update()
	{
		// Tutorial first, so its tap changes land before AnimationUpdate. The gauge flags that the
		// switches use come from the previous frame's PowerGuageUpdate.
		UpdateTutorialStage();

		AnimationUpdate();
		PowerGuageUpdate();
		m_fTimer -= Time.deltaTime;
		float timer = m_fTimer;
		if (timer <= 0.0f)
			timer = 0.0f;
		// Rounds to the nearest whole number, so 12.6 shows as 13. The display stays at 0 for two
		// seconds before EndGame.
		this.GetComponent<GUICONTROLLERJUGGLING>().SetTimer((int)(timer + 0.5f));
		this.GetComponent<GUICONTROLLERJUGGLING>().SetScore((int)(m_fScore + 0.5f));
		this.GetComponent<GUICONTROLLERJUGGLING>().SetModifier(m_ScoreMultiplier);
		if (m_fTimer <= -2.0f)
			EndGame();
	}
	/// <summary>
	/// m_bFinishedGame makes the repeated calls from Update record the rounded score only once.
	/// </summary>
	private void EndGame()
	{
		if (!m_bFinishedGame)
		{
			GAMERESULT gr = LADATABASE.AllocGameResult(GAMETYPE.GAME_JUGGLING);
            gr.TotalScore = (uint)(m_fScore + 0.5f);
            PERSISTANTCONTROL.SetGameEndScore(gr);
            PERSISTANTCONTROL.FinishedGame();

            GESTUREDISPLAY.Clear();

            m_bFinishedGame = true;
		}
	}

	/// <summary>
	/// Enabling spawns a tap only after a reset, so per-frame calls start a single tap; the tap
	/// callbacks keep the chain going after that.
	/// </summary>
	private void SetDoTap(bool dotap)
	{
		m_bEnableTaps = dotap;
        if (dotap && !m_bFinishedGame)
		{
			if (m_bTapsReset)
			{
				DoTap();
				m_bTapsReset = false;
			}
		}
		else
		{
			ResetTaps();
		}
	}
	/// <summary>
	/// Clears only once per spawn chain; m_bTapsReset then lets SetDoTap spawn again.
	/// </summary>
	private void ResetTaps()
	{
		if (!m_bTapsReset)
		{
			RANDOMTAPGENERATOR.ClearTaps();
			m_bTapsReset = true;
		}
	}
	/// <summary>
	/// Each tap result calls this, so turning off m_bTutorialTapSwitch at the Gesture stage ends
	/// the chain.
	/// </summary>
	private void DoTap()
    {
        if (m_bTutorialTapSwitch && m_bEnableTaps && !m_bFinishedGame)
        {
            RANDOMTAPGENERATOR.SpawnTap(0f);
        }
	}

    public void TapSuccess(Vector2 position, float accuracy)
    {
		m_iTotalTapCount++;
		string s = string.Empty;
		float t, p = 0;
		// Bands: below 0.85 is Early (10 points, 0.1 power); up to 0.9 is Good (50, 0.7); up to
		// 1.1 is Perfect (100, 1.2); anything above is Late (20, 0.7). Tap points are not
		// multiplied.
		if (accuracy < 0.85f)	// early
		{
			s = "Early";
			t = 10.0f;
			p = 0.1f;
		}
		else if ( accuracy < 0.9f)
		{
			s = "Good";
			t = 50.0f;
			p = 0.7f;
		}
		else if ( accuracy < 1.1f)
		{
			s = "Perfect";
            t = 100.0f;
			p = 1.2f;
			m_iPerfectTapCount++;
		}
		else	// late
		{
			s = "Late";
			t = 20.0f;
			p = 0.7f;
		}
        DisplayText(s, position);
		DisplayScore((uint)t, position);
		m_fScore += t;
        if (m_bEnableTapScoring)
        {
            // SetupTutorial turns tap scoring off, so during the tutorial taps add no power here.
            m_fPowerGuageTimer += m_fPowerPerJuggle * p;
        }
		m_NumSucccessfullTaps++;
		// Every sixth success in a row doubles the multiplier, 1 to 2 to 4 to 8, capped at 8.
		if (m_NumSucccessfullTaps > 5)
		{
            if (m_ScoreMultiplier == 1)
                m_ScoreMultiplier = 2;
            else
            {
                m_ScoreMultiplier *= 2;
                m_ScoreMultiplier = Mathf.Min(m_ScoreMultiplier, 8);
            }
			m_NumSucccessfullTaps = 0;
		}
		DoTap();
	}

    /// <summary>
    /// A miss halves the multiplier, never below 1 (for example, 8 becomes 4), restarts the streak
    /// and spawns the next tap.
    /// </summary>
    public void TapFailed(Vector2 position, float accuracy)
    {
        DisplayText("Missed", position);
        if( m_ScoreMultiplier > 1 )
        {
            m_ScoreMultiplier /= 2;
            m_ScoreMultiplier = Mathf.Max(m_ScoreMultiplier, 1);
        }
        m_NumSucccessfullTaps = 0;
        DoTap();
    }


	/// <summary>
	/// Turns the tap's screen position into a world point through the GUI camera at depth 1.
	/// m_ScoreObject keeps only the latest popup.
	/// </summary>
	private void DisplayText(string text, Vector2 position)
	{
        m_ScoreObject = Instantiate(m_TapScorePrefab) as GameObject;
		m_ScoreObject.GetComponentInChildren<SCOREPOPUP>().SetText(text);
		m_ScoreObject.GetComponentInChildren<SCOREPOPUP>().SetOrigin(FRONTENDCONTROLLER.GUICamera.ScreenToWorldPoint(new Vector3(position.x, position.y, 1.0f)));
	}

    /// <summary>
    /// Trick scores appear at the ScoreDummy object rather than at a tap position.
    /// </summary>
    private void DisplayScore(uint score)
    {
		m_ScoreObject = Instantiate(m_ScorePrefab) as GameObject;
		m_ScoreObject.GetComponentInChildren<SCOREPOPUP>().SetScore(score);
		m_ScoreObject.GetComponentInChildren<SCOREPOPUP>().SetOrigin(m_ScoreDummy.transform.position);
    }

    private void DisplayScore(uint score, Vector2 position)
    {
        m_ScoreObject = Instantiate(m_ScorePrefab) as GameObject;
		m_ScoreObject.GetComponentInChildren<SCOREPOPUP>().SetScore(score);
		m_ScoreObject.GetComponentInChildren<SCOREPOPUP>().SetOrigin(FRONTENDCONTROLLER.GUICamera.ScreenToWorldPoint(new Vector3(position.x, position.y, 1.0f)));
	}

	/// <summary>
	/// Touches the emitters only when the state changes. A null or empty array does nothing.
	/// </summary>
	private void SetBallPfxRenderState(bool active)
	{
		if (m_BallPfx != null)
		{
			if (m_BallPfx.Length > 0)
			{
				if (m_BallPFXEmitState != active)
				{
					foreach (ParticleEmitter pfxemitter in m_BallPfx)
						pfxemitter.emit = active;
					m_BallPFXEmitState = active;
				}
			}
		}
	}

	#region Tutorial

	/// <summary>
	/// Turns off gauge drain and tap power so the stages can control the gauge, and turns the tap
	/// chain on.
	/// </summary>
	private void SetupTutorial()
	{
		m_TutorialHelper = GameObject.Find("Prefab_tut_Helper_JG").GetComponent<TUTORIAL_HELPER>();
		m_bDisablePowerDecay = true;
        m_bEnableTapScoring = false;
		m_bTutorialTapSwitch = true;
	}

	/// <summary>
	/// Each case counts down or checks its condition, sets the helper for what follows, and sets
	/// advanceStage; the stage then moves to the next enum value. Past Finishing, the default
	/// branch counts down m_fEndTimer and then cancels the game.
	/// </summary>
	private void UpdateTutorialStage()
	{
		bool advanceStage = false;
		bool conditionMet = false;

		// Do stage for current condition
		switch (m_eTutorialStage)
		{
			case Stage.Starting:
                SetDoTap(false);
				m_fStartTimer -= Time.deltaTime;

				conditionMet = m_fStartTimer <= 0.0f;
				if (conditionMet)
				{
					m_TutorialHelper.SetText("You can PRESS MENU to pause,\nrestart, or exit a game.", 0.5f);
					m_TutorialHelper.ClearHelper(0.5f);
					advanceStage = true;
					// Gives the Pausing stage its own five seconds.
					m_fStartTimer = 5.0f;
				}
				break;
			case Stage.Pausing:
                SetDoTap(false);
				m_fStartTimer -= Time.deltaTime;

				conditionMet = m_fStartTimer <= 0.0f;
				if (conditionMet)
				{
					m_TutorialHelper.SetText("Tap on the spinning stars", 0.5f);
					m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Tap, 0.5f);
					m_iTotalTapCount = 0;
					advanceStage = true;
                    SetDoTap(true);
				}
				break;

			case Stage.Tapping:

				// Only successful taps count, so the ninth successful tap ends this stage.
				conditionMet = m_iTotalTapCount > 8;
				if (conditionMet)
				{
					m_TutorialHelper.ClearHelper(0.5f);
					m_TutorialHelper.SetText(string.Empty, 0.5f);
					m_iPerfectTapCount = 0;
					m_fFadeTimer = 2.0f;
					advanceStage = true;
				}
				break;
            case Stage.FadeStateOne:
                m_fFadeTimer -= Time.deltaTime;

                conditionMet = m_fFadeTimer <= 0.0f;
                if (conditionMet)
                {
                    m_TutorialHelper.SetText("Try to get Perfect scores", 0.5f);
                    m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Tap, 0.5f);
                    advanceStage = true;
                }
                break;
			case Stage.Perfects:

				// Counted from the reset on leaving Tapping, so six Perfect taps are needed.
				conditionMet = m_iPerfectTapCount > 5;
				if (conditionMet)
				{
					// Chosen so that FadeStateTwo's two seconds fill the gauge to about 1. For
					// example, at 0.5 it gains 0.25 per second, and 0.25 x 2 = 0.5, giving 1.0.
					// That lets PowerGuageUpdate arm the trick gesture.
					float percent = 1-m_fPowerGuageTimer;
					m_fPowerPerSecondGain = percent * 0.5f;

					m_TutorialHelper.ClearHelper(0.5f);
					m_TutorialHelper.SetText(string.Empty, 0.5f);
					m_fFadeTimer = 2.0f;
					advanceStage = true;
				}
				break;
            case Stage.FadeStateTwo:
				m_fFadeTimer -= Time.deltaTime;

                conditionMet = m_fFadeTimer <= 0.0f;
                m_fPowerGuageTimer += m_fPowerPerSecondGain * Time.deltaTime;
                if (conditionMet)
                {
                    m_TutorialHelper.SetText("Follow the gesture with your finger\nto perform a trick", 0.5f);
                    m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Gesture, 0.5f);
                    advanceStage = true;
                }
                break;
			case Stage.Gesture:

                conditionMet = m_bGestureComplete;
				if (conditionMet)
				{
					m_TutorialHelper.ClearHelper(0.5f);
					m_TutorialHelper.SetText(string.Empty, 0.5f);

					m_fEndTimer = 2.0f;
					m_fEndTimer -= Time.deltaTime;

                    // Ends the tap chain; DoTap stops spawning from here on.
                    m_bTutorialTapSwitch = false;

					advanceStage = true;
				}
				break;
			case Stage.Finishing:
				m_fEndTimer -= Time.deltaTime;

				conditionMet = m_fEndTimer <= 0.0f;
				if (conditionMet)
				{
					// m_fEndTimer now holds three seconds for the default branch before
					// CancelGame.
					m_TutorialHelper.SetText("Tutorial Complete", 0.8f);
					m_fEndTimer = 3.0f;
					advanceStage = true;
				}
				break;
			default:
				m_fEndTimer -= Time.deltaTime;
				if (m_fEndTimer <= 0)
				{
					PERSISTANTCONTROL.CancelGame();
				}
				break;
		}

		if (advanceStage)
		{
			m_eTutorialStage++;
		}
	}

	#endregion

    public ACTION m_LastAction;
    /// <summary>
    /// Together with m_CurrentStep, this indexes AnimationSetup to give the current step.
    /// </summary>
    public ACTION m_CurrentAction;
    public int m_CurrentStep;

    private float m_fTimer;
    private float m_fScore;
    /// <summary>
    /// Gauge fill: 0 is empty, and 1 or more counts as full. Inside the loop it is clamped at 0 but
    /// not above.
    /// </summary>
    private float m_fPowerGuageTimer;
    private bool m_bTrickMode;
    private bool m_bPowerGuageFull;
    private bool m_bPowerGuageEmpty;
    private bool m_bAllowTimer = false;
    private float m_fTrickDecayCoolOff = 1.0f;
    private float m_fPowerPerJuggle = 0.5f;
    private float m_fTrickDecay = 0.075f;
    /// <summary>
    /// Set once the current trick is armed, to stop PowerGuageUpdate from re-arming it each frame.
    /// </summary>
    private bool bTrickSet = false;
    private bool m_bEnableTaps = false;
    private bool m_bFinishedGame = false;
    private int m_ScoreMultiplier = 1;
    /// <summary>
    /// Starts true so that the first SetDoTap(true) spawns a tap.
    /// </summary>
    private bool m_bTapsReset = true;
    /// <summary>
    /// Border as a fraction of screen height, used by Reset to lay out the tap areas.
    /// </summary>
    public float m_fDisplayAreaBorder = 0.1f;
    private Vector2 m_PreviousPos = Vector2.zero;

    GameObject m_ScoreObject;

    private int m_NumSucccessfullTaps;
    private bool m_bLastHadTriggers;
    private int m_NumTaps;

    public bool bAllowDebugging = false;
    private bool m_bTutorialTapSwitch = false;

    private GameObject m_Character;
    private GameObject m_Balls;

    private GameObject m_ScoreDummy;

    private ParticleEmitter[] m_BallPfx;
    private bool m_BallPFXEmitState = true;

    //Tutorial Stuff
    private enum Stage
    {
        Starting,
        Pausing,
        Tapping,
		FadeStateOne,
        Perfects,
		FadeStateTwo,
        Gesture,
        Finishing,
    }
    /// <summary>
    /// Defaults to Starting, the first enum value.
    /// </summary>
    Stage m_eTutorialStage;
    TUTORIAL_HELPER m_TutorialHelper;
    private bool m_bDisablePowerDecay;
    private bool m_bEnableTapScoring;
    /// <summary>
    /// Counts down the Starting stage and is then reused for Pausing.
    /// </summary>
    private float m_fStartTimer = 5.0f;
    private float m_fEndTimer = 2.0f;
    private float m_fFadeTimer;
    private int m_iTotalTapCount;
    private int m_iPerfectTapCount;
    private bool m_bGestureComplete;
    private float m_fWantPowerBarLevel;
    private float m_fPowerPerSecondGain;
}
