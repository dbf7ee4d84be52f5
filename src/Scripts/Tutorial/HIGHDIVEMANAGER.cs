/*
 * Runs a high-dive round, frame by frame, as a state machine. On the board, taps timed against a
 * sine-driven jump gauge fill a power meter. In the fall, the player must complete a gesture for
 * each trick from the level table inside a timed window, then a final water-entry pose. The splash
 * moves the diver between two scene markers before the next dive starts or the result is reported.
 * Transitions also follow animation playback: GetAction works out which clip is playing by its
 * index in StuntAnimClips, which lines up with ACTION, and FinishAction chains clips and advances
 * m_iState when one ends.
 */
using UnityEngine;

public class HIGHDIVEMANAGER : MonoBehaviour
{
	/// <summary>
	/// Overwritten in Start from the persistent level and used 1-based, since Reset indexes
	/// LevelLookUp with m_iLevel - 1.
	/// </summary>
	public int m_iLevel = 1;
	public DIFFICULTY m_iDifficulty;
	public GameObject m_ScorePrefab;
	private GameObject m_DiveScoreDummy;
	private GameObject m_ScrollScoreDummy;
	private GameObject m_ScrollBonusDummy;

    GameObject LevelsPrefab;
   	HIGHDIVE_LEVEL[] LevelLookUp;
    int m_iJumpScore;
    int m_iEntryScore;
   	int m_iNumDives;
   	int m_iStuntsPerDive;
   	/// <summary>
   	/// Seconds of rest after each trick before the next gesture prompt appears.
   	/// </summary>
   	public float fTimeToRest = 3.0f;
  	

	/// <summary>
	/// Replaced in Reset by SecondsPerTrick for the current difficulty; it is the width of each
	/// trick window on the fall timeline.
	/// </summary>
	public float m_fTPerTrick = 10;
	/// <summary>
	/// Dives not yet started; Reset loads it and BOARD_IN decrements it, so SPLASH_OUT ends the
	/// game once it reaches 0.
	/// </summary>
	public int m_iNDives = 1;
   	/// <summary>
   	/// Tricks still to do in the current dive; 0 means the water-entry pose is next.
   	/// </summary>
   	public int m_iNTricks=4;
   	public float m_fPowerLossRate = 0.1f;
   	/// <summary>
   	/// Divisor for tap power: an accurate tap at gauge position p adds p / 12, so roughly a dozen
   	/// good taps fill the meter.
   	/// </summary>
   	public int m_NumJumpsInBar = 12;

	//STUNT ANIMATION ADDITIONS
	public GameObject m_WaterParticle;
	private GameObject m_StuntManDive;
	private GameObject m_StuntManFall;
	private GameObject m_DiveBoard;
	private GameObject m_CurrentCam;
	private GameObject m_DesiredCam;
	private GameObject m_BoardCam;
	private GameObject m_ScrollCam;
	private GameObject m_PoolCam;
	private GameObject[] m_CameraList;
	private HIGHDIVECAMERA m_CamScript;
	[System.NonSerialized]
	public string[] StuntAnimClips = new string[] {
		"None",
		"Idle Stance",
		"Dive - Idle Stance",
		"Dive - initial jump",
		"Dive - main jump",
		"Dive - arc to apex",
		"Dive - Fall to camera cut",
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
	private ANIMATIONCONTROLLER m_DiveBoardAnimCtrl;
	[System.NonSerialized]
	public string[] BoardAnimClips = new string[] {
		"None",
		"None",
		"None",
		"Spring - initial jump",
		"Spring - main jump",
		"Spring - arc",
		"None",
		"None",
		"None",
		"None",
		"None",
		"None",
		"None",
		"None",
		"None",
		"None",
		"None",
		"None",
		"None",
		"None"
	};
	/// <summary>
	/// State of the main-jump clip; its time and length set the phase of the jump gauge.
	/// </summary>
	private AnimationState m_Jumpstate;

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
	};

