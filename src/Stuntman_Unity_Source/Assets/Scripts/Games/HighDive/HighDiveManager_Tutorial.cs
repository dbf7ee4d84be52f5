/*
 * Runs the high-dive tutorial as a per-frame state machine, taking the diver from the springboard
 * to the water. On the board, timed taps fill a power meter, and the launch score depends on how
 * accurate the taps were. During the fall, each trick window waits for one on-screen gesture, and
 * a final pose triggers the water entry and the splash. Update runs everything in a fixed order:
 * tutorial hint stage, jump gauge, score display, then GetAction, StartAction and FinishAction,
 * which watch animation clips, then the camera switch and the HDSTATE switch. FinishAction also
 * moves m_iState forward when certain clips end, so animation and game state advance together. A
 * separate Stage sequence reads this state, shows hint text and cancels the game once the tutorial
 * completes.
 */
using UnityEngine;

public class HIGHDIVEMANAGER_TUTORIAL : MonoBehaviour
{
    public int          m_iLevel = 1;
    public DIFFICULTY   m_iDifficulty;
    public GameObject   m_ScorePrefab;

    private GameObject LevelsPrefab;

    // Setup data, can be set individually for each difficulty
    private HIGHDIVE_LEVEL[] LevelLookUp;
    /// <summary>
    /// Phase offset in radians added to the sine in SetJumpGuage, so the marker does not start at
    /// the midpoint when the main-jump clip starts.
    /// </summary>
    float jumpAnimOffset = 1.4f;

    private int m_iJumpScore;
    private int m_iEntryScore;
    /// Number of times the Stuntman will juimp from the board per level.Max 6.
    private int m_iNumDives;
    /// Number of tricks the Stuntman does per dive. Max 9.
    private int m_iStuntsPerDive;
    public GameObject m_WaterParticle;
    public float fTimeToRest = 3.0f;

    /// The time allocated per trick when the level is started. Max 45, Min 5.
    public float m_fTPerTrick = 10.0f;

    public int m_iNDives = 1;
    public int m_iNTricks = 4;

    private GameObject m_StuntManDive;
    private GameObject m_StuntManFall;
    private GameObject m_DiveBoard;
    private GameObject m_DiveScoreDummy;
    private GameObject m_ScrollScoreDummy;
    private GameObject m_ScrollBonusDummy;

    private GameObject m_CurrentCam;
    private GameObject m_DesiredCam;

    private GameObject m_BoardCam;
    private GameObject m_ScrollCam;
    private GameObject m_PoolCam;

    private GameObject[] m_CameraList;

    private HIGHDIVECAMERA m_CamScript;

    private ANIMATIONCONTROLLER m_DiveBoardAnimCtrl;
    private AnimationState m_Jumpstate;

    /// <summary>
    /// Indexed by ACTION value, so entry n is the clip for ACTION n. GetAction counts through this
    /// array to find the playing action, so its order and length must match ACTION up to, but not
    /// including, END. It is not serialized, so the inspector cannot replace it.
    /// </summary>
    [System.NonSerialized]
    public string[] StuntAnimClips = new string[]
    {
        "None",
        "Idle Stance",          //IDLE_BOARD
        "Dive - Idle Stance",   //IDLE_FALL
        "Dive - initial jump",  //DIVE_A
        "Dive - main jump",     //DIVE_B
        "Dive - arc to apex",   //DIVE_C
        "Dive - Fall to camera cut", //DIVE_D
        "Fall - panic",
        "trick - forward sumersaut",
        "trick - backward sumersaut",
        "trick - forward pike",
        "trick - forward tuck",
        "trick - twist 180",
        "trick - twist 360",
        "trick - twist 540",
        "trick - starburst",
        "trick - shooting star",
        "trick - karate flip",
        "Dive Water Entry",
        "Water Entry Idle"

    };
    /// <summary>
    /// Indexed by ACTION like StuntAnimClips; only DIVE_A to DIVE_C name board clips, and Awake
    /// registers just those three with the board's controller.
    /// </summary>
    [System.NonSerialized]
    public string[] BoardAnimClips = new string[]
    {
        "None",
        "None",
        "None",
        "Spring - initial jump",  //DIVE_A
        "Spring - main jump",     //DIVE_B
        "Spring - arc",     //DIVE_C
        "None", //DIVE_D
        "None", //TRICK_BREAK
        "None", //TRICK_FSUM
        "None", //TRICK_BSUM
        "None", //TRICK_FPIKE
        "None", //TRICK_FTUCK
        "None", //TRICK_180
        "None", //TRICK_360
        "None", //TRICK_540
        "None", //TRICK_STBURST
        "None", //TRICK_SHSTAR
        "None", //TRICK_KFLIP
        "None", //WATER_ENTRY
        "None"  //WATER_ENTRY_IDLE
    };
    #region Enums
    [System.Serializable]
    public enum HIGHDIVETRICKS
    {
        FORWARD_SUMERSAULT,
        BACKWARD_SUMERSAUT,
        FORWARD_PIKE,
        FORWARD_TUCK,
        TWIST_180,
        TWIST_360,
        TWIST_540,
        STARBURST,
        SHOOTING_STAR,
        KARATE_FLIP
    }

    public enum GESTURE
    {
        JUMP,
        TRICK,
        WATER_ENTRY,
        DIVE
    }

    [System.Serializable]
    public enum HDSTATE
    {
        BOARD_IN,
        BOARD,
        BOARD_DIVE,
        BOARD_WAIT,
        FALL_IN,
        FALL_LOOP,
        FALL_OUT,
        SPLASH_IN,
        SPLASH,
        SPLASH_OUT,
    }

