/*
 * Runs a scripted tutorial of the tiger-training game on top of the normal game loop. Start loads
 * level 4 on EASY from the "LevelDetails" object, spawns one podium per spawn point and registers
 * touch-drag callbacks. Each Update first advances the tutorial stage machine, then runs the
 * timer, HUD, tap selection, gesture tricks and queued meat throws. The stage machine gates input
 * through m_bAllowSwipes, m_bAllowTaps, m_bLimitSelection and m_iTargetPodium. The input code
 * reports back through m_bSuccessfulSelection and m_bGestureCompleted, which each stage clears
 * after use. OnDestroy unregisters the callbacks registered in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TIGERMANAGER_TUTORIAL : MonoBehaviour
{
	public GameObject m_TigerPodiumPrefab;
	
	/// <summary>
	/// Delay handed to TIGER.GiveTreat when a queued throw is served.
	/// </summary>
	public float TreatCatchDelay;

	private GameObject m_Reticule;
    public GameObject[] m_Podiums;
    private GameObject m_Trainer;
	private GameObject m_TrickSpotlight;
    private GameObject m_SpotlightDown;
    private GameObject m_HoverPodium;
	private GameObject m_TrickPodium;

	/// <summary>
	/// Used as an index into the length-3 per-difficulty arrays of the level data; Start overwrites
	/// it with EASY.
	/// </summary>
	public DIFFICULTY m_iDifficulty;
	private GameObject LevelsPrefab;
	private TIGERTRAINING_LEVEL[] LevelLookUp;

    [System.Serializable]
    public enum TIGERTRICKS { FACEPAWS, PLAYDEAD, JUMPHOP, BACKFLIP, WAVE, HANDSTAND, CLAP, BEG, GECKO, ZEN };

	public TRICK_DETAIL [] m_TrickList;

	private int m_iNumTigers;
	private int m_CurrentTrick;
	private bool m_bAllowTimer;
	/// <summary>
	/// 1-based level number, read as LevelLookUp[m_iLevel - 1]; Start forces it to 4.
	/// </summary>
	public int m_iLevel = 1;
	private float m_fTimer;
	private float m_fLevelTime;
	private int m_iTimePrev;
	private uint m_iScore;
	private bool m_bEndGame;
	private bool m_bFinishedGame;
	/// <summary>
	/// Grace period that starts counting down only after m_fTimer reaches zero; when it runs out,
	/// m_bEndGame is set.
	/// </summary>
	private float m_fEndGameTimer = 2.0f;

	public bool bAllowDebugging;

	/// <summary>
	/// Set when a tap selects a tiger, with QueuedPodium holding that podium. Update acts on it
	/// only once m_fSelectionTimer has reached zero, and then starts gesture detection.
	/// </summary>
	private bool m_GestureDelayBodge;
	private GameObject QueuedPodium;

	public float PodiumBezierHeight = 1;
	public float CatchBezierHeight = 0.5f;

	/// <summary>
	/// FIFO of podiums swiped at; Update serves at most one per frame, and only when the trainer
	/// can throw.
	/// </summary>
	private Queue<GameObject> m_QueuedThrows;
    
    private RaycastHit hitInfo = new RaycastHit();

    /// <summary>
    /// When true, GetSelectedPodium only tests the podium at index m_iTargetPodium; with -1 no
    /// podium can be hit.
    /// </summary>
    private bool m_bLimitSelection = false;
    private bool m_bSuccessfulSelection;
    private bool m_bGestureCompleted;
    
    /// <summary>
    /// Active swipes, keyed by touch/finger id.
    /// </summary>
    private Dictionary<int, Swipe> m_Swipes = new Dictionary<int, Swipe>();
    private class Swipe
    {
        public Vector2 startPos;
        public Vector2 currentPos;
        public GameObject podium;

        public Swipe(GameObject pod, Vector2 start, Vector2 current)
        {
            podium = pod;
            startPos = start;
            currentPos = current;
        }
    }

    /// <summary>
    /// Stage order matters: UpdateTutorialStage advances with m_eTutorialStage += 1, so reordering
    /// or inserting values changes the tutorial flow. After Finishing the value falls into the
    /// switch's default branch.
    /// </summary>
    private enum Stage
    {
        Starting,
        Pausing,

        FeedTigerOne,

        FadeToTwo,

        FeedTigerTwo,

        FadeToOne,

        SelectTigerOne,
        FadeToTrickOne,
        TigerOneDoTrick,

        FadeToTapTwo,

        SelectTigerTwo,
        FadeToTrickTwo,
        TigerTwoDoTrick,

        Finishing
    }

    private bool m_bAllowSwipes = true;
    private bool m_bAllowTaps = true;
    private int m_iTargetPodium = -1;

    private TIGERMANAGER_TUTORIAL.Stage m_eTutorialStage;
    private TUTORIAL_HELPER m_TutorialHelper;

    private float m_fEndTimer = 3;
    private float m_fStartTimer = 3;
    /// <summary>
    /// The values here are overwritten by SetupTutorial and by the stages before each is read.
    /// </summary>
    private float m_fFeedTimer = 0.3f;

    /// <summary>
    /// Shared by the FadeToTrick/FadeToTapTwo stages and by Update's deferred tap selection, which
    /// waits for it to reach zero.
    /// </summary>
    private float m_fSelectionTimer = 3;

	void Start ()
	{
        m_iLevel = 4;
        m_iDifficulty = DIFFICULTY.EASY;

        // False here, because difficulty has just been forced to EASY.
        GESTUREGUIDECONTROLLER.m_HideOnMinimise = (m_iDifficulty == DIFFICULTY.HARD);
		
		LevelsPrefab = GameObject.FindGameObjectWithTag("LevelDetails");
		LevelLookUp = LevelsPrefab.GetComponent<TIGERTRAINING_LEVELS>().m_LevelLookUp;
		// All three lookups use the same row (level 4 → index 3) and the same difficulty column.
		m_TrickList = LevelLookUp[m_iLevel - 1].TrickDetails[(int)m_iDifficulty].Details;
		m_fLevelTime = LevelLookUp[m_iLevel - 1].SecondsPerLevel[(int)m_iDifficulty];
		m_iNumTigers = LevelLookUp[m_iLevel - 1].NumberTigers[(int)m_iDifficulty];

		// Picks the child named after the tiger count, for example "2_Tiger" when m_iNumTigers is
		// 2. Each of its children is a spawn point.
		GameObject positions = GameObject.Find("_PodiumPositions").transform.FindChild(m_iNumTigers + "_Tiger").gameObject;
		int childcount = positions.transform.GetChildCount();
		for (int i = 0; i < childcount; i++)
		{
			GameObject spawnpos = positions.transform.GetChild(i).gameObject;
			Instantiate(m_TigerPodiumPrefab, spawnpos.transform.position, spawnpos.transform.rotation);
		}

		m_Reticule = GameObject.FindGameObjectWithTag("Reticule");
		// Runs after the Instantiate calls, so the podiums just spawned are included. The tutorial
		// later addresses them by index 0 and 1.
		m_Podiums = GameObject.FindGameObjectsWithTag("Podium");
		m_Trainer = GameObject.FindGameObjectWithTag("TIGERTRAINER");
		m_TrickPodium = null;

		m_bAllowTimer = true;

		// Counts down from 240 because m_bAllowTimer is true; otherwise Update would reset it to
		// m_fLevelTime every frame.
		m_fTimer = 240.0f;
		m_iTimePrev = 0;

        m_iScore = 0;

		m_bEndGame = false;
		m_fEndGameTimer = 2.0f;
		m_QueuedThrows = new Queue<GameObject>();

        TOUCHINPUT.RegisterDragCallbacks(StartThrow, ContinueThrow, EndThrow);

        AUDIOPLAYER.PlayMusic(AUDIOPLAYER.MUSICTYPE.TIGERTRAINING_MUSIC);

        SetupTutorial();
	}

    private void OnDestroy()
    {
        TOUCHINPUT.UnRegisterDragCallbacks(StartThrow, ContinueThrow, EndThrow);
    }

	void Update()
	{
        UpdateTutorialStage();

		// m_bFinishedGame makes sure the result is reported only once.
		if(m_bEndGame && !m_bFinishedGame)
		{
			GAMERESULT result = LADATABASE.AllocGameResult(GAMETYPE.GAME_TIGERTRAINING);
			result.Difficulty = PERSISTANTCONTROL.GetGameDifficulty();
			result.Level = PERSISTANTCONTROL.GetGameLevel();
			result.TotalScore = m_iScore;
			
			PERSISTANTCONTROL.SetGameEndScore(result);
			PERSISTANTCONTROL.FinishedGame();
			
			m_bFinishedGame = true;
		}

		if(bAllowDebugging || !m_bAllowTimer)
		{
			m_fTimer = m_fLevelTime;
		}

		m_fTimer -= Time.deltaTime;

		float fTime = m_fTimer;
		if(fTime <= 0.0f)
		{
			fTime = 0.0f;
		}
		
		// Rounds to the nearest second, so 5.4 shows 5 and 5.6 shows 6.
		int iTime = (int)(fTime + 0.5f);
		
		// Fires once each time the whole second changes within the last six. Values 6 to 2 beep, 1
		// plays the end sound, and 0 plays nothing.
		if(m_iTimePrev != iTime && iTime <= 6)
		{
			if(iTime > 1)
			{
				AUDIOPLAYER.PlayDelayedSound(AUDIOPLAYER.SOUNDTYPE.TIMER_BEEP, 1.0f);
			}
			else if(iTime > 0)
			{
				AUDIOPLAYER.PlayDelayedSound(AUDIOPLAYER.SOUNDTYPE.TIMER_END, 1.0f);
			}
		}
		
		m_iTimePrev = iTime;
		
		// Example: 125 seconds gives 2 and 5, shown as "2:05".
		int minutes = iTime / 60;
		int seconds = iTime - minutes * 60;
		GameObject.Find("HUD_Timer").GetComponent<TextMesh>().text = minutes + (seconds < 10  ? ":0" : ":") + seconds;
        GameObject.Find("HUD_Score").GetComponent<TextMesh>().text = m_iScore.ToString();
		// Multiplier is 1 + 0.25 per tiger beyond the first, capped at five extra: three tigers
		// give 1.5x and six or more give 2.5x.
		GameObject.Find("HUD_Modifier").GetComponent<TextMesh>().text = (1.0f + Mathf.Clamp(NumTigersOnPodiums() - 1, 0 ,5) * 0.25f).ToString() + "x";

		if(m_fTimer <= 0.0f)
		{
			m_fEndGameTimer -= Time.deltaTime;
		}

		if(m_fEndGameTimer <= 0.0f)
		{
			m_bEndGame = true;
		}

		// Once the game has ended, no more input, tricks or throws are handled.
		if(m_bEndGame)
		{
			return;
		}

		// Taps are ignored while paused (timeScale not 1) or while the current stage has not
		// enabled them.
		if(Time.timeScale == 1.0f && m_bAllowTaps)
		{
			Vector2 pos;

			if(TOUCHINPUT.HasFrameTap(out pos))
			{
				GameObject podium;

                // Plane selection drops the tap's height and tests against the podium row, so
                // tapping anywhere above or below a podium still picks it.
                if (GetSelectedPodium(pos, out podium, true))
				{  
                    // Tapping the podium that is already selected does not select it again.
                    if (m_TrickPodium == null || m_TrickPodium != podium)
                    {
                        if (m_TrickPodium)
                        {
                            m_TrickPodium.GetComponent<PODIUM>().OnUnHover();
                        }

                        if (podium.GetComponent<PODIUM>().HasTigerOn() && !podium.GetComponent<PODIUM>().PerformingTrick())
                        {           
                            m_GestureDelayBodge = true;
                            QueuedPodium = podium;

                            m_bSuccessfulSelection = true;
                        }
                    }

					// Any tap that hits a podium drops all pending throws and turns off their
					// hunger highlights.
					while(m_QueuedThrows.Count > 0)
					{
						GameObject SelectedPodium = m_QueuedThrows.Dequeue();
						SelectedPodium.GetComponent<PODIUM>().SetHungerHiLightOn(0);
					}
				}
			}
		}

		// Deferred selection: SelectTigerOne/Two set m_fSelectionTimer to 0.6 and the next stage
		// counts it down. When it reaches zero, gesture detection starts for the current trick and
		// the queued podium becomes the trick podium.
		if(m_fSelectionTimer <= 0.0f)
		{
			if(m_GestureDelayBodge)
			{
				GESTUREDISPLAY.Clear();

				GESTURES.SetupDetection(new int[] { (int)m_TrickList[m_CurrentTrick].RequiredMovement });
				JOHNDOECONTROLLER.AnimateIn((int)m_TrickList[m_CurrentTrick].RequiredMovement, true);

				m_TrickPodium = QueuedPodium;

				m_TrickPodium.GetComponent<PODIUM>().OnHover();
				
				m_GestureDelayBodge = false;
			}
		}
		
		if(m_TrickPodium != null && GESTURES.IsComplete((int)m_TrickList[m_CurrentTrick].RequiredMovement))
		{
			// Stunt type is an offset from TRICK_FIRST, and the score comes from the trick's
			// details.
			m_TrickPodium.GetComponent<PODIUM>().GetTiger().PerformTrick(TIGER.TIGERSEQUENCES.TRICK_FIRST + m_TrickList[m_CurrentTrick].StuntType, m_TrickList[m_CurrentTrick].ScoreOnSuccess);
			m_Trainer.GetComponent<TIGERTRAINER>().DoWhip();

			// Tricks cycle: with three tricks the index runs 0, 1, 2, 0.
			m_CurrentTrick = (m_CurrentTrick + 1) % m_TrickList.Length;
			m_TrickPodium = null;

			// Read by the TigerOneDoTrick and TigerTwoDoTrick stages.
			m_bGestureCompleted = true;
		}

		// DoMeatThrow makes CanThrowMeat false until the trainer's release callback, so throws are
		// served one at a time.
		if(m_Trainer.GetComponent<TIGERTRAINER>().CanThrowMeat())
		{
			if(m_QueuedThrows.Count > 0)
			{
				GameObject SelectedPodium = m_QueuedThrows.Dequeue();
				PODIUM queuedPodium = SelectedPodium.GetComponent<PODIUM>();

				// A podium that is not ready is dequeued and dropped without a throw.
				if(queuedPodium.ReadyForTreat())
				{
					TIGER queuedTiger = queuedPodium.GetTiger();

					queuedTiger.GiveTreat(TreatCatchDelay);

					// With a tiger on the podium, the meat goes to the catch dummy on the lower
					// CatchBezierHeight arc; otherwise it goes to the land dummy on the
					// PodiumBezierHeight arc.
					if(queuedPodium.HasTigerOn())
					{
						m_Trainer.GetComponent<TIGERTRAINER>().DoMeatThrow(queuedPodium.GetMeatCatchDummy(), CatchBezierHeight);
					}
					else
					{
						m_Trainer.GetComponent<TIGERTRAINER>().DoMeatThrow(queuedPodium.GetMeatLandDummy(), PodiumBezierHeight);
					}
				}
			}
		}
	}

	public void OnTrickComplete(int Score)
	{
		// Adds to the score shown on the HUD and reported when the game ends.
		m_iScore += (uint)Score;
	}

	public int NumTigersOnPodiums()
	{
		int total =0;
		foreach(GameObject podium in m_Podiums)
		{
			// Null entries are skipped, so destroyed podiums do not count.
			if(podium != null && podium.GetComponent<PODIUM>().HasTigerOn())
			{
				++total;
			}
		}

		return total;
	}
    
    /// <summary>
    /// Returning true claims the drag for this finger only when it starts on a podium. A new drag
    /// with the same id replaces the old swipe.
    /// </summary>
    private bool StartThrow(int id, Vector2 pos)
    {
        if(Time.timeScale == 1.0f)
        {
            if(!m_bAllowSwipes)
            {
                return(false);
            }

            GameObject targetPodium;
            if (GetSelectedPodium(pos, out targetPodium, true))
            {
                Swipe newSwipe = new Swipe(targetPodium, pos, pos);
                if (m_Swipes.ContainsKey(id))
                {
                    m_Swipes[id] = newSwipe;
                }
                else
                {
                    m_Swipes.Add(id, newSwipe);
                }

                return(true);
            }        
        }

        return(false);
    }

    private bool ContinueThrow(int fingerId, Vector2 pos)
    {
        if (m_Swipes.ContainsKey(fingerId))
        {
            Swipe s = m_Swipes[fingerId];
            // Screen y grows upward, so a swipe stays valid only while the finger is above its
            // start and not moving down. For example, start 100, then 120, is accepted; a later
            // 110 is rejected.
            if (s.startPos.y < pos.y && s.currentPos.y <= pos.y)
            {
                s.currentPos = pos;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Any tracked finger that lifts queues a throw to the podium where its swipe began; the
    /// swipe's length is not checked.
    /// </summary>
    private void EndThrow(int fingerId, Vector2 pos)
    {
        if (m_Swipes.ContainsKey(fingerId))
        {
            // Read by the FeedTigerOne and FeedTigerTwo stages.
            m_bSuccessfulSelection = true;

            GESTUREDISPLAY.Clear();
            m_QueuedThrows.Enqueue(m_Swipes[fingerId].podium);
            m_Swipes[fingerId].podium.GetComponent<PODIUM>().SetHungerHiLightOn(1.0f);
        }
    }

    private bool GetSelectedPodium(Vector2 position, out GameObject podium, bool planeSelection = false)
    {
        Vector2 p;
        if (planeSelection)
        {
            // Uses the screen height of podium 3 when there are more than three tigers, otherwise
            // that of podium 0, as the row to cast through.
            if (m_iNumTigers > 3)
            {
                p = new Vector3(position.x, FRONTENDCONTROLLER.SceneCamera.WorldToScreenPoint(m_Podiums[3].transform.position).y, 0);
            }
            else
            {
                p = new Vector3(position.x, FRONTENDCONTROLLER.SceneCamera.WorldToScreenPoint(m_Podiums[0].transform.position).y, 0);
            }
        }
        else
        {
            p = new Vector3(position.x, position.y, 0);
        }
        
        Ray r = FRONTENDCONTROLLER.SceneCamera.ScreenPointToRay(p);
        
        bool bHit = false;
        for (int i = 0; i < m_Podiums.Length; ++i)
        {
            if (!m_bLimitSelection || m_iTargetPodium == i)
            {
                // Casts up to 100 units against each podium's sphere collider; the first hit in
                // array order wins.
                bHit = m_Podiums[i].GetComponent<SphereCollider>().Raycast(r, out hitInfo, 100.0f);
                if (bHit)
                {
                    podium = m_Podiums[i];
                    return true;
                }
            }
        }

        podium = null;
        return false;
    }

    private void SetupTutorial()
    {
        m_TutorialHelper = GameObject.Find("Prefab_tut_Helper").GetComponent<TUTORIAL_HELPER>();
        // Input is all switched off here; the Pausing stage enables swipes on podium 0 first.
        m_bLimitSelection = true;

        m_bLimitSelection = false;

        m_bSuccessfulSelection = false;
        m_bAllowSwipes = false;
        m_bAllowTaps = false;
        m_iTargetPodium = -1;
        m_bGestureCompleted = false;

        m_eTutorialStage = Stage.Starting;
        
        m_fEndTimer = 3;
        m_fStartTimer = 3;
        m_fFeedTimer = 0.3f;
    }

    /// <summary>
    /// Each stage waits for a timer or an input flag, then updates the helper text, pointer and
    /// gesture hint. It enables input for the next step and sets bIncrementStage, which advances
    /// exactly one stage at the end.
    /// </summary>
    private void UpdateTutorialStage()
    {
        bool bIncrementStage = false;
        bool bTimerExpired = false;

        // Height of the helper pointer above a podium's position.
        float fHeight = 2.2f;

        switch(m_eTutorialStage)
        {
            case Stage.Starting:
                m_fStartTimer -= Time.deltaTime;
                bTimerExpired = m_fStartTimer <= 0;

                if (bTimerExpired)
                {
                    m_TutorialHelper.SetText("You can PRESS MENU to pause,\nrestart, or exit a game.", 0.5f);
                    m_TutorialHelper.ClearHelper(0.5f);

                    bIncrementStage = true;
                    m_fStartTimer = 5;
                }
            break;

            case Stage.Pausing:
                m_fStartTimer -= Time.deltaTime;
                bTimerExpired = m_fStartTimer <= 0;
                
                if (bTimerExpired)
                {
                    m_TutorialHelper.SetText("Swipe up on the podium to\nthrow a steak", 0.5f);
                    m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Swipe, 0.5f);

                    m_TutorialHelper.SetPointer(m_Podiums[0].transform.position + Vector3.up * fHeight , 0.5f);
                    m_iTargetPodium = 0;
                   

                    m_bAllowTaps = false;
                    // Only podium 0 can be swiped, because m_iTargetPodium is 0.
                    m_bLimitSelection = true;
                    m_bAllowSwipes = true;

                    bIncrementStage = true;
                }
                break;

            case Stage.FeedTigerOne:
                {
                    bool bValidSelection = m_bSuccessfulSelection;

                    if (bValidSelection)
                    {
                        m_TutorialHelper.SetText(string.Empty, 0.5f);
                        m_TutorialHelper.ClearHelper(0.5f);
                        m_bSuccessfulSelection = false;
                        m_bAllowSwipes = false;

                        bIncrementStage = true;
                        
                        // Gives the thrown steak 3 seconds before the second prompt.
                        m_fFeedTimer = 3;
                    }
                }
                break;

            case Stage.FadeToTwo:
                {
                    m_fFeedTimer -= Time.deltaTime;

                    bTimerExpired = m_fFeedTimer <= 0;
                    if (bTimerExpired)
                    {
                        m_TutorialHelper.SetPointer(m_Podiums[1].transform.position + Vector3.up * fHeight, 0.5f);
                        m_TutorialHelper.SetText("More fed Tigers means more points", 0.5f);
                        m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Swipe, 0.5f);

                        m_iTargetPodium = 1;
                        m_bSuccessfulSelection = false;
                        m_bAllowSwipes = true;

                        bIncrementStage = true;
                    }
                }
                break;

            case Stage.FeedTigerTwo:
                {
                    bool bValidSelection = m_bSuccessfulSelection;

                    if (bValidSelection)
                    {
                        m_TutorialHelper.SetText(string.Empty, 0.5f);
                        m_TutorialHelper.ClearHelper(0.5f);

                        m_fFeedTimer = 3;
                        m_bSuccessfulSelection = false;
                        m_bAllowSwipes = false;

                        bIncrementStage = true;
                    }
                }
                break;

            case Stage.FadeToOne:
                {
                    m_fFeedTimer -= Time.deltaTime;

                    // Also waits until podium 0 reports a tiger on it, since the next step taps
                    // that tiger.
                    bTimerExpired = m_fFeedTimer <= 0 && m_Podiums[0].GetComponent<PODIUM>().HasTigerOn();
                    if (bTimerExpired)
                    {
                        m_TutorialHelper.SetText("Tap on a waiting tiger\nto select it", 0.5f);
                        m_TutorialHelper.SetPointer(m_Podiums[0].transform.position + Vector3.up * fHeight, 0.5f);
                        m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Tap, 0.5f);

                        m_iTargetPodium = 0;
                        m_bSuccessfulSelection = false;
                        m_bAllowTaps = true;

                        bIncrementStage = true;
                    }
                }
                break;

            case Stage.SelectTigerOne:
                {
                    bool bValidSelection = m_bSuccessfulSelection;

                    if (bValidSelection)
                    {
                        m_TutorialHelper.ClearHelper(0.5f);
                        m_TutorialHelper.SetText(string.Empty, 0.5f);

                        m_bSuccessfulSelection = false;
                        m_iTargetPodium = -1;

                        // Starts the 0.6 s delay that both FadeToTrickOne and Update's deferred
                        // gesture start wait on.
                        m_fSelectionTimer = 0.6f;

                        m_bAllowTaps = false;

                        bIncrementStage = true;
                    }
                }
                break;

            case Stage.FadeToTrickOne:
                {
                    m_fSelectionTimer -= Time.deltaTime;

                    bTimerExpired = m_fSelectionTimer <= 0;
                    if (bTimerExpired)
                    {
                        m_TutorialHelper.ClearHelper(0.5f);

                        m_TutorialHelper.SetText("Follow the gesture with your finger\nto perform a trick", 0.5f);
                        m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Gesture, 0.5f);

                        bIncrementStage = true;
                    }
                }
                break;

            case Stage.TigerOneDoTrick:
                {
                    // Set in Update when the gesture for the trick podium completes.
                    bool bTrickCompleted = m_bGestureCompleted;

                    if (bTrickCompleted)
                    {
                        m_TutorialHelper.ClearHelper(0.5f);
                        m_TutorialHelper.SetText(string.Empty, 0.5f);

                        m_bGestureCompleted = false;
                        m_fSelectionTimer = 3;

                        bIncrementStage = true;
                    }
                }
                break;

            case Stage.FadeToTapTwo:
                {
                    m_fSelectionTimer -= Time.deltaTime;

                    bTimerExpired = m_fSelectionTimer <= 0;
                    if (bTimerExpired)
                    {
                        m_TutorialHelper.SetText("Tap on the next waiting Tiger", 0.5f);
                        m_TutorialHelper.SetPointer(m_Podiums[1].transform.position + Vector3.up * fHeight, 0.5f);
                        m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Tap, 0.5f);

                        m_bAllowTaps = true;
                        m_iTargetPodium = 1;
                        m_bSuccessfulSelection = false;

                        // This value is not read in SelectTigerTwo; the stage sets 0.6 again once
                        // the second tap succeeds.
                        m_fSelectionTimer = 0.6f;
                        bIncrementStage = true;
                    }
                }
                break;

            case Stage.SelectTigerTwo:
                {

                    bool bValidSelection = m_bSuccessfulSelection;

                    if (bValidSelection)
                    {
                        m_TutorialHelper.ClearHelper(0.5f);
                        m_TutorialHelper.SetText(string.Empty, 0.5f);

                        m_bSuccessfulSelection = false;
                        m_bAllowTaps = false;
                        m_iTargetPodium = -1;

                        m_fSelectionTimer = 0.6f;

                        bIncrementStage = true;
                    }
                }
                break;

            case Stage.FadeToTrickTwo:
                {
                    m_fSelectionTimer -= Time.deltaTime;

                    bTimerExpired = m_fSelectionTimer <= 0;
                    if (bTimerExpired)
                    {
                        m_TutorialHelper.ClearHelper(0.5f);

                        m_TutorialHelper.SetText("Follow the gesture with your finger", 0.5f);
                        m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Gesture, 0.1f);

                        bIncrementStage = true;
                    }
                }
                break;

            case Stage.TigerTwoDoTrick:
                {
                    bool bTrickCompleted = m_bGestureCompleted;

                    if (bTrickCompleted)
                    {
                        // finish
                        m_TutorialHelper.ClearHelper(0.5f);
                        m_TutorialHelper.SetText(string.Empty, 2.0f);

                        m_bGestureCompleted = false;
                        m_fEndTimer = 3;

                        bIncrementStage = true;
                    }
                }

                break;

            // Shows "Tutorial Complete", then moves past the last stage, where the default branch
            // waits another 3 seconds and calls PERSISTANTCONTROL.CancelGame.
            case Stage.Finishing:
                m_fEndTimer -= Time.deltaTime;
                bTimerExpired = m_fEndTimer <= 0;

                if(bTimerExpired)
                {
                    m_TutorialHelper.ClearHelper(0.5f);
                    m_TutorialHelper.SetText("Tutorial Complete", 0.5f);

                    m_fEndTimer = 3;

                    bIncrementStage = true;
                }
                break;

            default:
                m_fEndTimer -= Time.deltaTime;
                if(m_fEndTimer <= 0)
                {
                    PERSISTANTCONTROL.CancelGame();
                }
                break;
        }


        if (bIncrementStage)
        {
            m_eTutorialStage += 1;
        }
    }
}