	public enum GESTURE
	{
		JUMP,
		TRICK,
		WATER_ENTRY,
		DIVE,
	};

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
		SPLASH_OUT
	};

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
		KARATE_FLIP,
	};
	/// <summary>
	/// Phase offset in radians added inside the gauge sine.
	/// </summary>
	float jumpAnimOffset = 1.4f;

	/// <summary>
	/// Set by FadeActionFall and cleared by FadeActionDive; it picks which character GetAction,
	/// StartAction and FinishAction inspect.
	/// </summary>
	bool m_bFallActioning;

	/// <summary>
	/// FinishAction advances this with ++ from BOARD_WAIT to FALL_IN, so the order of HDSTATE must
	/// be kept.
	/// </summary>
	public HDSTATE m_iState;

	//DIVE STATES
 	public bool m_bStartedJumping;
	public bool m_bStartedDiving;

	//FALL STATES
	public float m_fFallTimer;
	public float m_fGestureDelay;	//Delay before scoring and processing gestures
	public float m_fRestTimer;
	public bool m_bTrickPlaying;
	/// <summary>
	/// Set once the gesture prompt for the current window is set up, so it is not rebuilt every
	/// frame; cleared while resting.
	/// </summary>
	public bool m_bJohnPlaying;
	/// <summary>
	/// Cleared when a trick window times out; checked in SPLASH_IN to fire the perfect-dive event.
	/// </summary>
	public bool m_bPerfectDive;
	/// <summary>
	/// Incremented per trick and reset only in Reset, so later dives carry on through the same
	/// trick list.
	/// </summary>
	public int m_iTrickIdx;

	//SPLASH STATES
	public bool m_bSplashed;
	
   	public TRICK_DETAIL[] m_TrickList;
	/// <summary>
	/// Replayed on the dive character in SPLASH_IN so the splash starts from the pose the fall
	/// ended in.
	/// </summary>
	public ACTION m_LastFallAction;


    uint m_iScore;
    GUIText m_guitScore;

	void Start ()
	{
		m_iLevel = PERSISTANTCONTROL.GetGameLevel();
		
		// This level value selects the tutorial; SwitchToTutorial destroys this component, so the
		// return skips all setup.
		if( m_iLevel == 10000 )
		{
			//This is the tutorial
			SwitchToTutorial();
			TUTORIAL_SWITCH.TutorialActive = true;
			return;
		}
		
		TUTORIAL_SWITCH.TutorialActive = false;
		SetupReferences();
		Reset();
		// Paired with the unregister in OnDestroy.
		TOUCHINPUT.RegisterFingerDownCallback(OnTouch);
		
		AUDIOPLAYER.PlayMusic(AUDIOPLAYER.MUSICTYPE.HIGHDIVE_MUSIC);
	}

	void SetupReferences()
	{
		// Each character is the first child of its dummy object, and all lookups depend on these
		// exact scene names.
		m_StuntManDive = GameObject.Find("DiveCharacterDummy").transform.GetChild(0).gameObject;
		m_StuntManFall = GameObject.Find("FallCharacterDummy").transform.GetChild(0).gameObject;
		m_DiveBoard = GameObject.Find("StuntHighDive_Board-Top");
		m_BoardCam = GameObject.Find("Main Camera_Up - close");
		m_ScrollCam = GameObject.Find("Main Camera - Scroll");
		m_PoolCam = GameObject.Find("Main Camera - Floor");
		m_CameraList = GameObject.FindGameObjectsWithTag("MainCamera");
		
		// Starts null so the first camera switch in Update has nothing to deselect.
		m_CamScript = null;
		
		m_DiveBoardAnimCtrl = m_DiveBoard.GetComponent<ANIMATIONCONTROLLER>();
		// Board sequences are registered under the ACTION values, so FadeActionDive can play the
		// board clip matching a diver action.
		m_DiveBoardAnimCtrl.AddAnimationSequence((int)ACTION.DIVE_A,new string[] { BoardAnimClips[(int)ACTION.DIVE_A] });
		m_DiveBoardAnimCtrl.AddAnimationSequence((int)ACTION.DIVE_B,new string[] { BoardAnimClips[(int)ACTION.DIVE_B] });
		m_DiveBoardAnimCtrl.AddAnimationSequence((int)ACTION.DIVE_C,new string[] { BoardAnimClips[(int)ACTION.DIVE_C] });
		m_Jumpstate = m_StuntManDive.animation[StuntAnimClips[(int)ACTION.DIVE_B]];

		m_DiveScoreDummy = GameObject.Find("DiveScoreDummy");
		m_ScrollScoreDummy = GameObject.Find("ScrollScoreDummy");
		m_ScrollBonusDummy = GameObject.Find("ScrollBonusDummy");
	}
	
	void OnDestroy()
	{
		TOUCHINPUT.UnRegisterFingerDownCallback(OnTouch);
	}

	void Update ()
	{
		// Animation events are detected, then handled in start and finish order, before the state
		// machine reads state changed by them.
		SetJumpGuage();
		GUISCORE.SetScore((int)m_iScore);


		GetAction();
		StartAction();
		FinishAction();

 		// Setting m_CurrentCam to null (Reset, SPLASH_OUT) forces this block to run again even
 		// when the desired camera is unchanged.
 		if(m_CurrentCam != m_DesiredCam)
		{
			if(m_CamScript != null)
			{
				m_CamScript.OnDeSelected();
			}
			
			m_CurrentCam = m_DesiredCam;	
			m_CamScript = m_CurrentCam.GetComponent<HIGHDIVECAMERA>();
			
			if(m_CamScript != null)
			{
				m_CamScript.OnSelected();
			}
			
			foreach( GameObject camera in m_CameraList )
			{
				// Only the selected camera among the MainCamera-tagged objects stays active.
				camera.active = (camera==m_CurrentCam);
			}
		}
		
		if( m_CamScript != null )
		{
			m_CamScript.OnUpdate();
		}
		
		switch(m_iState)
		{
		// A one-frame setup state that prepares the board pose and prompt, then moves straight to
		// BOARD.
		case HDSTATE.BOARD_IN:
			JOHNDOECONTROLLER.SetTimer(0.0f);
			JOHNDOECONTROLLER.SetTimerColour(Color.white);
			m_iNDives--;
			m_iNTricks = m_iStuntsPerDive;	//Load number of stunts per dive
			
			SetGestureDetection(GESTURE.DIVE);
			FadeActionDive(ACTION.IDLE_BOARD,0);
			m_StuntManDive.transform.localPosition = Vector3.zero;
			m_StuntManDive.transform.localRotation = Quaternion.identity;
		    m_iState = HDSTATE.BOARD;
			break;

		case HDSTATE.BOARD:
			if(m_bStartedJumping == false)
			{
				// The DIVE_A clip starts once; when it finishes, FinishAction chains to DIVE_B and
				// starts the jump gauge.
				FadeActionDive(ACTION.DIVE_A,0);
				m_bStartedJumping = true;
			}

		    if(TestGesture(GESTURE.DIVE)==true)
			{
				// With 12 jumps in the bar, an accurate tap at gauge 0.9 adds 0.075, while a tap
				// at 0.3 below the minimum removes 0.7 / 12 ≈ 0.058.
				if(m_fJumpTimerPosition > m_fJumpGaugeMinLevel)
				{
					m_fPowerLevel += (m_fJumpTimerPosition) / m_NumJumpsInBar;
					m_iNumberAccurateTapsThisDive++;
				}
				else
				{
					m_fPowerLevel -= (1.0f - m_fJumpTimerPosition) / m_NumJumpsInBar;
				}

				m_iNumberTapsThisDive++;
		    }
		   	else
			{
				m_fPowerLevel -= m_fPowerLossRate * Time.deltaTime;
			}

			// Checked before the clamp below. Power only rises through counted taps, so the tap
			// count is nonzero here. Example: 10 accurate of 16 taps with a jump score of 100
			// gives ceil(62.5) = 63.
			if(m_fPowerLevel >= 1.0f)
			{
				float fAccuracy = (float)m_iNumberAccurateTapsThisDive / (float)m_iNumberTapsThisDive;
				JOHNDOECONTROLLER.AnimateOut(false);
				m_iState	= HDSTATE.BOARD_DIVE;
		        uint un = (uint)Mathf.CeilToInt(m_iJumpScore * fAccuracy);
		        m_iScore += un;
				
		        m_GameResult.BoardJumpScore += (int)un;
		        SpawnScorePopup(un,m_DiveScoreDummy.transform.position);
				// Makes the next end of DIVE_B chain into DIVE_C instead of looping.
				m_bStartedDiving = true;
		    }

			// Clamping keeps misses from driving power below 0.
			m_fPowerLevel = Mathf.Clamp01(m_fPowerLevel);
			POWERMETER3D.SetPowerLevel(m_fPowerLevel);
			break;

		case HDSTATE.BOARD_DIVE:
			// BOARD_WAIT idles until the DIVE_D clip ends, when FinishAction moves the state to
			// FALL_IN.
			m_iState = HDSTATE.BOARD_WAIT;
			break;

		case HDSTATE.BOARD_WAIT:
			break;

		// Clears the per-dive jump and tap state so the next board phase starts from an empty
		// meter.
		case HDSTATE.FALL_IN:
			m_bStartedJumping = false;
			m_bStartedDiving = false;
			
			m_HasTap = false;
			m_fPowerLevel = 0;
			m_iNumberTapsThisDive = 0;
			m_iNumberAccurateTapsThisDive = 0;
			POWERMETER3D.Clear();
			
			m_DesiredCam = m_ScrollCam;
			GetComponent<GUICONTROLLERHIGHDIVE>().SetGUIMode(GUICONTROLLERHIGHDIVE.HDGUIMODE.FALLING);
			m_iState = HDSTATE.FALL_LOOP;
			m_fFallTimer = 0;
			// Starting at fTimeToRest means the rest check fails at once, so the first prompt is
			// not delayed.
			m_fRestTimer = fTimeToRest;
			m_bTrickPlaying = false;
			m_bJohnPlaying = false;
			m_bPerfectDive = true;
			break;

		case HDSTATE.FALL_LOOP:
			// Rest only begins after a trick, when trickDone resets m_fRestTimer to 0.
			if(m_bTrickPlaying == true || m_fRestTimer < fTimeToRest) //We're resting for the first 3 seconds, or while a trick is playing
			{
				// This equals (m_iStuntsPerDive - m_iNTricks) * m_fTPerTrick and pins the timer to
				// the start of the next window. For example, 4 stunts with 3 left and 10 s per
				// trick gives 10.
				m_fFallTimer = (m_iStuntsPerDive+1-(m_iNTricks+1))*m_fTPerTrick;
				m_bJohnPlaying = false;
				m_fRestTimer += Time.deltaTime;
			}
			else
			{
				if(m_bJohnPlaying == false)
				{
					if(m_iNTricks == 0) // last gesture is special
					{
						SetGestureDetection(GESTURE.WATER_ENTRY);		
						StartGestureScoreTimer();
					}
					else if(m_iNTricks > 0)
					{
						SetGestureDetection(GESTURE.TRICK);
						StartGestureScoreTimer();
					}
					
					m_bJohnPlaying = true;
				}
				
				// Time elapsed inside the current window, shown as a 0..1 fraction on the prompt
				// timer.
				float fTempTime = m_fFallTimer - ((m_iStuntsPerDive-m_iNTricks)*m_fTPerTrick);
				JOHNDOECONTROLLER.SetTimer(fTempTime/m_fTPerTrick);

				if(m_iNTricks > 0)
				{
					bool trickDone = false;

					if(TestGesture(GESTURE.TRICK) == true)
					{
						JOHNDOECONTROLLER.SetTimer(0.999f);
						JOHNDOECONTROLLER.SetTimerColour(Color.green);
		        		trickDone = true;
					
						// The StuntType offset is added to TRICK_FSUM, so 0 maps to TRICK_FSUM and
						// 9 to TRICK_KFLIP.
						ACTION newAction = ACTION.TRICK_FSUM+m_TrickList[m_iTrickIdx].StuntType;
		        		FadeActionFall(newAction,0);
						m_LastFallAction = newAction;
				
						// Score and bonus are read before m_iTrickIdx++ below, so they belong to
						// the trick just completed.
						int addedScore = GetCurrentGestureScore();
						int addedBonus = GetCurrentGestureBonus();
				
		        		uint addScore = (uint)(addedScore + addedBonus);
		        		m_GameResult.NumTricksPerformed++;
		        		m_GameResult.TrickScore += addedScore;
		        		m_GameResult.TrickBonusScore += addedBonus;
						
		        		m_iScore += addScore;
						SpawnScorePopup(addScore,m_ScrollScoreDummy.transform.position);
		    		}

					// End of the current window. For example, 4 stunts with 4 left and 10 s per
					// trick times out at 10 s.
					if(m_fFallTimer >= (m_iStuntsPerDive+1-m_iNTricks)*m_fTPerTrick)
					{
						trickDone = true;
						FadeActionFall(ACTION.TRICK_BREAK,0);
						m_LastFallAction = ACTION.TRICK_BREAK;
						
						JOHNDOECONTROLLER.SetTimerColour(Color.red);
						JOHNDOECONTROLLER.SetTimer(0.999f);

						m_bPerfectDive = false;
						GESTUREGUIDECONTROLLER.OnFail();
					}
				
					if(trickDone == true)
					{
						// Snaps the timer to the window end whether the trick succeeded or timed
						// out, then starts the rest.
						m_fFallTimer = (m_iStuntsPerDive+1-m_iNTricks)*m_fTPerTrick;
						JOHNDOECONTROLLER.AnimateOut(false);
						m_fRestTimer = 0;
				
						m_bTrickPlaying = true;
						m_iTrickIdx++;
						m_iNTricks--;
					}
				}
				else
				{
					bool seqDone = false;
					
					if(TestGesture(GESTURE.WATER_ENTRY) == true)
					{
						JOHNDOECONTROLLER.SetTimer(0.999f);
						JOHNDOECONTROLLER.SetTimerColour(Color.green);
						seqDone = true;
						FadeActionFall(ACTION.WATER_ENTRY,0);
						m_LastFallAction = ACTION.WATER_ENTRY;
						
						uint addScore = (uint)m_iEntryScore;
		        		m_iScore += addScore;
						m_GameResult.WaterEntry += (int)addScore;
						SpawnScorePopup(addScore,m_ScrollScoreDummy.transform.position);
		    		}

					// The water-entry window ends the whole timeline at (stunts + 1) windows.
					if(m_fFallTimer >= (m_iStuntsPerDive+1)*m_fTPerTrick)
					{
						seqDone = true;
						FadeActionFall(ACTION.TRICK_BREAK,0);
						m_LastFallAction = ACTION.TRICK_BREAK;
						JOHNDOECONTROLLER.SetTimerColour(Color.red);
						JOHNDOECONTROLLER.SetTimer(0.999f);
						GESTUREGUIDECONTROLLER.OnFail();
					}

					if(seqDone == true)
					{
						JOHNDOECONTROLLER.AnimateOut(false);
						m_iState = HDSTATE.FALL_OUT;
						GUIDIVERSCROLL.SetPosition(1);
						// Leaves the switch early, so the scroll update below does not overwrite
						// position 1.
						break;
					}
				}
			}
	
			// Fraction of the whole fall timeline used to place the diver on the scroll.
			GUIDIVERSCROLL.SetPosition(m_fFallTimer / ((m_iStuntsPerDive+1)*m_fTPerTrick));
			// The timer is held while a prompt's sequence delay runs; the delay keeps counting
			// down every frame, including during rest.
			if(m_fGestureDelay <= 0.0f)
			{
				m_fFallTimer += Time.deltaTime;
			}
			m_fGestureDelay -= Time.deltaTime;
			break;

		// Waits here for the WATER_ENTRY or TRICK_BREAK clip to end; FinishAction then moves the
		// state to SPLASH_IN.
		case HDSTATE.FALL_OUT:
			break;

		//SPLASH STATES
		case HDSTATE.SPLASH_IN:
		{
			GUIDIVERSCROLL.Clear();
			
			m_DesiredCam = m_PoolCam;
			GetComponent<GUICONTROLLERHIGHDIVE>().SetGUIMode(GUICONTROLLERHIGHDIVE.HDGUIMODE.SPLASHING); 
			FadeActionDive(m_LastFallAction,0);
			// Hands over from the fall character to the dive character, placed at SPLASH_BEGIN
			// with the fall character's rotation.
			m_StuntManDive.transform.position = GameObject.Find("SPLASH_BEGIN").transform.position;
			m_StuntManDive.transform.rotation = m_StuntManFall.transform.rotation;
			m_fTempTimer = 0;
			
			if(m_bPerfectDive == true)
			{
				PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_PERFECTDIVE, new object[0]);
			}
			
			m_iState = HDSTATE.SPLASH;
			break;
		}
		   
		case HDSTATE.SPLASH:
			m_fTempTimer += Time.deltaTime;
			// Not clamped, so after 1 s the diver keeps moving past SPLASH_END along the same line
			// (at 2 s it is twice the offset from SPLASH_BEGIN).
			float fTime = m_fTempTimer/1.0f;
			Vector3 dif = GameObject.Find("SPLASH_END").transform.position - GameObject.Find("SPLASH_BEGIN").transform.position;
			Vector3 newpos = GameObject.Find("SPLASH_BEGIN").transform.position + dif * fTime;
			m_StuntManDive.transform.position = newpos;
			// Splash effects fire once at 1.04 s; the state leaves at 3 s.
			if(m_bSplashed == false && m_fTempTimer >= 1.04f)
			{
				GameObject.Find("StuntHighDive_Pool").animation.CrossFade("Impact_Bounce");
				Instantiate(m_WaterParticle);
				AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.HD_SPLASHLARGE);
				m_bSplashed = true;
			}
			
			if(m_bSplashed == true && m_fTempTimer >= 3)
			{ 
				m_iState = HDSTATE.SPLASH_OUT;
			}
			break;

		case HDSTATE.SPLASH_OUT:
			// The state stays SPLASH_OUT after the last dive, so this flag stops the result from
			// being reported every frame.
			if(m_bFinishedGame == false)
			{
				if(this.m_iNDives > 0)
				{
					m_iState = HDSTATE.BOARD_IN;
					m_CurrentCam = null;
					m_DesiredCam = m_BoardCam;
					
					m_bSplashed = false;
					m_bStartedDiving = false;
					POWERMETER3D.Clear();
					GetComponent<GUICONTROLLERHIGHDIVE>().SetGUIMode(GUICONTROLLERHIGHDIVE.HDGUIMODE.ONBOARD);
				}
				else
				{
					m_GameResult.TotalScore = m_iScore;
					PERSISTANTCONTROL.SetGameEndScore(m_GameResult);
					PERSISTANTCONTROL.FinishedGame();
					m_bFinishedGame = true;
				}
			}
			break;
		}
	}

	bool TestGesture(GESTURE gesture)
	{
		// TRICK reads m_iTrickIdx and so must only run while tricks remain.
		m_bLastHadTriggers = false;
		bool bResult = false;
		
		switch(gesture)
		{
		case GESTURE.DIVE:
			bResult = m_HasTap;
			// Consuming the flag makes each touch count as at most one tap.
			m_HasTap = false;
			break;

		case GESTURE.TRICK:
			bResult = GESTURES.IsComplete((int)m_TrickList[m_iTrickIdx].RequiredMovement);
			break;

		case GESTURE.WATER_ENTRY:
			bResult = GESTURES.IsComplete((int)JOHNDOESEQ.POSE_BOTHHIGH);
			break;
		}

		return bResult;
	}

	/// <summary>
	/// Loads level data indexed by difficulty and by m_iLevel - 1, and resets the score, dive and
	/// trick counters before play.
	/// </summary>
	void Reset()
	{
		LevelsPrefab =GameObject.FindGameObjectWithTag("LevelDetails");
		m_iDifficulty = PERSISTANTCONTROL.GetGameDifficulty();
		LevelLookUp = LevelsPrefab.GetComponent<HIGHDIVE_LEVELS>().m_LevelLookUp;
		m_iJumpScore=LevelsPrefab.GetComponent<HIGHDIVE_LEVELS>().PointsForJump;
    	m_iEntryScore=LevelsPrefab.GetComponent<HIGHDIVE_LEVELS>().PointsForEntry;
    	m_fTPerTrick = LevelsPrefab.GetComponent<HIGHDIVE_LEVELS>().SecondsPerTrick[(int)m_iDifficulty];
    	m_iStuntsPerDive = LevelLookUp[m_iLevel - 1].NumberTricks[(int)m_iDifficulty];
   	 	m_iNumDives = LevelLookUp[m_iLevel - 1].NumberDives[(int)m_iDifficulty];
   	 	m_TrickList = LevelLookUp[m_iLevel - 1].TrickDetails[(int)m_iDifficulty].Details;
   	 	m_fJumpGaugeMinLevel = LevelsPrefab.GetComponent<HIGHDIVE_LEVELS>().JumpRegionLength[(int)m_iDifficulty];
		
		m_iTrickIdx = 0;
		m_iNDives = m_iNumDives;
		m_iNTricks = m_iStuntsPerDive;
		
		m_CurrentCam = null;
		m_DesiredCam = m_BoardCam;
		m_bSplashed = false;
		m_bStartedDiving = false;
		
        m_iScore = 0;
        GUISCORE.SetScore(0);
		POWERMETER3D.Clear();
		
		m_GameResult = (HIGHDIVERESULT)LADATABASE.AllocGameResult(GAMETYPE.GAME_HIGHDIVE);
		
		GetComponent<GUICONTROLLERHIGHDIVE>().SetGUIMode(GUICONTROLLERHIGHDIVE.HDGUIMODE.ONBOARD);
		GESTUREGUIDECONTROLLER.m_HideOnMinimise = (m_iDifficulty == DIFFICULTY.HARD);
	}
	
	/// <summary>
	/// Limits detection to the single movement needed, shows its prompt and holds the fall timer
	/// for that sequence's length.
	/// </summary>
	void SetGestureDetection(GESTURE gest)
	{
		switch(gest)
		{
		case GESTURE.TRICK:
			GESTURES.SetupDetection(new int[] {(int)m_TrickList[m_iTrickIdx].RequiredMovement});
			GESTURES.PurgeAction((int)m_TrickList[m_iTrickIdx].RequiredMovement);
			JOHNDOECONTROLLER.AnimateIn((int)m_TrickList[m_iTrickIdx].RequiredMovement, false);		
			JOHNDOECONTROLLER.SetTimerColour(Color.white);
			JOHNDOECONTROLLER.SetTimer(0);
			m_fGestureDelay = JOHNDOECONTROLLER.GetSequenceLength((int)m_TrickList[m_iTrickIdx].RequiredMovement);
			break;

		case GESTURE.WATER_ENTRY:
			GESTURES.SetupDetection(new int[] {(int)JOHNDOESEQ.POSE_BOTHHIGH});
			GESTURES.PurgeAction((int)JOHNDOESEQ.POSE_BOTHHIGH);
			JOHNDOECONTROLLER.AnimateIn((int)JOHNDOESEQ.POSE_BOTHHIGH, false);
			JOHNDOECONTROLLER.SetTimerColour(Color.white);
			JOHNDOECONTROLLER.SetTimer(0);
			m_fGestureDelay = JOHNDOECONTROLLER.GetSequenceLength((int)JOHNDOESEQ.POSE_BOTHHIGH);
			break;
		}
	
	}

	/// <summary>
	/// Switches tracking to the dive character and also plays the board clip when one is registered
	/// under the same action ID.
	/// </summary>
	void FadeActionDive(ACTION Action,float fTime = 0)
	{
		m_bFallActioning = false;
		m_StuntManDive.animation.CrossFade(StuntAnimClips[(int)Action],fTime);
		
		if(m_DiveBoardAnimCtrl.HasAnimationID((int)Action))
		{
			m_DiveBoardAnimCtrl.PlayNow_EmptyQueue(0,(int)Action);
		}
	}
	
	void FadeActionFall(ACTION Action,float fTime = 0)
	{
		m_bFallActioning = true;
		
		m_StuntManFall.animation.CrossFade(StuntAnimClips[(int)Action],fTime);
	}

	/// <summary>
	/// GetAction fills these each frame; the started and finished values hold an action for one
	/// frame only.
	/// </summary>
	ACTION m_CurrentAction = ACTION.NONE;
	ACTION m_PreviousAction = ACTION.NONE;

	ACTION m_LastActionFinished = ACTION.NONE;
	ACTION m_LastActionStarted = ACTION.NONE;

	/// <summary>
	/// m_CurrentAction becomes the index of the first playing clip, so while a crossfade plays two
	/// clips the lower index wins. If no clip plays, it reaches END and is treated as the previous
	/// action finishing. For example, when DIVE_A ends, the finished value is DIVE_A and
	/// FinishAction fades to DIVE_B.
	/// </summary>
	void GetAction()
	{
		GameObject _currStunt = (m_bFallActioning)?(m_StuntManFall):(m_StuntManDive);

		m_PreviousAction = m_CurrentAction;
		m_CurrentAction = ACTION.NONE;
		m_LastActionStarted = ACTION.NONE;
		m_LastActionFinished = ACTION.NONE;

		foreach(string stunt in StuntAnimClips)
		{
			if(_currStunt.animation.IsPlaying(stunt))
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
	/// Chains clips as each one ends and drives board and fall state changes from clip ends.
	/// </summary>
	void FinishAction()
	{
		GameObject _currStunt = (m_bFallActioning)?(m_StuntManFall):(m_StuntManDive);

		switch(m_LastActionFinished)
		{
		case ACTION.NONE:
			break;

		case ACTION.IDLE_BOARD:
			break;

		case ACTION.DIVE_A:
			FadeActionDive(ACTION.DIVE_B,0);
			m_bStartJumpGauge = true;
			break;

		case ACTION.DIVE_B:
			// DIVE_B keeps restarting, with the gauge running, until the power meter has filled.
			if(m_bStartedDiving == false)
			{ 
				FadeActionDive(ACTION.DIVE_B,0);
			}
			else
			{
				FadeActionDive(ACTION.DIVE_C,0);
				m_bStartJumpGauge = false;
			}
			break;

		case ACTION.DIVE_C:
			FadeActionDive(ACTION.DIVE_D,0);
			break;

		case ACTION.DIVE_D:
			FadeActionFall(ACTION.IDLE_FALL,0);
			// Moves from BOARD_WAIT to FALL_IN.
			m_iState++;
			break;

		case ACTION.WATER_ENTRY:
			FadeActionFall(ACTION.WATER_ENTRY_IDLE,0);
			if(m_iState == HDSTATE.FALL_OUT)
			{
				m_iState = HDSTATE.SPLASH_IN;
			}
			break;

		case ACTION.TRICK_180:
		case ACTION.TRICK_540:
			// The half-turn twists end facing the other way, so the character is turned 180
			// degrees about Y before idling.
			_currStunt.transform.Rotate(0,180,0);
			FadeActionFall(ACTION.IDLE_FALL,0);
			m_bTrickPlaying = false;
			break;

		case ACTION.TRICK_BREAK:
			// After a water-entry timeout, the broken pose leads into the splash; mid-fall, the
			// character returns to idle.
			if(m_iState == HDSTATE.FALL_OUT)
			{
				FadeActionFall(ACTION.TRICK_BREAK,0);
				m_iState = HDSTATE.SPLASH_IN;
			}
			else if(m_iState == HDSTATE.SPLASH)
			{
				FadeActionFall(ACTION.TRICK_BREAK,0);
			}
			else
			{
				FadeActionFall(ACTION.IDLE_FALL,0);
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
		case ACTION.TRICK_KFLIP:
			FadeActionFall(ACTION.IDLE_FALL,0);
			m_bTrickPlaying = false;
			break;

		case ACTION.END:
			break;
		}
	}

	/// <summary>
	/// Only WATER_ENTRY does anything: it offsets the fall character by the difference between two
	/// marker positions.
	/// </summary>
	void StartAction()
	{
		GameObject _currStunt = (m_bFallActioning)?(m_StuntManFall):(m_StuntManDive);

		switch(m_LastActionStarted)
		{
		case ACTION.IDLE_FALL:
			break;

		case ACTION.NONE:
		case ACTION.IDLE_BOARD:
		case ACTION.DIVE_A:
		case ACTION.DIVE_B:
		case ACTION.DIVE_C:
		case ACTION.DIVE_D:
			break;

		case ACTION.WATER_ENTRY:
			_currStunt.transform.localPosition = GameObject.Find("FallIdlePosition").transform.localPosition
												- GameObject.Find("WaterEntryPosition").transform.localPosition;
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
		case ACTION.TRICK_KFLIP:
		case ACTION.END:
			break;
		}
	}

	float m_fJumpTimerPosition;
	float m_fPowerLevel;
	float m_fJumpGaugeMinLevel;
   	int m_iNumberTapsThisDive = 0;
 	int m_iNumberAccurateTapsThisDive = 0;
 	HIGHDIVERESULT m_GameResult;
 	bool m_bFinishedGame;
	
	public float m_fTempTimer;
	private bool m_bLastHadTriggers;
	
	bool m_bStartJumpGauge;
	
	/// <summary>
	/// The gauge runs one sine cycle per main-jump clip length, mapped from -1..1 to 0..1. At clip
	/// time 0, sin(1.4) ≈ 0.985 gives 0.993.
	/// </summary>
	void SetJumpGuage()
	{
		if(m_bStartJumpGauge)
		{
			m_fJumpTimerPosition = Mathf.Sin(jumpAnimOffset + (( m_Jumpstate.time) / (m_Jumpstate.length) ) * 2.0f * Mathf.PI);
			m_fJumpTimerPosition = (m_fJumpTimerPosition + 1.0f) / 2.0f;
		}
		else
		{
			m_fJumpTimerPosition = 0;
		}
		
		JUMPGUAGECONTROLLER.SetPosition(m_fJumpTimerPosition);
	}

	float m_fGestureTimer;
	/// <summary>
	/// Marks when the prompt appeared, for the speed bonus.
	/// </summary>
	void StartGestureScoreTimer()
	{
		m_fGestureTimer = Time.time;
	}

	int GetCurrentGestureScore()
	{
		return m_TrickList[m_iTrickIdx].ScoreOnSuccess;
	}

	/// <summary>
	/// Up to 20% of the trick score, scaled down by time taken relative to the sequence length. For
	/// example, score 100, a 2 s sequence and 0.5 s taken give ceil(100 * 0.2 * 0.75) = 15.
	/// </summary>
	int GetCurrentGestureBonus()
	{
		float fTimeFromBeginningToEndOfSeq = JOHNDOECONTROLLER.GetSequenceLength((int)m_TrickList[m_iTrickIdx].RequiredMovement);
		float fTimeToComplete = Time.time - m_fGestureTimer;
		float fminusBonusPerSec = 1.0f - (Mathf.Clamp01(fTimeToComplete / fTimeFromBeginningToEndOfSeq));

		return Mathf.CeilToInt(m_TrickList[m_iTrickIdx].ScoreOnSuccess * 0.2f * fminusBonusPerSec);
	}

	bool m_HasTap = false;
	void OnTouch( Vector2 position )
	{
		// Touches count only at normal time scale, so taps while paused or scaled are ignored.
		if(Time.timeScale == 1.0f)
		{		
			m_HasTap = true;
		}
	}
	
	/// <summary>
	/// Each popup is a new prefab instance set up through its child SCOREPOPUP.
	/// </summary>
	void SpawnScorePopup( uint score, Vector3 position )
	{
		GameObject popup_obj = Instantiate(m_ScorePrefab) as GameObject;
		popup_obj.GetComponentInChildren<SCOREPOPUP>().SetScore(score);
		popup_obj.GetComponentInChildren<SCOREPOPUP>().SetOrigin(position);
	}
	
	void SpawnScorePopup( string score, Vector3 position )
	{
		GameObject popup_obj = Instantiate(m_ScorePrefab) as GameObject;
		popup_obj.GetComponentInChildren<SCOREPOPUP>().SetText(score);
		popup_obj.GetComponentInChildren<SCOREPOPUP>().SetOrigin(position);
	}
	
	void SwitchToTutorial()
	{
		// The two inspector references are copied to the tutorial component before this one is
		// destroyed at once.
		HIGHDIVEMANAGER_TUTORIAL newComp = gameObject.AddComponent<HIGHDIVEMANAGER_TUTORIAL>();
		
		newComp.m_ScorePrefab = m_ScorePrefab;
		newComp.m_WaterParticle = m_WaterParticle;
		
		DestroyImmediate(this);
	}
}