    [System.Serializable]
    public enum ACTION
    {
        NONE,
        IDLE_BOARD,
        IDLE_FALL,
        DIVE_A,
        DIVE_B,
        DIVE_C,
        DIVE_D,
        TRICK_BREAK,
        TRICK_FSUM,
        TRICK_BSUM,
        TRICK_FPIKE,
        TRICK_FTUCK,
        TRICK_180,
        TRICK_360,
        TRICK_540,
        TRICK_STBURST,
        TRICK_SHSTAR,
        TRICK_KFLIP,
        WATER_ENTRY,
        WATER_ENTRY_IDLE,
        END
    }
    #endregion

    // State Variables
    public HDSTATE m_iState;
    public bool m_bStartedJumping;
    public bool m_bStartedDiving;
    /// <summary>
    /// Elapsed fall time, measured in units of m_fTPerTrick per trick window; it drives the guide
    /// timer, the timeouts and the scroll bar.
    /// </summary>
    public float m_fFallTimer;
    public float m_fGestureDelay;
    /// <summary>
    /// Counts up after each trick; while it is below fTimeToRest, no new gesture window opens.
    /// </summary>
    public float m_fRestTimer;
    public bool m_bTrickPlaying;
    /// <summary>
    /// True once the current gesture window has been set up, so SetGestureDetection runs only once
    /// per window.
    /// </summary>
    public bool m_bJohnPlaying;
    public bool m_bPerfectDive;
    public int  m_iTrickIdx;

    public TRICK_DETAIL[] m_TrickList;
    public ACTION m_LastFallAction;

    public bool m_bSplashed;

    // Data variables
    private uint m_iScore;
    private GUIText m_guitScore;
    private bool m_bFinishedGame;
    private float m_fJumpTimerPosition;
    private float         m_fPowerLevel;
    /// Width of the power meter and Max power level.
    private float         m_fJumpGaugeMinLevel;
    /// Number of jumps needed to charge the power meter
    public int         m_NumJumpsInBar = 12;
    /// The rate that the player loses power when not tapping.
    public float         m_fPowerLossRate = 0.1f;
    private int m_iNumberTapsThisDive;
    private int m_iNumberAccurateTapsThisDive;

    public float m_fTempTimer;
    /// <summary>
    /// Cleared at the start of every TestGesture call and read by the water-entry score.
    /// </summary>
    private bool  m_bLastHadTriggers;
    /// <summary>
    /// Set by every SetGestureDetection call and cleared by the tutorial stages, which use it to
    /// notice that a new gesture window has opened.
    /// </summary>
    private bool m_bGestureDetectionSetupCalled;

    // Animation tracking
    private ACTION m_CurrentAction;
    private ACTION m_PreviousAction;
    /// <summary>
    /// Set by GetAction on the first frame no clip plays, to the action that was playing;
    /// FinishAction chains the next clip from it.
    /// </summary>
    private ACTION m_LastActionFinished;
    private ACTION m_LastActionStarted;
    /// <summary>
    /// True while the fall body, not the dive body, is the one GetAction, StartAction and
    /// FinishAction inspect.
    /// </summary>
    private bool m_bFallActioning;

    /// <summary>
    /// While true, SetJumpGuage moves the marker with the main-jump clip; otherwise the marker sits
    /// at 0.
    /// </summary>
    private bool m_bStartJumpGauge;

    private float m_fGestureTimer;

    private bool m_HasTap;

    //Tutorial state
    private enum Stage
    {
        Starting,
        Pausing,
        TapToDive,
        BuildUpBar,
        Dive,
        DoGestureOne,
        DoGestureTwo,
        TutorialComplete
    };
    private TUTORIAL_HELPER m_TutorialHelper;
    private float           m_fIntroTimer;
    private float           m_fFadeOutTimer;
    private int             m_iSuccessfulTaps;
    /// <summary>
    /// Mirrors the GUI mode last set here: 0 on board, 1 falling, 2 splashing; the tutorial stages
    /// read it.
    /// </summary>
    private int             m_iGuiMode;
    private bool            m_bEnablePowerDecay;
    /// <summary>
    /// Advanced by exactly one step per transition at the end of UpdateTutorialStage, so stage
    /// order is the enum order.
    /// </summary>
    private Stage           m_eTutorialStage;

    /// <summary>
    /// Finds scene objects by name; the character dummies' first child is the animated model. Board
    /// clips are registered under their ACTION ids so FadeActionDive can ask HasAnimationID before
    /// playing them. m_Jumpstate is the dive body's main-jump state, which SetJumpGuage samples.
    /// </summary>
    private void Awake()
    {
        m_StuntManDive = GameObject.Find("DiveCharacterDummy").transform.GetChild(0).gameObject;
        m_StuntManFall = GameObject.Find("FallCharacterDummy").transform.GetChild(0).gameObject;
        m_DiveBoard = GameObject.Find("StuntHighDive_Board-Top");

        m_BoardCam      = GameObject.Find("Main Camera_Up - close");
        m_ScrollCam     = GameObject.Find("Main Camera - Scroll");
        m_PoolCam       = GameObject.Find("Main Camera - Floor");
        m_CameraList    = GameObject.FindGameObjectsWithTag("MainCamera");
        m_CamScript = null;

        m_DiveBoardAnimCtrl = m_DiveBoard.GetComponent<ANIMATIONCONTROLLER>();
        m_DiveBoardAnimCtrl.AddAnimationSequence((int)ACTION.DIVE_A, new string[] { BoardAnimClips[(int)ACTION.DIVE_A] });
        m_DiveBoardAnimCtrl.AddAnimationSequence((int)ACTION.DIVE_B, new string[] { BoardAnimClips[(int)ACTION.DIVE_B] });
        m_DiveBoardAnimCtrl.AddAnimationSequence((int)ACTION.DIVE_C, new string[] { BoardAnimClips[(int)ACTION.DIVE_C] });

        m_Jumpstate = m_StuntManDive.animation[StuntAnimClips[(int)ACTION.DIVE_B]];

        m_DiveScoreDummy = GameObject.Find("DiveScoreDummy");
        m_ScrollScoreDummy = GameObject.Find("ScrollScoreDummy");
        m_ScrollBonusDummy = GameObject.Find("ScrollBonusDummy");
    }

