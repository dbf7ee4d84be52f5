/*
 * Runs a timed juggling minigame, driven by taps, gestures and a power gauge. Start loads the
 * level and difficulty settings, builds the animation tables and starts the AnimationUpdate
 * coroutine. Each frame, that coroutine picks the next animation step from gesture results and the
 * gauge state, queues matching character and ball clips, awards trick scores and spawns taps. The
 * tap callbacks TapSuccess and TapFailed raise or lower the shared m_fPowerGuageTimer and the
 * score multiplier. Update feeds that gauge into PowerGuageUpdate, which requests a trick gesture
 * once the gauge is full, and counts down the level timer. The game ends two seconds after the
 * timer reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JUGGLINGMANAGER : MonoBehaviour
{
    [System.Serializable]
    public enum JUGGLETRICKS
    {
        UNDER_LEGS           = 0,
        BEHIND_BACK          ,
        UNDER_ARM            ,
        MILTON_MESS_LOOP     ,
        BOSTON_MESS_LOOP     ,
        ONE_HAND_JUGGLE_LOOP ,
        PENGUIN              ,
        ELEVATOR_LOOP        ,
        MACHINE_LOOP         ,
        FOOT_JUGGLE_360_TURN ,
    }

    /// <summary>
    /// The order from UNDER_LEGS to FOOT_JUGGLE_360_TURN is load-bearing: an action is found as
    /// (int)UNDER_LEGS + StuntType. For example, StuntType 0 gives UNDER_LEGS (4) and StuntType 2
    /// gives UNDER_ARMS (6).
    /// </summary>
    public enum ACTION
    {
        NONE = 0, 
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
        CONTINUE_CURRENT_ANIM,
    }

    /// <summary>
    /// Every ID used in an ANIMATION_STEP needs an entry in ActionDefinition; AnimationUpdate looks
    /// each one up by key, and a missing key throws KeyNotFoundException.
    /// </summary>
    public enum ANIMATION_ID
    {
        NONE = 0, 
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

    }

    /// <summary>
    /// A possible exit from an animation step. It fires when its gesture completes, or when the
    /// gauge is empty if m_bOnEmptyPowerLevel is set; with m_bRequiresFullPower it also needs the
    /// gauge to count as full.
    /// </summary>
    public class ACTION_SWITCH
    {
        public TRICKGESTURE  m_Gesture;
        public bool          m_bRequiresFullPower;
        public ACTION        m_Action;
        public bool          m_bOnEmptyPowerLevel;
        public ACTION_SWITCH(KeyCode keycode, TRICKGESTURE Gesture , bool requiresfullpower, ACTION action, bool onempty = false)
        {
            m_bRequiresFullPower = requiresfullpower;
            m_Action             = action;
            m_Gesture   = Gesture;
            m_bOnEmptyPowerLevel = onempty;
        }
    }

    /// <summary>
    /// One clip in a sequence, plus the switches checked while it is current. AnimationUpdate loops
    /// over m_ActionSwitch up to m_NumAnimationSwitches, so that count must not exceed the array
    /// length.
    /// </summary>
    public class ANIMATION_STEP
    {
        public  ANIMATION_ID     m_Entry;
        public  float            m_fScore   = 0;
        public  int              m_NumAnimationSwitches = 0;
        public  ACTION_SWITCH[]  m_ActionSwitch;

        public ANIMATION_STEP(ANIMATION_ID entry, float score, int numanimationswitches,  params ACTION_SWITCH[] actions)
        {
            m_Entry = entry;
            m_fScore = score;
            m_NumAnimationSwitches = numanimationswitches;
            m_ActionSwitch = actions;
        }
    }

    /// <summary>
    /// An ordered clip sequence for one action. m_NumAnimationSteps is where m_CurrentStep wraps
    /// back to 0, so it must not exceed the number of steps passed.
    /// </summary>
    public class ANIMATIONSETUP
    {

        public int m_NumAnimationSteps = 0;
        public ANIMATION_STEP[] m_AnimationStep;
        public ANIMATIONSETUP(int numsteps, params ANIMATION_STEP[] steps )
        {
            m_NumAnimationSteps = numsteps;
            m_AnimationStep = steps;
        }
    }

    /// <summary>
    /// The clip name and wrap mode applied to both the character and the balls for one
    /// ANIMATION_ID.
    /// </summary>
    public class ACTIONDEFINITION
    {
        public string   m_AnimationName;
        public WrapMode m_AnimationWrapMode;
        public ACTIONDEFINITION(string animname, WrapMode animwrapmode)
        {
            m_AnimationName     = animname;
            m_AnimationWrapMode = animwrapmode;
        }
    }

	#region[Variables]
    public DIFFICULTY      m_iDifficulty    = DIFFICULTY.EASY;
    public GameObject      m_TapScorePrefab = null;
    public GameObject      m_ScorePrefab    = null;

    public  int            m_iLevel         = 1;

    private GameObject               LevelsPrefab   = null;
    private JUGGLE_LEVEL[]           LevelLookUp    = null; 

	private TRICK_DETAIL[]  m_TrickList  = null;
    private int             m_iTrickIdx  = 0;//index into this list

    private bool                            m_BallPFXEmitState      = true;
    private GameObject                      m_Character             = null;
    private GameObject                      m_Balls                 = null;
    private GameObject                      m_ScoreObject           = null;
    private GameObject                      m_ScoreDummy            = null;

    private ParticleEmitter[]               m_BallPfx               = null;
    /// <summary>
    /// Seconds left in the level. Update holds it at the full level length until the first
    /// three-ball loop, then counts it down past zero to -2, where the game ends.
    /// </summary>
    private float                           m_fTimer                = 0;
    private float                           m_fScore                = 0;
    /// <summary>
    /// Gauge level, nominally 0 to 1. Taps add to it without an upper clamp; at 1 or more it starts
    /// trick mode, and at 0 or less it counts as empty.
    /// </summary>
    private float                           m_fPowerGuageTimer      = 0;
    /// <summary>
    /// Once set, the gauge counts as full whatever its value. It stays on until the action leaves
    /// THREE_BALL_LOOP.
    /// </summary>
    private bool                            m_bTrickMode            = false;
    private bool                            m_bPowerGuageFull       = false;
    private bool                            m_bPowerGuageEmpty      = false;
    /// <summary>
    /// Ensures the gesture request for a trick is set up only once. It is cleared again outside the
    /// three-ball loop.
    /// </summary>
    private bool                            bTrickSet               = false;
    /// <summary>
    /// Grace seconds before the gauge starts to drain in trick mode. SetJohnsAction sets it to the
    /// prompt's sequence length.
    /// </summary>
    private float                           m_fTrickDecayCoolOff    = 1f;

    /// <summary>
    /// Reset recomputes this as 1 / JugglesPerBar; with 10 juggles per bar it becomes 0.1 per tap,
    /// before the accuracy factor is applied.
    /// </summary>
    private float                           m_fPowerPerJuggle       = 0.500f;
    /// <summary>
    /// Gauge drain per second in trick mode. Start sets it to 1 / SecondsPerTrick, so with 5
    /// seconds a full gauge drains at 0.2 per second.
    /// </summary>
    private float                           m_fTrickDecay           = 0.075f;
    /// <summary>
    /// Takes the values 1, 2, 4 and 8 only: it doubles on streaks and halves on misses.
    /// </summary>
    private int                             m_ScoreMultiplier       = 1;

    public ACTION                   m_LastAction        = ACTION.NONE;
    public ACTION                   m_CurrentAction     = ACTION.ZERO_BALL_LOOP;
    public int                      m_CurrentStep       = 0;
    /// <summary>
    /// Set the first time the three-ball loop is current. Until then, Update keeps resetting the
    /// level timer to its full length.
    /// </summary>
    private bool                    m_bAllowTimer       = false;

    public Dictionary<ANIMATION_ID, ACTIONDEFINITION> ActionDefinition;

    public Dictionary<ACTION, ANIMATIONSETUP> AnimationSetup;

    private bool                    m_bEnableTaps       = true;
    private bool                    m_bFinishedGame     = false;
    /// <summary>
    /// Tracks whether the generator's taps are already cleared, so ResetTaps calls ClearTaps once
    /// per disable rather than every frame.
    /// </summary>
    private bool                    m_bTapsReset        = true;
    
    private JUGGLINGRESULT          m_GameResult;
    /// <summary>
    /// Count of consecutive successful taps toward the next multiplier doubling.
    /// </summary>
    private int                     m_NumSucccessfullTaps   = 0;
    private bool                    m_bLastHadTriggers      = false;
    public  float                   m_fDisplayAreaBorder    = 0.1f; //percentage off ui screen


    private int                     m_NumTaps       = 0;
    /// <summary>
    /// When true, taps spawn in four screen quadrants, two at a time, instead of in left and right
    /// halves.
    /// </summary>
    private bool                    DoubleTaps      = false;
    /// <summary>
    /// The scheduled time of the last spawn. It advances by exactly TapGenSpeed rather than jumping
    /// to the current time, so spawns keep a steady cadence.
    /// </summary>
    private float                   LastTapTime     = 0;
    /// <summary>
    /// Last frame's tap-enable state, used to detect the frame on which taps switch on.
    /// </summary>
    private bool                    prevTapEnable   = false;
    /// <summary>
    /// Seconds between tap spawns, taken from the level's SpawnInterval.
    /// </summary>
    private float                   TapGenSpeed     = 1f;

    private Vector2                 m_PreviousPos   = Vector2.zero;

    /// <summary>
    /// Current clip states for the character and the balls. They are kept so that a looping clip
    /// can be told to finish its cycle before the next clip is queued.
    /// </summary>
    private AnimationState          m_CharacterCurrentAnim;
    private AnimationState          m_BallsCurrentAnim;

    public  bool                    bAllowDebugging = false;
    #endregion

    /// <summary>
    /// Limits the gesture recognizer to the single requested gesture, so TestForGesture only
    /// reports that one.
    /// </summary>
    private void SetGestureDetection(TRICKGESTURE gest)
    {
        GESTURES.SetupDetection(new int[] { (int)gest });
    }
    
    /// <summary>
    /// Shows the prompt for the gesture and uses the prompt's sequence length as the cool-off
    /// before the gauge drains. It also resets the prompt timer to empty and white, ready for the
    /// drain display.
    /// </summary>
    private void SetJohnsAction(TRICKGESTURE gest)
    {
        JOHNDOECONTROLLER.AnimateIn((int)gest, true);
        m_fTrickDecayCoolOff = JOHNDOECONTROLLER.GetSequenceLength((int)gest);
        SetJohnDoeTimer(0);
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
        JOHNDOECONTROLLER.AnimateOut(false);
    }

	/// <summary>
	/// When the stored level is 10000, this component replaces itself with the tutorial manager and
	/// returns before any level data is read.
	/// </summary>
	void Start()
    {
        m_iLevel  = PERSISTANTCONTROL.GetGameLevel();
        if (m_iLevel == 10000)
        {
            SwitchToTutorial();
            TUTORIAL_SWITCH.TutorialActive = true;
            return;
        }
        else
        {
            TUTORIAL_SWITCH.TutorialActive = false;
        }

        LevelsPrefab = GameObject.FindGameObjectWithTag("LevelDetails");
        // LevelLookUp is indexed with m_iLevel - 1, so levels are 1-based here.
        LevelLookUp  = LevelsPrefab.gameObject.GetComponent<JUGGLING_LEVELS>().m_LevelLookUp;


        m_iDifficulty = PERSISTANTCONTROL.GetGameDifficulty();

        m_fTrickDecay = 1f / (LevelsPrefab.gameObject.GetComponent<JUGGLING_LEVELS>().SecondsPerTrick[(int)m_iDifficulty]);
        // The tricks for this level and difficulty. m_iTrickIdx walks this list in order and wraps
        // at the end.
        m_TrickList  = LevelLookUp[m_iLevel - 1].TrickDetails[(int)m_iDifficulty].Details;
        m_iTrickIdx  = 0;
        DoubleTaps   = LevelLookUp[m_iLevel - 1].DoubleTaps[(int)m_iDifficulty];
        TapGenSpeed  = LevelLookUp[m_iLevel - 1].SpawnInterval[(int)m_iDifficulty];

        m_ScoreDummy = GameObject.Find("ScoreDummy");
        GESTUREGUIDECONTROLLER.m_HideOnMinimise = m_iDifficulty == DIFFICULTY.HARD;
        // Must come after m_TrickList is assigned, because GetActionSwitchList builds the
        // three-ball loop's switches from it. Reset must also run before the coroutine starts.
        SetupAnimations();
        Reset();

        AUDIOPLAYER.PlayMusic(AUDIOPLAYER.MUSICTYPE.JUGGLING_MUSIC);
        StartCoroutine(AnimationUpdate());
	}

    /// <summary>
    /// Puts the game back at its start: zero-ball idle, full timer, empty score, cleared gauge
    /// flags and a new result record. It also hides the balls and sets up the tap layout and
    /// callbacks.
    /// </summary>
    private void Reset()
    {
        m_LastAction        = ACTION.NONE;
        m_CurrentAction     = ACTION.ZERO_BALL_LOOP;
        m_CurrentStep       = 0;
        m_fTimer            = LevelLookUp[m_iLevel - 1].SecondsPerLevel[(int)m_iDifficulty];
        m_fPowerPerJuggle   = 1f / LevelLookUp[m_iLevel - 1].JugglesPerBar[(int)m_iDifficulty];
        // m_iLevel / 9 is integer division, so levels 1 to 8 give size 1, levels 9 to 17 give 3
        // and levels 18 to 26 give 5.
        POWERMETER.SetPowerSize(1f + m_iLevel / 9 * 2f);
        POWERMETER.SetEnable(true);
        m_fScore            = 0;
        m_fPowerGuageTimer  = 0;
        m_bPowerGuageFull   = false;
        m_bPowerGuageEmpty  = false;
        bTrickSet           = false;
        m_bTrickMode        = false;

        m_GameResult = (JUGGLINGRESULT)LADATABASE.AllocGameResult(GAMETYPE.GAME_JUGGLING);

        m_bFinishedGame     = false;

        m_ScoreMultiplier = 1;
        m_NumSucccessfullTaps = 0;

        m_Character = GameObject.Find("Juggler_F");
        m_Balls     = GameObject.Find("Juggler_F_Balls");

        m_BallPfx   = m_Balls.GetComponentsInChildren<ParticleEmitter>();
        // m_BallPFXEmitState starts true, so this call really does switch the emitters off.
        SetBallPfxRenderState(false);

        foreach(Renderer ballrender in m_Balls.GetComponentsInChildren<Renderer>())
        {
            ballrender.enabled = false;
        }

        float fWidth  = Screen.width;
        float fHeight = Screen.height;

        // Both borders are taken from the screen height, so the horizontal and vertical margins
        // are the same in pixels.
        float fXBorder = m_fDisplayAreaBorder * fHeight;
        float fYBorder = fHeight * m_fDisplayAreaBorder;
        float fAdjustedHeight = fHeight - (fYBorder * 2);
        float fHalfWidth = (fWidth - fXBorder * 3) * 0.5f;
        float fHalfHeight = (fHeight - fYBorder * 3) * 0.5f;
        // At 1280x720 with a 0.1 border: borders are 72, fHalfWidth is (1280-216)/2 = 532,
        // fHalfHeight is (720-216)/2 = 252, the second column starts at 676 and the second row at
        // 396.
        float fSecondColumnStart = fXBorder + fXBorder + fHalfWidth;
        float fSecondRowStart = fYBorder + fYBorder + fHalfHeight;

        Rect LeftArea = new Rect(fXBorder, fYBorder, fHalfWidth, fAdjustedHeight);
        Rect RightArea = new Rect(fXBorder + fXBorder + fHalfWidth, fYBorder, fHalfWidth, fAdjustedHeight);

        Rect TopLeftArea = new Rect(fXBorder, fYBorder, fHalfWidth, fHalfHeight);
        Rect TopRightArea = new Rect(fSecondColumnStart, fYBorder, fHalfWidth, fHalfHeight);
        Rect BottomLeftArea = new Rect(fXBorder, fSecondRowStart, fHalfWidth, fHalfHeight);
        Rect BottomRightArea = new Rect(fSecondColumnStart, fSecondRowStart, fHalfWidth, fHalfHeight);

        RANDOMTAPGENERATOR.SetMode(RANDOMTAPGENERATOR.POSITION_MODE.PROVIDED);
        // The array order fixes the target indices DoTap uses: 0 to 3 are top-left, top-right,
        // bottom-left and bottom-right; 0 and 1 are left and right.
        if (DoubleTaps)
            RANDOMTAPGENERATOR.SetRenderAreas(new Rect[] { TopLeftArea, TopRightArea, BottomLeftArea , BottomRightArea });
        else
            RANDOMTAPGENERATOR.SetRenderAreas(new Rect[] { LeftArea, RightArea });

        RANDOMTAPGENERATOR.SetCallbacks(new RANDOMTAPGENERATOR.ON_SUCCESSFUL_TAP(TapSuccess), new RANDOMTAPGENERATOR.ON_FAILED_TAP(TapFailed));

        TOUCHVISUALISER.SetTrackersState(false, true, true);

    }

    /// <summary>
    /// Runs every Update. Trick mode forces "full", so full-power switches stay eligible while the
    /// gauge drains. bTrickSet keeps the gesture request from being repeated each frame. When the
    /// gauge fills, m_TrickList must have at least one entry, because it is indexed here.
    /// </summary>
    private void PowerGuageUpdate()
    {
        POWERMETER3D.SetPowerLevel(m_fPowerGuageTimer);
        m_bPowerGuageFull = m_bTrickMode || m_fPowerGuageTimer >= 1.000f; //loop mode
        m_bPowerGuageEmpty = m_fPowerGuageTimer <= 0f; //penalty mode
        if (m_bPowerGuageFull && !bTrickSet)
        {
            //setup the request ( gesture )
            SetGestureDetection(m_TrickList[m_iTrickIdx].RequiredMovement);
            SetJohnsAction(m_TrickList[m_iTrickIdx].RequiredMovement);
            bTrickSet = true;
            m_bTrickMode = true;
        }
    }

    private bool TestForGesture(TRICKGESTURE type)
    {
        return ((GESTURES.IsComplete((int)type)));
    }

    //simple system should be to have actions and animations mamed the same thing
    private IEnumerator AnimationUpdate()
    {
        // One pass per frame. It may also wait extra frames inside a pass while a newly queued
        // clip starts.
        while (true)
        {
            bool bStepAdvanced = false;

            // The three-ball loop is the only state in which taps and trick requests are active.
            if (m_CurrentAction == ACTION.THREE_BALL_LOOP)
            {
                m_bAllowTimer = true;
                // On entering the loop from another action, the prompt switches back to the plain
                // juggle action.
                if (m_LastAction != ACTION.THREE_BALL_LOOP)
                {
                    SetJohnsAction((TRICKGESTURE)JOHNDOESEQ.ACTION_JUGGLE);
                }

                // After the cool-off, the gauge drains and the prompt timer shows 1 - gauge. For
                // example, at 0.2 per second from 1.0, after 2.5 seconds the gauge is 0.5. When it
                // reaches 0, the empty flag enables the drop switch.
                if (m_bTrickMode)
                {
                    m_fTrickDecayCoolOff -= Time.deltaTime;
                    if (m_fTrickDecayCoolOff <= 0f)
                    {
                        m_fPowerGuageTimer -= m_fTrickDecay * Time.deltaTime;
                        SetJohnDoeTimer(1f - m_fPowerGuageTimer);
                    }
                    SetDoTap(false);
                }
                else
                {
                    SetJohnDoeTimer(0);
                    SetDoTap(true);
                    SetBallPfxRenderState(false);
                }
                if (m_fPowerGuageTimer <= 0f)
                {
                    m_fPowerGuageTimer = 0f;
                }
            }
            else
            {
                // Any other action resets the gauge to 0.5 every frame, so play resumes half full
                // after a trick or a drop. Clearing the trick flags lets the next fill request the
                // next trick.
                SetDoTap(false);
                bTrickSet = false;
                m_bTrickMode = false;
                m_fPowerGuageTimer = 0.5f;
                SetJohnDoeAnimateOut();
                ResetTaps();
            }

            // Recorded before the switches are evaluated, so the next frame can tell whether the
            // loop was just entered.
            m_LastAction = m_CurrentAction;
            ANIMATIONSETUP AnimSetup = AnimationSetup[m_CurrentAction];
            ANIMATION_STEP AnimStep = AnimSetup.m_AnimationStep[m_CurrentStep];
            ACTION actionChanged = ACTION.NONE;

            int iKeyCount = 0;
            while (iKeyCount < AnimStep.m_NumAnimationSwitches)
            {
                ACTION_SWITCH ActionSwitch = AnimStep.m_ActionSwitch[iKeyCount];
                
                // && binds tighter than ||, so a switch is considered if it is the action for the
                // current trick (with a non-empty list), or if it is DROP_BALLS. For example, with
                // StuntType 1 only BEHIND_BACK and the drop switch pass.
                if (m_TrickList.Length > 0 && (int)ActionSwitch.m_Action == (int)ACTION.UNDER_LEGS + m_TrickList[m_iTrickIdx].StuntType || ActionSwitch.m_Action == ACTION.DROP_BALLS) 
                {
                    // The drop switch fires on an empty gauge rather than on a gesture.
                    if (TestForGesture(ActionSwitch.m_Gesture) || ((ActionSwitch.m_bOnEmptyPowerLevel && m_bPowerGuageEmpty)))
                    {
                        // In trick mode the gauge always counts as full, so this only blocks
                        // full-power switches outside trick mode.
                        if (!ActionSwitch.m_bRequiresFullPower || m_bPowerGuageFull)
                        {
                            ACTION Action = ActionSwitch.m_Action;
                            if (Action == ACTION.CONTINUE_CURRENT_ANIM)
                            {
                                m_CurrentStep++;
                            }
                            else
                            {
                                // A new action always starts its sequence from step 0, with the
                                // ball particles turned on for the trick.
                                m_CurrentAction = Action;
                                m_CurrentStep = 0;
                                SetBallPfxRenderState(true);
                            }

                            bStepAdvanced = true;
                            actionChanged = Action;
                            // The first matching switch wins. The drop switch sits at index 0, so
                            // it takes precedence over trick switches.
                            break;
                        }
                    }
                }
                iKeyCount++;
            }

            // Re-read because a switch may have changed the action or step this pass.
            AnimSetup = AnimationSetup[m_CurrentAction];
            AnimStep = AnimSetup.m_AnimationStep[m_CurrentStep];

            if (bStepAdvanced)
            {
                // Trick score is awarded only while level time remains. For example,
                // ScoreOnSuccess 200 at multiplier 4 adds 800.
                if (m_TrickList.Length > 0 && m_fTimer > 0f && actionChanged != ACTION.DROP_BALLS)
                {
                    SetJohnDoeTimer(0.999f);
                    SetJohnDoeTimerColour(Color.green);
                    float score = (float)m_TrickList[m_iTrickIdx].ScoreOnSuccess * m_ScoreMultiplier;
                    m_fScore += score;
                    m_GameResult.TrickScore += score;
                    m_GameResult.NumTricksPerformed++;
                    DisplayScore((uint)score);
                    PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_TRICKJUGGINLING, new object[0]);
                }

                if (actionChanged == ACTION.DROP_BALLS)
                {
                    AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.TEETER_CROWD);
                    SetJohnDoeTimerColour(Color.red);
                    SetJohnDoeTimer(0.999f);
                }

                // Any switch taken in trick mode, including a drop, moves on to the next trick and
                // wraps. With 3 tricks, index 2 goes to 0.
                if (m_bTrickMode)
                    m_iTrickIdx = ++m_iTrickIdx % (m_TrickList.Length);
            }

            ANIMATION_ID AnimID = AnimStep.m_Entry; 
            string AnimName   = ActionDefinition[AnimID].m_AnimationName;
            string BallsAnimName = AnimName;
            string OldAnimName = AnimName;
            // Once clips stop on their own, so a stopped clip means this step is over. If a switch
            // already advanced the step this pass, it is not advanced a second time.
            if (!m_Character.animation.IsPlaying(AnimName))
            {
                //dont thinkit will ever get into scenario were are finished with no animations.. 
                if (!bStepAdvanced)
                {
                    m_CurrentStep++;
                    bStepAdvanced = true;
                }

                // Wraps within the sequence. Every sequence except NONE ends with the three-ball
                // loop, which hands control back before the wrap matters.
                if (m_CurrentStep >= AnimSetup.m_NumAnimationSteps)
                {
                    m_CurrentStep = 0;
                }

                AnimStep = AnimSetup.m_AnimationStep[m_CurrentStep];
                AnimID = AnimStep.m_Entry;
                AnimName = ActionDefinition[AnimID].m_AnimationName;
                BallsAnimName = AnimName;

                BallsAnimName = ActionDefinition[AnimID].m_AnimationName;
                // A drop shows the balls' "Offscreen Idle" clip and hands the balls over to
                // physics.
                if (AnimID == ANIMATION_ID.DROP_BALLS)
                {
                    BallsAnimName = "Offscreen Idle";
                    GetComponent<PHYSXJUGBALL>().ActivatePhysx();
                    SetBallPfxRenderState(false);
                }
                //stop the animation
                if (m_CharacterCurrentAnim)
                {
                    m_CharacterCurrentAnim.wrapMode = WrapMode.Once;
                    m_CharacterCurrentAnim.time = Mathf.Repeat(m_CharacterCurrentAnim.time, m_CharacterCurrentAnim.length);
                }
                if (m_BallsCurrentAnim)
                {
                    m_BallsCurrentAnim.wrapMode = WrapMode.Once;
                    m_BallsCurrentAnim.time = Mathf.Repeat(m_BallsCurrentAnim.time, m_BallsCurrentAnim.length);
                }

                //then queue the new one
                m_Character.animation[AnimName].wrapMode = ActionDefinition[AnimID].m_AnimationWrapMode;
                m_Balls.animation[BallsAnimName].wrapMode = ActionDefinition[AnimID].m_AnimationWrapMode;

                // PlayQueued by default waits for the current clip to finish; the drop uses
                // PlayNow to cut in at once.
                if (AnimID != ANIMATION_ID.DROP_BALLS)
                {
                    m_CharacterCurrentAnim = m_Character.animation.PlayQueued(AnimName);
                    m_BallsCurrentAnim     = m_Balls.animation.PlayQueued(BallsAnimName);
                }
                else
                {
                    m_CharacterCurrentAnim = m_Character.animation.PlayQueued(AnimName, QueueMode.PlayNow);
                    m_BallsCurrentAnim     = m_Balls.animation.PlayQueued(BallsAnimName, QueueMode.PlayNow);
                }

                // Waits until the queued clip is actually playing. Otherwise the next pass would
                // see it as not playing and advance the step again.
                while (m_Character.animation.IsPlaying(AnimName) == false)
                {
                    yield return null;
                }
            }

            // Whenever the step playing is the three-ball loop, control returns to the
            // THREE_BALL_LOOP action at step 0, so its switches apply again. This is how every
            // trick sequence ends.
            if (AnimID == ANIMATION_ID.THREE_BALL_LOOP)
            {
                m_CurrentAction = ACTION.THREE_BALL_LOOP;
                m_CurrentStep = 0;
            }

            // The first enabled frame spawns straight away, then one spawn follows every
            // TapGenSpeed seconds of scheduled time. With a 1-second interval enabled at 10.0, a
            // frame at 12.4 after a spawn at 11.0 spawns one stamped 12.0. At most one spawn
            // happens per frame.
            if (m_bEnableTaps)
            {
                if (!prevTapEnable)
                {
                    LastTapTime   = Time.time;
                    DoTap(LastTapTime);
                }
                    else
                {
                    if ((Time.time - LastTapTime)>=TapGenSpeed)
                    {
                        LastTapTime += TapGenSpeed;
                       
                        DoTap(LastTapTime);
                    }
                }
            }

            prevTapEnable = m_bEnableTaps;

            yield return null;
        } 
    }

    /// <summary>
    /// PowerGuageUpdate runs before the timer, so a trick request can be raised in the same frame
    /// that taps fill the gauge.
    /// </summary>
    private void Update()
    {
        PowerGuageUpdate();
        // While debugging, or before play reaches the three-ball loop, the timer is refilled to
        // the full level length each frame.
        if (bAllowDebugging || !m_bAllowTimer)
        {
            m_fTimer = LevelLookUp[m_iLevel - 1].SecondsPerLevel[(int)m_iDifficulty];
        }
        m_fTimer -= Time.deltaTime;
		// Only the displayed value is clamped at 0. m_fTimer itself keeps falling so the end-game
		// delay can run.
		float fTimer = m_fTimer;
		if (fTimer <= 0)
		{
			fTimer = 0;
		}
        GetComponent<GUICONTROLLERJUGGLING>().SetTimer((int)(fTimer+0.5f)); 
		GetComponent<GUICONTROLLERJUGGLING>().SetScore((int)(m_fScore+0.5f));
        GetComponent<GUICONTROLLERJUGGLING>().SetModifier(m_ScoreMultiplier);

        // Ends two seconds after the display reaches zero. EndGame is called every later frame,
        // but its guard makes the result submit only once.
        if (m_fTimer <= -2f)
        {
            EndGame();
        }
    }

	/// <summary>
	/// Fills in the total score rounded to the nearest whole number, hands the result over and
	/// clears the gesture display, once only per game.
	/// </summary>
	private void EndGame()
	{
        if (!m_bFinishedGame)
        {
            m_GameResult.TotalScore = (uint)(m_fScore + 0.5f);
            PERSISTANTCONTROL.SetGameEndScore(m_GameResult);
            PERSISTANTCONTROL.FinishedGame();
            GESTUREDISPLAY.Clear();
            m_bFinishedGame = true;
        }
	}

    /// <summary>
    /// Enabling only clears m_bTapsReset so that a later disable will clear taps. Disabling, or any
    /// call after the game ends, clears pending taps.
    /// </summary>
    private void SetDoTap(bool dotap)
    {
        m_bEnableTaps = dotap;

        if (dotap && !m_bFinishedGame)
        {
            if (m_bTapsReset)
            {
                m_bTapsReset = false;
            }          
        }     
        else
        {
            ResetTaps();
        }
    }

    private void ResetTaps()
    {
        if (!m_bTapsReset)
        {
            RANDOMTAPGENERATOR.ClearTaps();
            m_bTapsReset = true;
        }
    }

    /// <summary>
    /// Side and row toggles shared by both modes. In double mode, successive calls produce the
    /// quadrant pairs (1,2), then (3,0), then (1,2) again. In single mode the targets alternate 0,
    /// 1, 0, and so on.
    /// </summary>
    private bool                    m_bSpawOnLeft = false;
    private bool                    m_bSpawOnTopLeft = false;
    private bool                    m_bSpawOnTopRight = true;
    /// <summary>
    /// tCreated is the scheduled spawn time from AnimationUpdate, not necessarily the current time.
    /// </summary>
    private void DoTap(float tCreated)
    {
        if (m_bEnableTaps && !m_bFinishedGame)
        {
            if (DoubleTaps)
            {
                for (int iFor = 0; iFor < 2; iFor++)
                {
                    int iTar = 0;
                    if (m_bSpawOnLeft)
                    {
                        if (m_bSpawOnTopLeft)
                            iTar = 0;
                        else
                            iTar = 2;
                        m_bSpawOnTopLeft = !m_bSpawOnTopLeft;
                    }
                    else
                    {
                        if (m_bSpawOnTopRight)
                            iTar = 1;
                        else
                            iTar = 3;
                        m_bSpawOnTopRight = !m_bSpawOnTopRight;
                    }

                    m_bSpawOnLeft = !m_bSpawOnLeft;
                    RANDOMTAPGENERATOR.SpawnTap(tCreated, iTar);
                }
            }
            else
            {
                int iTar = 0;
                if (m_bSpawOnLeft)
                    iTar = 1;
                m_bSpawOnLeft = !m_bSpawOnLeft;
                RANDOMTAPGENERATOR.SpawnTap(tCreated, iTar);
            }
        }

    }

    /// <summary>
    /// Accuracy bands: below 0.85 is Early, 0.85 to 0.9 is Good, 0.9 to 1.1 is Perfect, and 1.1 or
    /// more is Late. With 10 juggles per bar, a Perfect adds 0.1 * 1.2 = 0.12, so 9 Perfects fill
    /// the gauge.
    /// </summary>
    public void TapSuccess(Vector2 position, float accuracy)
    {
        string text;
        float score;
        float powerchange;
        if (accuracy < 0.85f)
        {
            text = "Early";
            score = 10;
            powerchange = 0.1f;
        }
        else if (accuracy < 0.9f)
        {
            text = "Good";
            score = 50;
            powerchange = 0.7f;
        }
        else if (accuracy < 1.1f)
        {
            text = "Perfect";
            score = 100;
            powerchange = 1.2f;
        }
        else
        {
            text = "Late";
            score = 20;
            powerchange = 0.7f;
        }

        DisplayText(text, position);
        DisplayScore((uint)score, position);
        m_fScore += score;
        m_fPowerGuageTimer += m_fPowerPerJuggle * powerchange;

        m_GameResult.TapScore += score;
        m_GameResult.NumTapsAvailable ++;
        // PingPong folds accuracy around 1: 0.95 and 1.05 both give 0.95, and 1.3 gives 0.7. Early
        // and late taps are therefore treated alike.
        m_GameResult.TotalAccuracy += Mathf.PingPong(accuracy, 1f);
        m_NumSucccessfullTaps++;
        // Every sixth success in a row doubles the multiplier, up to 8 (1 to 2 to 4 to 8), and
        // restarts the streak.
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
    }

    /// <summary>
    /// A miss drains the gauge by m_fPowerPerJuggle times the folded accuracy (for example 0.1 *
    /// 0.5 = 0.05). It also halves the multiplier, breaks the streak and counts the tap as
    /// available without adding score.
    /// </summary>
    public void TapFailed(Vector2 position, float accuracy)
    {
        m_fPowerGuageTimer -= m_fPowerPerJuggle * Mathf.PingPong(accuracy, 1f); //fail
        DisplayText("Missed", position);
        if (m_ScoreMultiplier > 1)
        {
            m_ScoreMultiplier /= 2;
            m_ScoreMultiplier = Mathf.Max(m_ScoreMultiplier, 1);
        }
        m_NumSucccessfullTaps = 0;
        m_GameResult.NumTapsAvailable ++;
    }

    /// <summary>
    /// Spawns a text popup at the tap's screen position, converted through the GUI camera at depth
    /// 1.
    /// </summary>
    private void DisplayText(String text, Vector2 position)
    {
        m_ScoreObject = Instantiate(m_TapScorePrefab) as GameObject;
        m_ScoreObject.GetComponentInChildren<SCOREPOPUP>().SetText(text);
        m_ScoreObject.GetComponentInChildren<SCOREPOPUP>().SetOrigin(FRONTENDCONTROLLER.GUICamera.ScreenToWorldPoint(new Vector3(position.x, position.y, 1)));
    }

    /// <summary>
    /// Used for trick scores: the popup appears at the fixed ScoreDummy position, not at a tap.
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
        m_ScoreObject.GetComponentInChildren<SCOREPOPUP>().SetOrigin(FRONTENDCONTROLLER.GUICamera.ScreenToWorldPoint(new Vector3(position.x, position.y, 1)));
    }

    /// <summary>
    /// Touches the emitters only when the requested state differs from the cached
    /// m_BallPFXEmitState, so repeated calls each frame cost nothing.
    /// </summary>
    private void SetBallPfxRenderState(bool active)
    {
        if (m_BallPfx != null && m_BallPfx.Length > 0 && m_BallPFXEmitState != active)
        {
            foreach (ParticleEmitter Emiter in m_BallPfx)
            {
                Emiter.emit = active;
            }
            m_BallPFXEmitState = active;
        }
    }

    /// <summary>
    /// Builds the two lookup tables the coroutine reads: the clip name and wrap mode for each ID,
    /// and an ordered step list for each action. Only THREE_BALL_LOOP uses Loop and carries
    /// switches; every other clip plays once and advances on its own.
    /// </summary>
    private void SetupAnimations()
    {
        ActionDefinition = new Dictionary<ANIMATION_ID, ACTIONDEFINITION>();
        ActionDefinition[ANIMATION_ID.NONE]                             = new ACTIONDEFINITION(""                                   , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.ZERO_BALL_LOOP]                   = new ACTIONDEFINITION("0Ball Idle Loop"                    , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.CATCH_BALLS]                      = new ACTIONDEFINITION("0Ball into 3Ball Juggle"            , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.THREE_BALL_LOOP]                  = new ACTIONDEFINITION("3Ball Juggle Loop"                  , WrapMode.Loop);
        ActionDefinition[ANIMATION_ID.UNDER_LEGS]                       = new ACTIONDEFINITION("Trick - Under Legs"                 , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.BEHIND_BACK]                      = new ACTIONDEFINITION("Trick - Benhind Back"               , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.UNDER_ARMS]                       = new ACTIONDEFINITION("Trick - Under Arm"                  , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.THREE_BALL_INTO_MESS]             = new ACTIONDEFINITION("3Ball Juggle into Mess Juggle"      , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.MILTON_MESS_LOOP]                 = new ACTIONDEFINITION("Trick - Milton Mess Loop"           , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.BOSTON_MESS_LOOP]                 = new ACTIONDEFINITION("Trick - Boston Mess Loop"           , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.MESS_INTO_THREE_BALL]             = new ACTIONDEFINITION("Mess Loop into 3Ball Juggle"        , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.THREE_BALL_INTO_ONE_HAND]         = new ACTIONDEFINITION("3Ball Juggle into 1Hand Juggle"     , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.ONE_HAND_LOOP]                    = new ACTIONDEFINITION("Trick - 1Hand Juggle Loop"          , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.ONE_HAND_INTO_THREE_BALL_LOOP]    = new ACTIONDEFINITION("1Hand Juggle into 3Ball Juggle"     , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.THREE_BALL_INTO_PENGUIN]          = new ACTIONDEFINITION("3Ball into Penguin"                 , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.PENGUIN_LOOP]                     = new ACTIONDEFINITION("Trick - Penguin"                    , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.PENGUIN_INTO_THREE_BALL]          = new ACTIONDEFINITION("Penguin into 3Ball Loop"            , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.THREE_BALL_INTO_ELEVATOR_MACHINE] = new ACTIONDEFINITION("3Ball into Elevator or Machine"     , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.ELEVATOR_LOOP]                    = new ACTIONDEFINITION("Trick - Elevator Loop"              , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.MACHINE_LOOP]                     = new ACTIONDEFINITION("Trick - Machine Loop"               , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.ELEVATOR_MACHINE_INOT_THREE_BALL] = new ACTIONDEFINITION("Elevator into 3Ball Loop"            , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.THREE_BALL_INTO_FOOT]             = new ACTIONDEFINITION("3Ball Loop into Foot Juggle"        , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.FOOT_LOOP]                        = new ACTIONDEFINITION("Trick - Foot Juggle Loop"           , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.FOOT_360]                         = new ACTIONDEFINITION("Trick - Foot Juggle 360 turn"       , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.FOOT_INTO_THREE_BALL]             = new ACTIONDEFINITION("Foot Juggle into 3Ball Juggle"      , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.DROP_BALLS]                       = new ACTIONDEFINITION("Drop & Cover"                       , WrapMode.Once);
        ActionDefinition[ANIMATION_ID.END]                              = new ACTIONDEFINITION(""                                   , WrapMode.Once);

        AnimationSetup = new Dictionary<ACTION, ANIMATIONSETUP>();
        // The first argument of each ANIMATIONSETUP is the step count and must match the number of
        // steps passed.
        AnimationSetup[ACTION.NONE] = new ANIMATIONSETUP
        (
            1,
            new ANIMATION_STEP( ANIMATION_ID.ZERO_BALL_LOOP, 0, 0)
        );

        // The starting action: idle once, catch the balls, then hand over to the three-ball loop.
        AnimationSetup[ACTION.ZERO_BALL_LOOP] = new ANIMATIONSETUP
        (
            3,
            new ANIMATION_STEP(ANIMATION_ID.ZERO_BALL_LOOP,    0, 0),
            new ANIMATION_STEP(ANIMATION_ID.CATCH_BALLS,       0, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP,   0, 0)
        );

        AnimationSetup[ACTION.CATCH_BALLS] = new ANIMATIONSETUP
        (
            2,
            new ANIMATION_STEP(ANIMATION_ID.CATCH_BALLS, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0, 0)
        );

        // One switch per trick plus the drop switch, built from m_TrickList.
        ACTION_SWITCH[] Actions = GetActionSwitchList();

        AnimationSetup[ACTION.THREE_BALL_LOOP] = new ANIMATIONSETUP
        (
            1,
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0, Actions.Length, Actions)
        );

        AnimationSetup[ACTION.UNDER_LEGS] = new ANIMATIONSETUP
        (
            2,
            new ANIMATION_STEP(ANIMATION_ID.UNDER_LEGS, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0, 0)
      
        );

        AnimationSetup[ACTION.BEHIND_BACK] = new ANIMATIONSETUP
        (
            2,
            new ANIMATION_STEP(ANIMATION_ID.BEHIND_BACK, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0, 0)
         );

        AnimationSetup[ACTION.UNDER_ARMS] = new ANIMATIONSETUP
        (
            2,
            new ANIMATION_STEP(ANIMATION_ID.UNDER_ARMS, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0, 0)
        );

        AnimationSetup[ACTION.MILTON_MESS] = new ANIMATIONSETUP
        (
            4,
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_INTO_MESS, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.MILTON_MESS_LOOP, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.MESS_INTO_THREE_BALL, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0, 0)
        );

        AnimationSetup[ACTION.BOSTON_MESS] = new ANIMATIONSETUP
        (
            4,
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_INTO_MESS, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.BOSTON_MESS_LOOP, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.MESS_INTO_THREE_BALL, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0, 0)
        );

        AnimationSetup[ACTION.ONE_HAND] = new ANIMATIONSETUP
        (
            4,
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_INTO_ONE_HAND, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.ONE_HAND_LOOP, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.ONE_HAND_INTO_THREE_BALL_LOOP, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0, 0)
        );

        AnimationSetup[ACTION.PENGUIN] = new ANIMATIONSETUP
        (
            4,
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_INTO_PENGUIN, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.PENGUIN_LOOP, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.PENGUIN_INTO_THREE_BALL, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0, 0)
        );

        AnimationSetup[ACTION.ELEVATOR_LOOP] = new ANIMATIONSETUP
        (
            4,
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_INTO_ELEVATOR_MACHINE, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.ELEVATOR_LOOP, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.ELEVATOR_MACHINE_INOT_THREE_BALL, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0, 0)
        );
        AnimationSetup[ACTION.MACHINE_LOOP] = new ANIMATIONSETUP
        (
            4,
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_INTO_ELEVATOR_MACHINE, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.MACHINE_LOOP, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.ELEVATOR_MACHINE_INOT_THREE_BALL, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0, 0)
        );

        AnimationSetup[ACTION.FOOT_JUGGLE_360_TURN] = new ANIMATIONSETUP
        (
            4,
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_INTO_FOOT, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.FOOT_360, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.FOOT_INTO_THREE_BALL, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0, 0)
        );

        // After a drop, the juggler catches the balls again and returns to the loop.
        AnimationSetup[ACTION.DROP_BALLS] = new ANIMATIONSETUP
        (
            3,
            new ANIMATION_STEP(ANIMATION_ID.DROP_BALLS, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.CATCH_BALLS, 0, 0),
            new ANIMATION_STEP(ANIMATION_ID.THREE_BALL_LOOP, 0, 0)
        );
 	}

    /// <summary>
    /// Index 0 is the drop switch: it needs no full gauge and fires on an empty one. Indices 1 to
    /// TrickCount map each trick's gesture to its action by StuntType, so 3 tricks give 4 switches.
    /// Tricks that share a StuntType give switches that pass the same filter, so either gesture can
    /// complete that trick.
    /// </summary>
    private ACTION_SWITCH[] GetActionSwitchList()
    {
        int TrickCount = m_TrickList.Length;
        ACTION_SWITCH[] Actions = new ACTION_SWITCH[TrickCount + 1];
        Actions[0] = new ACTION_SWITCH(KeyCode.D, (TRICKGESTURE)(-1), false, ACTION.DROP_BALLS, true);
        for (int iFor = 1; iFor < TrickCount + 1; iFor++)
        {
            Actions[iFor] = new ACTION_SWITCH(KeyCode.Alpha1, m_TrickList[iFor-1].RequiredMovement, true, (ACTION)((int)ACTION.UNDER_LEGS + m_TrickList[iFor - 1].StuntType));
        }

        return Actions;

    }

    /// <summary>
    /// Copies the inspector fields to a new tutorial component and removes this one immediately.
    /// Start returns straight after the call, so nothing else here runs.
    /// </summary>
    private void SwitchToTutorial()
    {
        JUGGLINGMANAGER_TUTORIAL Tut = this.gameObject.AddComponent<JUGGLINGMANAGER_TUTORIAL>();
        Tut.m_TapScorePrefab = m_TapScorePrefab;
        Tut.m_ScorePrefab = m_ScorePrefab;
        Tut.m_fDisplayAreaBorder = m_fDisplayAreaBorder;
        DestroyImmediate(this);
    }
}