    /// <summary>
    /// Loads level data for m_iLevel and m_iDifficulty from the object tagged LevelDetails, then
    /// resets score, counters, cameras and GUI to the on-board start. Level 1 reads LevelLookUp[0],
    /// and the difficulty value indexes the per-difficulty arrays.
    /// </summary>
    void Reset()
    {
        LevelsPrefab = GameObject.FindGameObjectWithTag("LevelDetails");

        m_iLevel        = 1;

        m_iDifficulty = DIFFICULTY.EASY;

        LevelLookUp     =LevelsPrefab.GetComponent<HIGHDIVE_LEVELS>().m_LevelLookUp;

        m_iJumpScore    = LevelsPrefab.GetComponent<HIGHDIVE_LEVELS>().PointsForJump;
        m_iEntryScore   = LevelsPrefab.GetComponent<HIGHDIVE_LEVELS>().PointsForEntry;

        m_fTPerTrick = 30f;

        m_iStuntsPerDive    = LevelLookUp[m_iLevel - 1].NumberTricks[(int)m_iDifficulty];
        m_iNumDives         = LevelLookUp[m_iLevel - 1].NumberDives[(int)m_iDifficulty];
        m_TrickList         = LevelLookUp[m_iLevel - 1].TrickDetails[(int)m_iDifficulty].Details;
        m_fJumpGaugeMinLevel   = LevelsPrefab.GetComponent<HIGHDIVE_LEVELS>().JumpRegionLength[(int)m_iDifficulty];

        m_iTrickIdx = 0;
        m_iNDives = m_iNumDives;
        m_iNTricks = m_iStuntsPerDive;

        m_CurrentCam = null;
        // m_CurrentCam is null, so the next Update sees a mismatch and switches to the board
        // camera.
        m_DesiredCam = m_BoardCam;

        m_bSplashed = false;
        m_bStartedDiving = false;
        m_iScore = 0;

        GUISCORE.SetScore(0);

        POWERMETER3D.Clear();

        SetupTutorial();

        GetComponent<GUICONTROLLERHIGHDIVE>().SetGUIMode(GUICONTROLLERHIGHDIVE.HDGUIMODE.ONBOARD);
        m_iGuiMode = 0;

        PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_TEGRASWITCH);

        GESTUREGUIDECONTROLLER.m_HideOnMinimise = (m_iDifficulty == DIFFICULTY.HARD);
    }

    /// <summary>
    /// Reset runs before the touch callback is registered; OnDestroy removes the same callback.
    /// </summary>
    void Start()
    {
        Reset();

        TOUCHINPUT.RegisterFingerDownCallback(OnTouch);

        AUDIOPLAYER.PlayMusic(AUDIOPLAYER.MUSICTYPE.HIGHDIVE_MUSIC);

        // Set jump in green zone to be always on. 
        JUMPGUAGECONTROLLER controller = GameObject.Find("HUD_JumpMeter").GetComponent<JUMPGUAGECONTROLLER>();
        controller.SetDifficulty(DIFFICULTY.EASY);
    }

    void OnDestroy()
    {
        TOUCHINPUT.UnRegisterFingerDownCallback(OnTouch);
    }

    /// <summary>
    /// Order matters: GetAction must run before StartAction and FinishAction, because they read the
    /// started and finished actions it records this frame. The camera switch runs before the state
    /// switch, so a camera requested in the state switch takes effect on the next frame.
    /// </summary>
    private void Update()
    {
        UpdateTutorialStage();

        // Set jump marker position
        SetJumpGuage();

        GUISCORE.SetScore((int)((float)m_iScore + 0.5f));

        GetAction();
        StartAction();
        FinishAction();

        // On a change, the old camera script is deselected and the new one selected, and every
        // camera tagged MainCamera is disabled except the current one.
        if (m_CurrentCam != m_DesiredCam)
        {
            if (m_CamScript != null)
            {
                m_CamScript.OnDeSelected();
            }
            m_CurrentCam = m_DesiredCam;

            m_CamScript = m_CurrentCam.GetComponent<HIGHDIVECAMERA>();
            if (m_CamScript != null)
            {
                m_CamScript.OnSelected();
            }
            foreach (GameObject cam in m_CameraList)
            {
                cam.active = (cam == m_CurrentCam);
            }
        }

        if (m_CamScript != null)
        {
            m_CamScript.OnUpdate();
        }

        switch (m_iState)
        {
            // One-time setup for a dive: uses up one dive, refills the trick count and places the
            // diver at the board origin in idle pose.
            case HDSTATE.BOARD_IN:
                JOHNDOECONTROLLER.SetTimer(0.0f);
                JOHNDOECONTROLLER.SetTimerColour(Color.white);

                m_iNDives--;
                m_iNTricks = m_iStuntsPerDive;

                // DIVE has no case in SetGestureDetection, so this only sets
                // m_bGestureDetectionSetupCalled.
                SetGestureDetection(GESTURE.DIVE);

                FadeActionDive(ACTION.IDLE_BOARD, 0.0f);

                
                m_StuntManDive.transform.localPosition = Vector3.zero;
                m_StuntManDive.transform.localRotation = Quaternion.identity;
                
                m_iState = HDSTATE.BOARD;
            break;

            case HDSTATE.BOARD:
                // DIVE_A starts once per dive; when it ends, FinishAction chains DIVE_B and turns
                // the jump gauge on.
                if (!m_bStartedJumping)
                {
                    FadeActionDive(ACTION.DIVE_A, 0.0f);
                    m_bStartedJumping = true;
                }

                if (TestGesture(GESTURE.DIVE))
                {
                    // Example with m_NumJumpsInBar 12: an accurate tap at 0.9 adds 0.075, and a
                    // missed tap at 0.3 subtracts 0.7/12, about 0.058.
                    if (m_fJumpTimerPosition > m_fJumpGaugeMinLevel)
                    {
                        ++m_iSuccessfulTaps;

                        m_fPowerLevel += m_fJumpTimerPosition / (float)m_NumJumpsInBar;
                        m_iNumberAccurateTapsThisDive++;
                    }
                    else
                    {
                        m_fPowerLevel -= (1.0f - m_fJumpTimerPosition) / (float)m_NumJumpsInBar;
                    }

                    m_iNumberTapsThisDive++;
                }
                else if (m_bEnablePowerDecay)
                {
                    m_fPowerLevel -= m_fPowerLossRate * Time.deltaTime;
                }
                

                // Power can only rise through accurate taps, so at least one tap is counted here.
                // Example: a jump score of 100 with 10 of 12 taps accurate gives ceil(83.3) = 84
                // points.
                if (m_fPowerLevel >= 1.0f)
                {
                    float jumpScoreMult = (float)m_iNumberAccurateTapsThisDive / (float)m_iNumberTapsThisDive;

                    JOHNDOECONTROLLER.AnimateOut(false);
                    m_iState = HDSTATE.BOARD_DIVE;

                    uint scaledScore = (uint)Mathf.CeilToInt(m_iJumpScore * jumpScoreMult);
                    m_iScore += scaledScore;
                    SpawnScorePopup(scaledScore, m_DiveScoreDummy.transform.position);

                    // FinishAction sees this flag when DIVE_B ends and moves to DIVE_C instead of
                    // repeating the main jump.
                    m_bStartedDiving = true;
                }

                // Clamped after the launch test, so a single tap that pushes power past 1 still
                // launches, and misses cannot push it below 0.
                m_fPowerLevel = Mathf.Clamp01(m_fPowerLevel);

                POWERMETER3D.SetPowerLevel(m_fPowerLevel);
            break;

            case HDSTATE.BOARD_DIVE:
                // Passes straight to waiting; the move to FALL_IN comes from FinishAction when
                // DIVE_D ends.
                m_iState = HDSTATE.BOARD_WAIT;
            break;

            case HDSTATE.BOARD_WAIT:
            break;

            // Clears the board counters for the next dive and switches to the scrolling camera and
            // falling GUI. m_fRestTimer starts at fTimeToRest, so the first gesture window opens
            // on the next frame with no rest delay.
            case HDSTATE.FALL_IN:
                m_bStartedJumping = false;
                m_bStartedDiving = false;
                m_HasTap = false;
                m_fPowerLevel = 0.0f;
                m_iNumberTapsThisDive = 0;
                m_iNumberAccurateTapsThisDive = 0;

                POWERMETER3D.Clear();

                m_DesiredCam = m_ScrollCam;

                GetComponent<GUICONTROLLERHIGHDIVE>().SetGUIMode(GUICONTROLLERHIGHDIVE.HDGUIMODE.FALLING);
                m_iGuiMode = 1;
                m_iState = HDSTATE.FALL_LOOP;
                m_fFallTimer = 0.0f;
                m_fRestTimer = fTimeToRest;
                m_bTrickPlaying = false;
                m_bJohnPlaying = false;
                m_bPerfectDive = true;

            break;

            case HDSTATE.FALL_LOOP:

                // During a trick or the rest period, the fall timer is pinned to the start of the
                // next window. Example with 4 stunts, 30 s per trick and 4 left: (5 - 5) * 30 = 0.
                if (m_bTrickPlaying || (m_fRestTimer < fTimeToRest))
                {
                    m_fFallTimer = ((m_iStuntsPerDive + 1) - (m_iNTricks + 1)) * m_fTPerTrick;
                    m_bJohnPlaying = false;
                    m_fRestTimer += Time.deltaTime;
                }
                else
                {
                    if (!m_bJohnPlaying)
                    {
                        if (m_iNTricks == 0)
                        {
                            SetGestureDetection(GESTURE.WATER_ENTRY);
                            StartGestureScoreTimer();
                        }
                        else if (m_iNTricks > 0)
                        {
                            SetGestureDetection(GESTURE.TRICK);
                            StartGestureScoreTimer();
                        }

                        m_bJohnPlaying = true;
                    }

                    // Time into the current window; dividing by m_fTPerTrick gives the guide's
                    // 0..1 timer. Example: 4 stunts, 3 left, 30 s per trick, fall timer 45 gives
                    // (45 - 30) / 30 = 0.5.
                    float timer = m_fFallTimer - ((m_iStuntsPerDive - m_iNTricks) * m_fTPerTrick);
                    JOHNDOECONTROLLER.SetTimer(timer / m_fTPerTrick);

                    if (m_iNTricks > 0)
                    {
                        bool animateOut = false;

                        // A Trick was done
                        if (TestGesture (GESTURE.TRICK))
                        {
                            JOHNDOECONTROLLER.SetTimer(0.999f);
                            JOHNDOECONTROLLER.SetTimerColour(Color.green);


                            animateOut = true;

                            // The action is offset from TRICK_FSUM by the trick's StuntType, so a
                            // StuntType of 0 plays TRICK_FSUM.
                            ACTION TrickAction = ACTION.TRICK_FSUM + m_TrickList[m_iTrickIdx].StuntType;
                            FadeActionFall(TrickAction, 0.0f);
                            m_LastFallAction = TrickAction;

                            int bonus = GetCurrentGestureScore();
                            bonus += GetCurrentGestureBonus();
                            m_iScore += (uint)bonus;
                            SpawnScorePopup((uint)bonus, m_ScrollScoreDummy.transform.position);
                        }

                        // The window for the current trick ends at (stunts + 1 - tricks left) *
                        // m_fTPerTrick; with 4 stunts, 4 left and 30 s, that is 30.
                        if (m_fFallTimer >= ((m_iStuntsPerDive + 1 - m_iNTricks) * m_fTPerTrick))
                        {
                            animateOut = true;

                            FadeActionFall(ACTION.TRICK_BREAK);
                            m_LastFallAction = ACTION.TRICK_BREAK;
                            JOHNDOECONTROLLER.SetTimerColour(Color.red);
                            JOHNDOECONTROLLER.SetTimer(0.999f);
                            m_bPerfectDive = false;

                            GESTUREGUIDECONTROLLER.OnFail();
                        }

                        // Shared by success and timeout: the fall timer snaps to the window end,
                        // which the rest branch also computes after the decrement, and the rest
                        // period starts. m_iTrickIdx moves on, so the next window reads the next
                        // trick.
                        if (animateOut == true)
                        {
                            m_fFallTimer = (m_iStuntsPerDive + 1 - m_iNTricks) * m_fTPerTrick;
                            JOHNDOECONTROLLER.AnimateOut(false);
                            m_fRestTimer = 0.0f;

                            m_bTrickPlaying = true;
                            ++m_iTrickIdx;
                            --m_iNTricks;
                        }
                    }
                    else 
                    {
                        bool animateOut = false;

                        if (TestGesture(GESTURE.WATER_ENTRY))
                        {
                            JOHNDOECONTROLLER.SetTimer(0.999f);
                            JOHNDOECONTROLLER.SetTimerColour(Color.green);
                            animateOut = true;
                            FadeActionFall(ACTION.WATER_ENTRY, 0.0f);
                            m_LastFallAction = ACTION.WATER_ENTRY;

                            // The +0.5 before the uint cast rounds to nearest; an entry score of
                            // 100 gives 100, or 110 when m_bLastHadTriggers is set.
                            uint finalScore = (uint)((m_iEntryScore * (m_bLastHadTriggers ? 1.1f : 1.0f)) + 0.5f );
                            m_iScore += finalScore;
                            SpawnScorePopup(finalScore, m_ScrollScoreDummy.transform.position);
                        }

                        // The final window ends at (stunts + 1) * m_fTPerTrick, which is 150 for 4
                        // stunts at 30 s; a timeout there plays the panic clip instead of the
                        // entry.
                        if (m_fFallTimer >= ((m_iStuntsPerDive + 1) * m_fTPerTrick))
                        {
                            animateOut = true;

                            FadeActionFall(ACTION.TRICK_BREAK);
                            m_LastFallAction = ACTION.TRICK_BREAK;
                            JOHNDOECONTROLLER.SetTimerColour(Color.red);
                            JOHNDOECONTROLLER.SetTimer(0.999f);
                        }

                        if (animateOut == true)
                        {
                            JOHNDOECONTROLLER.AnimateOut(false);

                            // FALL_OUT waits for FinishAction, where the end of the water-entry or
                            // panic clip moves the state to SPLASH_IN.
                            m_iState = HDSTATE.FALL_OUT;
                            GUIDIVERSCROLL.SetPosition(1.0f);
                            break;
                        }

                    }

                }

                // Fraction of the whole fall completed, from 0 at the first trick to 1 at the end
                // of the entry window.
                GUIDIVERSCROLL.SetPosition(m_fFallTimer / ((m_iStuntsPerDive + 1) * m_fTPerTrick));

            break;

            case HDSTATE.FALL_OUT:
            break;

            case HDSTATE.SPLASH_IN:
                GUIDIVERSCROLL.Clear();
                m_DesiredCam = m_PoolCam;

                GetComponent<GUICONTROLLERHIGHDIVE>().SetGUIMode(GUICONTROLLERHIGHDIVE.HDGUIMODE.SPLASHING);
                m_iGuiMode = 2;
                // Replays the last fall clip on the dive body, placed at SPLASH_BEGIN and matching
                // the fall body's rotation, so the pool camera shows the same pose.
                FadeActionDive(m_LastFallAction);

                m_StuntManDive.transform.position = GameObject.Find("SPLASH_BEGIN").transform.position;
                m_StuntManDive.transform.rotation = m_StuntManFall.transform.rotation;
                m_fTempTimer = 0.0f;

                if (m_bPerfectDive)
                {
                    PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_PERFECTDIVE );
                }

                m_iState = HDSTATE.SPLASH;
            break;

            case HDSTATE.SPLASH:

                // Simple water interpolation, for a more physical solution needs work as the falling position and splash angle are not exactly matched.
                m_fTempTimer += Time.deltaTime;

                // Linear over one second: at 0.5 s the diver is halfway from SPLASH_BEGIN to
                // SPLASH_END. The scale is not clamped, so after one second the position keeps
                // moving along the same line.
                float posScale = (m_fTempTimer) / 1.0f;

                Vector3 posdiff = (GameObject.Find("SPLASH_END").transform.position - GameObject.Find("SPLASH_BEGIN").transform.position);
                Vector3 finalPos = GameObject.Find("SPLASH_BEGIN").transform.position + posdiff * (posScale);

                m_StuntManDive.transform.position = finalPos;

                // Play splash animation
                if (!m_bSplashed && m_fTempTimer >= (1.04f))
                {
                    GameObject.Find("StuntHighDive_Pool").animation.CrossFade("Impact_Bounce");
                  
                    // Spawn a water particle !
                    Instantiate(m_WaterParticle);

                    AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.HD_SPLASHLARGE);
                    m_bSplashed = true;
                }

                if (m_bSplashed && m_fTempTimer >= 3.0f)
                {
                    m_iState = HDSTATE.SPLASH_OUT;
                }
            break;

            case HDSTATE.SPLASH_OUT:
            break;
        }
    }

    /// <summary>
    /// Returns whether the gesture for the current phase is done. A DIVE test uses up the pending
    /// tap, so each touch counts once. TRICK tests the current trick's required movement, and
    /// WATER_ENTRY tests the both-high pose.
    /// </summary>
    private bool TestGesture(GESTURE gesture)
    {
        m_bLastHadTriggers = false;
        bool answer = false;
        switch(gesture)
        {
            case GESTURE.DIVE:
                answer = m_HasTap;
                m_HasTap = false;
            break;

            case GESTURE.TRICK:
                answer = GESTURES.IsComplete((int)m_TrickList[m_iTrickIdx].RequiredMovement);
            break;

            case GESTURE.WATER_ENTRY:
                answer = GESTURES.IsComplete((int)JOHNDOESEQ.POSE_BOTHHIGH);
            break;
        }
        return answer;
    }

    /// <summary>
    /// Sets up detection for just one movement and clears any earlier progress on it. It shows the
    /// guide with a white, empty timer, and sets m_fGestureDelay to the guide sequence's length.
    /// </summary>
    private void SetGestureDetection(GESTURE gest)
    {
        m_bGestureDetectionSetupCalled = true;

        switch (gest)
        {
            case GESTURE.TRICK:
            GESTURES.SetupDetection(new int[] { (int)m_TrickList[m_iTrickIdx].RequiredMovement });
            GESTURES.PurgeAction((int)m_TrickList[m_iTrickIdx].RequiredMovement);
            JOHNDOECONTROLLER.AnimateIn((int)m_TrickList[m_iTrickIdx].RequiredMovement);
            JOHNDOECONTROLLER.SetTimerColour(Color.white);
            JOHNDOECONTROLLER.SetTimer(0.0f);
            m_fGestureDelay = JOHNDOECONTROLLER.GetSequenceLength((int)m_TrickList[m_iTrickIdx].RequiredMovement);
            break;

            case GESTURE.WATER_ENTRY:
            GESTURES.SetupDetection(new int[] { (int)JOHNDOESEQ.POSE_BOTHHIGH });
            GESTURES.PurgeAction((int)JOHNDOESEQ.POSE_BOTHHIGH);
            JOHNDOECONTROLLER.AnimateIn((int)JOHNDOESEQ.POSE_BOTHHIGH);
            JOHNDOECONTROLLER.SetTimerColour(Color.white);
            JOHNDOECONTROLLER.SetTimer(0.0f);
            m_fGestureDelay = JOHNDOECONTROLLER.GetSequenceLength((int)JOHNDOESEQ.POSE_BOTHHIGH);
            break;
        }
    }

    /// <summary>
    /// Plays a clip on the dive body and makes that body the one GetAction watches. The board plays
    /// along only for the actions registered in Awake.
    /// </summary>
    private void FadeActionDive(ACTION Action, float fTime = 0.0f)
    {
        m_bFallActioning = false;
        m_StuntManDive.animation.CrossFade(StuntAnimClips[(int)Action], fTime);
        if(m_DiveBoardAnimCtrl.HasAnimationID((int)Action))
        {
            m_DiveBoardAnimCtrl.PlayNow_EmptyQueue(0, (int)Action);
        }
    }

    /// <summary>
    /// Plays a clip on the fall body and switches tracking to that body.
    /// </summary>
    private void FadeActionFall(ACTION Action, float fTime = 0.0f)
    {
        m_bFallActioning =true;
        m_StuntManFall.animation.CrossFade(StuntAnimClips[(int)Action], fTime);
    }

    /// <summary>
    /// Finds the playing clip by walking StuntAnimClips in ACTION order and counting up
    /// m_CurrentAction until a clip plays. If none plays, the count reaches END; the previous
    /// action is then recorded as finished and kept as current. A change from last frame is
    /// recorded as started.
    /// </summary>
    private void GetAction()
    {
        m_PreviousAction = m_CurrentAction;
        m_CurrentAction = ACTION.NONE;
        m_LastActionStarted = ACTION.NONE;
        m_LastActionFinished = ACTION.NONE;
        GameObject body = m_bFallActioning ? m_StuntManFall : m_StuntManDive;

        foreach(string AnimClip in StuntAnimClips)
        {
            if(body.animation.IsPlaying(AnimClip))
            {
                break;
            }
            m_CurrentAction++;
        }

        if(m_CurrentAction == ACTION.END)
        {
            m_LastActionFinished = m_PreviousAction;
            m_CurrentAction = m_PreviousAction;
        }

        if(m_CurrentAction != m_PreviousAction)
        {
            m_LastActionStarted = m_CurrentAction;
        }

    }

    /// <summary>
    /// Chains the next clip when the tracked clip stops, and moves the dive along the board and
    /// fall phases.
    /// </summary>
    private void FinishAction()
    {
        GameObject body = m_bFallActioning ? m_StuntManFall : m_StuntManDive;

        switch(m_LastActionFinished)
        {
            case ACTION.NONE:
            break;

            case ACTION.IDLE_BOARD:
            break;

            case ACTION.DIVE_A:
                FadeActionDive(ACTION.DIVE_B);
                m_bStartJumpGauge = true;
            break;

            // The main jump repeats until the power meter launches the dive; then it goes to the
            // arc and the jump gauge stops.
            case ACTION.DIVE_B:

                if (!m_bStartedDiving)
                {
                    FadeActionDive(ACTION.DIVE_B);
                }
                else
                {
                    FadeActionDive(ACTION.DIVE_C, 0.0f);
                    m_bStartJumpGauge = false;
                }

            break;

            case ACTION.DIVE_C:
                FadeActionDive(ACTION.DIVE_D);
            break;

            // The end of the board sequence hands over to the fall body, and ++ moves m_iState
            // from BOARD_WAIT to FALL_IN.
            case ACTION.DIVE_D:
                FadeActionFall(ACTION.IDLE_FALL);
                m_iState++;
            break;

            case ACTION.WATER_ENTRY:
                FadeActionFall(ACTION.WATER_ENTRY_IDLE);

                if (m_iState == HDSTATE.FALL_OUT)
                {
                    m_iState = HDSTATE.SPLASH_IN;
                }

            break;

            // Only these two twists turn the body a further 180 degrees about Y before returning
            // to the idle fall; TRICK_360 goes with the plain tricks below.
            case ACTION.TRICK_180:
            case ACTION.TRICK_540:
                body.transform.Rotate(0f, 180f, 0f);
                FadeActionFall(ACTION.IDLE_FALL);
                m_bTrickPlaying = false;
            break;
            // In FALL_OUT a finished panic clip starts the splash; in SPLASH it keeps replaying;
            // during the fall it returns to idle. In every case the trick no longer counts as
            // playing, which lets the rest timer run.
            case ACTION.TRICK_BREAK:

                if (m_iState == HDSTATE.FALL_OUT)
                {
                    FadeActionFall(ACTION.TRICK_BREAK, 0.0f);
                    m_iState = HDSTATE.SPLASH_IN;
                }
                else if (m_iState == HDSTATE.SPLASH)
                {
                    FadeActionFall(ACTION.TRICK_BREAK, 0.0f);
                }
                else
                {
                    FadeActionFall(ACTION.IDLE_FALL, 0.0f);
                }

                m_bTrickPlaying = false;
            break;
            case ACTION.TRICK_FSUM:
            case ACTION.TRICK_BSUM:
            case ACTION.TRICK_FPIKE:
            case ACTION.TRICK_FTUCK:
            case ACTION.TRICK_360:
            case ACTION.TRICK_STBURST:
            case ACTION.TRICK_SHSTAR:
            case ACTION.TRICK_KFLIP :
                FadeActionFall(ACTION.IDLE_FALL);
                m_bTrickPlaying = false;
            break;

            case ACTION.END:
            break;
        }
    }

    /// <summary>
    /// Only the water entry does anything on start: the body is shifted by the offset between the
    /// FallIdlePosition and WaterEntryPosition markers.
    /// </summary>
    private void StartAction()
    {
        GameObject body = m_bFallActioning ? m_StuntManFall : m_StuntManDive;

        switch(m_LastActionStarted)
        {
            case ACTION.NONE:
            case ACTION.IDLE_BOARD:
            case ACTION.DIVE_A:
            case ACTION.DIVE_B:
            case ACTION.DIVE_C:
            case ACTION.DIVE_D:
            break;
            
            case ACTION.IDLE_FALL:
            break;
            
            case ACTION.WATER_ENTRY:
                body.transform.localPosition = GameObject.Find("FallIdlePosition").transform.localPosition - GameObject.Find("WaterEntryPosition").transform.localPosition;
            break;

            case ACTION.TRICK_BREAK:
            case ACTION.TRICK_FSUM:
            case ACTION.TRICK_BSUM:
            case ACTION.TRICK_FPIKE:
            case ACTION.TRICK_FTUCK:
            case ACTION.TRICK_180:
            case ACTION.TRICK_360:
            case ACTION.TRICK_540:
            case ACTION.TRICK_STBURST:
            case ACTION.TRICK_SHSTAR:
            case ACTION.TRICK_KFLIP :
            case ACTION.END:

            break;
        }
    }

    /// <summary>
    /// While the gauge is on, the marker follows one sine cycle per main-jump clip length, mapped
    /// from [-1, 1] to [0, 1]. Example: at clip time 0, sin(1.4) is about 0.985, which puts the
    /// marker at about 0.99.
    /// </summary>
    private void SetJumpGuage()
    {
        if (m_bStartJumpGauge)
        {
            // Update position using a sine wave
            m_fJumpTimerPosition = Mathf.Sin(jumpAnimOffset + Mathf.PI * 2.0f * (m_Jumpstate.time / m_Jumpstate.length));

            // Normalise it such that it ranges on [0, 1]
            m_fJumpTimerPosition = ( m_fJumpTimerPosition + 1.0f ) * 0.5f;
        }
        else
        {
            m_fJumpTimerPosition = 0.0f;
        }

        JUMPGUAGECONTROLLER.SetPosition(m_fJumpTimerPosition);
    }

    private void StartGestureScoreTimer()
    {
        m_fGestureTimer = Time.time;
    }

    /// <summary>
    /// The base score for the current trick, read before m_iTrickIdx is advanced.
    /// </summary>
    private int GetCurrentGestureScore()
    {
        return m_TrickList[m_iTrickIdx].ScoreOnSuccess;
    }

    /// <summary>
    /// Speed bonus worth up to 20% of the trick score, shrinking to 0 as the guide sequence length
    /// elapses. Example: a score of 50, a 2 s sequence and 0.5 s elapsed give ceil(50 * 0.2 * 0.75)
    /// = 8.
    /// </summary>
    private int GetCurrentGestureBonus()
    {
        float animLength = JOHNDOECONTROLLER.GetSequenceLength((int)m_TrickList[m_iTrickIdx].RequiredMovement);
        float timeElapsed = Time.time - m_fGestureTimer;
        float fracRemaining = 1.0f - (Mathf.Clamp01(timeElapsed / animLength));
        int bonus = Mathf.CeilToInt(m_TrickList[m_iTrickIdx].ScoreOnSuccess * 0.2f * fracRemaining);
        return bonus;
    }

    /// <summary>
    /// Taps are recorded only while Time.timeScale is exactly 1, so touches while the time scale is
    /// changed are ignored. The flag stays set until TestGesture(DIVE) reads it.
    /// </summary>
    private void OnTouch(Vector2 position)
    {
        if (Time.timeScale == 1.0f)
        {
            m_HasTap = true;
        }
    }

    private void SpawnScorePopup(uint score, Vector3 position)
    {
        GameObject go = Instantiate(m_ScorePrefab) as GameObject;
        go.GetComponentInChildren<SCOREPOPUP>().SetScore(score);
        go.GetComponentInChildren<SCOREPOPUP>().SetOrigin(position);
    }

    /// <summary>
    /// Same as the numeric popup, but it shows text in place of a number.
    /// </summary>
    private void SpawnScorePopup(string score, Vector3 position)
    {
        GameObject go = Instantiate(m_ScorePrefab) as GameObject;
        go.GetComponentInChildren<SCOREPOPUP>().SetText(score);
        go.GetComponentInChildren<SCOREPOPUP>().SetOrigin(position);
    }

    #region Tutorial

    /// <summary>
    /// Called from Reset; the 3 s intro timer feeds the Starting stage, and power decay is turned
    /// off here.
    /// </summary>
    private void SetupTutorial()
    {
        m_TutorialHelper = GameObject.Find("Prefab_tut_Helper").GetComponent<TUTORIAL_HELPER>();

        m_fIntroTimer = 3.0f;
        m_bEnablePowerDecay = false;
    }

    /// <summary>
    /// Each stage waits for a condition, sets hint text and advances one stage. Hints are: 3 s
    /// intro, 5 s pause notice, 9 successful taps, power of at least 0.95, the first trick window
    /// while falling, the next window, then the splash GUI. TutorialComplete counts down 4 s and
    /// then cancels the game; it never sets StateTransitioned, so the stage stays there.
    /// </summary>
    private void UpdateTutorialStage()
    {
        var TransitionToNextState = false;
        var StateTransitioned = false;

        switch (m_eTutorialStage)
        {
            case Stage.Starting:
            {
                m_fIntroTimer -= Time.deltaTime;

                TransitionToNextState = (m_fIntroTimer <= 0.0f);

                if (TransitionToNextState)
                {
                    m_TutorialHelper.SetText("You can PRESS MENU to pause,\nrestart, or exit a game.", 0.5f);
                    m_TutorialHelper.ClearHelper(0.5f);
                    StateTransitioned = true;
                    m_fIntroTimer = 5.0f;
                }
            }
              break;
            
            case Stage.Pausing:
            {
                m_fIntroTimer -= Time.deltaTime;

                TransitionToNextState = (m_fIntroTimer <= 0.0f);

                if (TransitionToNextState)
                {
                    m_TutorialHelper.SetText("Tap the Screen when the Marker\nis in the red area", 0.5f);
                    m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Tap, 0.5f);
                    StateTransitioned = true;
                }
              break;
            }

            case Stage.TapToDive:
            {
                TransitionToNextState = ( m_iSuccessfulTaps > 8 );

                if (TransitionToNextState)
                {
                    m_TutorialHelper.SetText("This builds up the power bar", 0.5f);
                    StateTransitioned = true;
                }
                break;
            }
            case Stage.BuildUpBar:
            {
                TransitionToNextState = ( m_fPowerLevel >= 0.95f );

                if (TransitionToNextState)
                {
                    m_TutorialHelper.SetText("", 0.5f);
                    // Clears the flag that BOARD_IN set, so the Dive stage waits for a fresh trick
                    // window and not the board setup.
                    m_bGestureDetectionSetupCalled = false;
                    StateTransitioned = true;
                }
                break;
            }

            case Stage.Dive:
            {
                // Needs both a new gesture window and the falling GUI (mode 1), that is, the first
                // trick window of the fall.
                TransitionToNextState = ( m_bGestureDetectionSetupCalled && m_iGuiMode == 1);

                if (TransitionToNextState)
                {
                    m_bGestureDetectionSetupCalled = false;
                    m_TutorialHelper.SetText("Follow the gesture with your finger\nto perform a trick", 0.5f);
                    m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Gesture, 0.5f);
                    StateTransitioned = true;
                }
                break;
            }

            case Stage.DoGestureOne:
            {
                // Becomes true when the next gesture window opens, after the first trick succeeds
                // or times out.
                TransitionToNextState = ( m_bGestureDetectionSetupCalled );

                if (TransitionToNextState)
                {
                    m_bGestureDetectionSetupCalled = false;
                    m_TutorialHelper.SetText("Doing it faster gets more points", 0.5f);
                    StateTransitioned = true;
                }
                break;
            }
            case Stage.DoGestureTwo:
            {
                // Mode 2 is set in SPLASH_IN, so the tutorial completes once the diver reaches the
                // pool.
                TransitionToNextState = ( m_iGuiMode == 2 );

                if (TransitionToNextState)
                {
                    m_TutorialHelper.SetText("Tutorial Complete", 0.5f);
                    m_fFadeOutTimer = 4.0f;
                    StateTransitioned = true;
                }
                break;
            }

            case Stage.TutorialComplete:
            {
                m_fFadeOutTimer -= Time.deltaTime;

                TransitionToNextState = (m_fFadeOutTimer <= 0.0f);

                if (TransitionToNextState)
                {
                    PERSISTANTCONTROL.CancelGame();
                }
                break;
            }
        }

        if(StateTransitioned)
        {
            ++m_eTutorialStage;
        }
    }

    #endregion Tutorial
}
