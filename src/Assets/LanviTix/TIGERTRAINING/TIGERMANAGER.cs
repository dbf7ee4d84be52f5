/*
 * Runs one tiger-training round. Start reads the level and difficulty, spawns podium prefabs at
 * the placeholder set that matches the tiger count, and registers touch-drag callbacks; level
 * 10000 swaps in the tutorial manager instead. Each frame, Update counts down the timer, refreshes
 * the HUD, and writes the result once the time has run out and a two-second grace period has
 * passed. A tap selects a podium whose tiger is idle and arms gesture detection for the current
 * trick; when the gesture completes, the tiger performs the trick and the trick list advances
 * cyclically. Upward swipes from podiums queue treat throws, which the trainer carries out one per
 * frame while it can throw meat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TIGERMANAGER : MonoBehaviour 
{
	[System.Serializable]
	public enum TIGERTRICKS
	{
		FACEPAWS=0,
		PLAYDEAD,
		JUMPHOP,
		BACKFLIP,
		WAVE,
		HANDSTAND,
		CLAP,
		BEG,
		GECKO,
		ZEN,
	};
	
	public GameObject m_TigerPodiumPrefab;
	public float PodiumBezierHeight=1.0f;
	public float CatchBezierHeight=0.5f;
	/// <summary>
	/// Passed to TIGER.GiveTreat for each thrown treat and copied into the tutorial component.
	/// </summary>
	public float TreatCatchDelay;
	
	public int m_iLevel=1;
	private GameObject m_Reticule; 
	public GameObject[] m_Podiums;
	private GameObject m_Trainer;
	private GameObject m_TrickSpotlight;
	private GameObject m_SpotlightDown;
	private GameObject m_HoverPodium;
	private GameObject m_TrickPodium;
	//Temporary Stuff
	public DIFFICULTY m_iDifficulty;

	//Level Details
	private GameObject LevelsPrefab;
	private TIGERTRAINING_LEVEL[] LevelLookUp;
	public TRICK_DETAIL[] m_TrickList;

	private int m_iNumTigers;
	/// <summary>
	/// Index into m_TrickList of the trick requested next; it wraps with modulo, so the tricks
	/// repeat in list order.
	/// </summary>
	private int m_CurrentTrick = 0;
	
	//Game Vars
	private bool m_bAllowTimer;
	/// <summary>
	/// Seconds remaining; Update refills it every frame while debugging is on or the timer is
	/// disallowed, so it cannot run out then.
	/// </summary>
	private float m_fTimer;
	private float m_fLevelTime;
	/// <summary>
	/// Grace period that only starts counting down after m_fTimer reaches zero.
	/// </summary>
	private float m_fEndGameTimer = 2.0f;
	/// <summary>
	/// Last whole-second value; comparing against it makes each countdown sound play once per
	/// change of second.
	/// </summary>
	private int m_iTimePrev = 0;
	private uint m_iScore = 0;
	private bool m_bEndGame = false;
	private bool m_bFinishedGame = false;
	private TIGERTRAININGRESULT m_GameResult;

	//Debug
	public bool bAllowDebugging = false;
	/// <summary>
	/// Podiums swiped toward that are waiting for the trainer's throw; a tap on a podium empties
	/// it.
	/// </summary>
	private Queue<GameObject> m_QueuedThrows;
	/// <summary>
	/// Selected podiums whose gesture completed while their tiger was not waiting; the head is
	/// retried each frame.
	/// </summary>
	private Queue<GameObject> m_QueuedTricks;

	public Color debugCol;
	public TextAnchor debugTA;
	public Font debugFont = null;

	private RaycastHit hitInfo = new RaycastHit();
	/// <summary>
	/// Active swipes keyed by touch id.
	/// </summary>
	private Dictionary<int, Swipe> m_Swipes = new Dictionary<int, Swipe>();
	
	// Use this for initialization
	void Start() 
	{
		m_iLevel = PERSISTANTCONTROL.GetGameLevel();

		// Level 10000 marks the tutorial: the tutorial component replaces this one and the rest of
		// setup is skipped.
		if (m_iLevel == 10000)
		{
			SwitchToTutorial();
			TUTORIAL_SWITCH.TutorialActive = true;
			return;
		}
		else
			TUTORIAL_SWITCH.TutorialActive = false;

		m_iDifficulty = PERSISTANTCONTROL.GetGameDifficulty();
		GESTUREGUIDECONTROLLER.m_HideOnMinimise = (m_iDifficulty == DIFFICULTY.HARD);

		LevelsPrefab = GameObject.FindGameObjectWithTag("LevelDetails");
		LevelLookUp = LevelsPrefab.GetComponent<TIGERTRAINING_LEVELS>().m_LevelLookUp;
		// Persisted levels start at 1 while LevelLookUp starts at 0; the per-level arrays are
		// indexed by the difficulty enum value.
		m_TrickList = LevelLookUp[m_iLevel-1].TrickDetails[(int)m_iDifficulty].Details;
		m_fLevelTime = LevelLookUp[m_iLevel-1].SecondsPerLevel[(int)m_iDifficulty];
		
		m_iNumTigers = LevelLookUp[m_iLevel-1].NumberTigers[(int)m_iDifficulty];
		
		//From here we can now spawn the tigers.
		//It will be necessary to spawn in some tigers
		GameObject oPlaceHolder;

		// The placeholder group is named by tiger count, e.g. "3_Tiger"; each child gives one
		// podium's position and rotation.
		oPlaceHolder = GameObject.Find("_PodiumPositions").transform.FindChild(m_iNumTigers + "_Tiger").gameObject;;
		for (int i = 0; i < oPlaceHolder.transform.GetChildCount(); i++)
		{
			GameObject temp = oPlaceHolder.transform.GetChild(i).gameObject;
			Instantiate(m_TigerPodiumPrefab,temp.transform.position, temp.transform.rotation);
		}

		m_Reticule = GameObject.FindGameObjectWithTag("Reticule");
		// Looked up after instantiation so the podiums just spawned are included.
		m_Podiums = GameObject.FindGameObjectsWithTag("Podium");
		m_Trainer = GameObject.FindGameObjectWithTag("TIGERTRAINER");
		m_TrickPodium = null;
		
		// Set up dynamic variables to default values.
		m_bAllowTimer = true;
		m_fTimer = m_fLevelTime;
		m_iTimePrev = 0;
		m_iScore = 0;
		m_bEndGame = false;
		m_fEndGameTimer = 2.0f;
		m_GameResult = (TIGERTRAININGRESULT)LADATABASE.AllocGameResult(GAMETYPE.GAME_TIGERTRAINING);

		m_QueuedThrows = new Queue<GameObject>();
		m_QueuedTricks = new Queue<GameObject>();


		TOUCHINPUT.RegisterDragCallbacks(StartThrow, ContinueThrow, EndThrow);
		AUDIOPLAYER.PlayMusic(AUDIOPLAYER.MUSICTYPE.TIGERTRAINING_MUSIC);
	}

	void OnDestroy()
	{
		TOUCHINPUT.UnRegisterDragCallbacks(StartThrow, ContinueThrow, EndThrow);
	}

	// Update is called once per frame
	void Update() 
	{
		// if finished but not closed results
		if (m_bEndGame && !m_bFinishedGame)
		{
			// should set up results here
			m_GameResult.Difficulty = PERSISTANTCONTROL.GetGameDifficulty();
			m_GameResult.Level = PERSISTANTCONTROL.GetGameLevel();
			m_GameResult.TotalScore = m_iScore;
			
			// Because m_bEndGame stays true, m_bFinishedGame stops the result from being submitted
			// again on later frames.
			PERSISTANTCONTROL.SetGameEndScore(m_GameResult);
			PERSISTANTCONTROL.FinishedGame();

			m_bFinishedGame = true;
		}


		if(bAllowDebugging)
		{
			m_fTimer = m_fLevelTime;
		}
		else if (!m_bAllowTimer)
		{
			m_fTimer = m_fLevelTime;
		}
		m_fTimer -= Time.deltaTime;

		float timer = m_fTimer;
		if (timer <= 0)
			timer = 0;
		
		// Rounds to the nearest second: 5.4 shows 5, 5.6 shows 6.
		int inttimer = (int)(timer + 0.5f);
		if (m_iTimePrev != inttimer)
		{
			// Beeps on 6 down to 2 and plays the end sound on 1, each delayed by one second; 0
			// plays nothing.
			if (inttimer<=6)
			{
				if (inttimer>1)
				    AUDIOPLAYER.PlayDelayedSound(AUDIOPLAYER.SOUNDTYPE.TIMER_BEEP, 1.0f);
				else if (inttimer>0)
					AUDIOPLAYER.PlayDelayedSound(AUDIOPLAYER.SOUNDTYPE.TIMER_END, 1.0f);
			}
		}
		m_iTimePrev = inttimer;


		int minutes = inttimer / 60;
		// E.g. 75 gives 1 and 15, shown "1:15"; 65 shows "1:05".
		int seconds = inttimer - minutes * 60;

		GameObject.Find("HUD_Timer").GetComponent<TextMesh>().text = minutes + ((seconds < 10) ? ":0" : ":") + seconds;
		GameObject.Find("HUD_Score").GetComponent<TextMesh>().text = ""+m_iScore;
		// One plus 0.25 per tiger beyond the first, capped at five extra: 3 tigers show 1.5x, 7
		// show 2.25x.
		GameObject.Find("HUD_Modifier").GetComponent<TextMesh>().text = ""+(1.0f+(Mathf.Clamp(NumTigersOnPodiums()-1, 0, 5)*0.25f))+"x";

		
		if (m_fTimer <= 0.0f)
		{
			m_fEndGameTimer -= Time.deltaTime;
		}
		
		// The round ends two seconds after the displayed time reaches 0; after that Update only
		// keeps the HUD current.
		if (m_fEndGameTimer <= 0.0f)
		{
			m_bEndGame = true;
		}
		
		if (m_bEndGame)
		{
			return;
		}


		Vector2 tapPosition;

		//Selecting the Trick Dock
		if(Time.timeScale == 1 && TOUCHINPUT.HasFrameTap(out tapPosition))
		{
			GameObject SelectedPodium;
			if(GetSelectedPodium(tapPosition,out SelectedPodium,true))
			{
				// Re-tapping the selected podium keeps the selection, but it still clears the
				// throw queue below.
				if(m_TrickPodium == null || m_TrickPodium != SelectedPodium)
				{
					//Turn off hover on the other one
					if(m_TrickPodium)
					{
						m_TrickPodium.GetComponent<PODIUM>().OnUnHover();
					}

					//Turn on hover on this one
					if(SelectedPodium.GetComponent<PODIUM>().HasTigerOn() && !SelectedPodium.GetComponent<PODIUM>().PerformingTrick())
					{
						GESTUREDISPLAY.Clear();
						GESTURES.SetupDetection((int)m_TrickList[m_CurrentTrick].RequiredMovement);
						JOHNDOECONTROLLER.AnimateIn((int)m_TrickList[m_CurrentTrick].RequiredMovement,true);

						m_TrickPodium = SelectedPodium;
						m_TrickPodium.GetComponent<PODIUM>().OnHover();
					}
				}

				// A tap on a podium cancels all pending throws and turns off their highlights.
				while(m_QueuedThrows.Count > 0)
				{
					m_QueuedThrows.Dequeue().GetComponent<PODIUM>().SetHungerHiLightOn(0.0f);
				}
			}
		}

		//Perform Tricks
		if(m_TrickPodium != null)
		{
			if(GESTURES.IsComplete((int)m_TrickList[m_CurrentTrick].RequiredMovement))
			{
				TIGER t = m_TrickPodium.GetComponent<PODIUM>().GetTiger();
				if(t.IsWaitingForTrick())
				{
					// StuntType is an offset from TRICK_FIRST that picks the tiger's sequence;
					// clearing the selection means the next trick needs a new tap.
					m_TrickPodium.GetComponent<PODIUM>().GetTiger().PerformTrick(TIGER.TIGERSEQUENCES.TRICK_FIRST+m_TrickList[m_CurrentTrick].StuntType, m_TrickList[m_CurrentTrick].ScoreOnSuccess);
					m_Trainer.GetComponent<TIGERTRAINER>().DoWhip();
					m_CurrentTrick = (m_CurrentTrick+1)%m_TrickList.Length;
					m_TrickPodium = null;
				}
				else
				{
					// While the gesture stays complete and the tiger is not waiting, the podium
					// can be enqueued again on successive frames.
					m_QueuedTricks.Enqueue(m_TrickPodium);
				}
			}
			// handle queued tricks
			if (m_QueuedTricks.Count > 0)
			{
				// Destroyed podiums compare equal to null in Unity and are dropped.
				if (m_QueuedTricks.Peek() == null)
				{
					m_QueuedTricks.Dequeue();
				}
				else if (m_QueuedTricks.Peek() == m_TrickPodium)
				{
					TIGER t = m_QueuedTricks.Peek().GetComponent<PODIUM>().GetTiger();
					if(t.IsWaitingForTrick())
					{
						m_TrickPodium.GetComponent<PODIUM>().GetTiger().PerformTrick(TIGER.TIGERSEQUENCES.TRICK_FIRST+m_TrickList[m_CurrentTrick].StuntType, m_TrickList[m_CurrentTrick].ScoreOnSuccess);
						m_Trainer.GetComponent<TIGERTRAINER>().DoWhip();
						m_CurrentTrick = (m_CurrentTrick+1)%m_TrickList.Length;
						m_TrickPodium = null;
					}
				}
				else
				{
					m_QueuedTricks.Dequeue();
				}
			}
		}
		// empty tricks so can use it next time
		else
		{
			// With no selection, leftover queued tricks are discarded.
			while(m_QueuedTricks.Count > 0)
			{
				m_QueuedTricks.Dequeue();
			}
		}
		
		//Use Treats on Hungry Tigers
		if(m_Trainer.GetComponent<TIGERTRAINER>().CanThrowMeat() && m_QueuedThrows.Count > 0)
		{
			GameObject SelectedPodium = m_QueuedThrows.Dequeue();
			PODIUM TrPodium = SelectedPodium.GetComponent<PODIUM>();
			// The throw is removed from the queue even when the podium is not ready, so it is
			// lost.
			if(TrPodium.ReadyForTreat())
			{
				TIGER target = TrPodium.GetTiger();
				target.GiveTreat(TreatCatchDelay);
				//The Tiger won't be on the podium if its squeaker is gone
				if(TrPodium.HasTigerOn())
				{
					m_Trainer.GetComponent<TIGERTRAINER>().DoMeatThrow(TrPodium.GetMeatCatchDummy(),CatchBezierHeight);
				}
				else
				{
					m_Trainer.GetComponent<TIGERTRAINER>().DoMeatThrow(TrPodium.GetMeatLandDummy(),PodiumBezierHeight);
				}
				
			}
			else
			{
				//Tiger makes their displeased noise!?
			}
		}
	}

	/// <summary>
	/// Adds the trick's score to the running HUD score and to the stored result, and counts the
	/// trick.
	/// </summary>
	public void OnTrickComplete(int Score)
	{
		m_iScore += (uint)Score;
		m_GameResult.TrickScore += Score;
		m_GameResult.NumTricksPerformed++;
	}

	/// <summary>
	/// Podiums that were destroyed are skipped.
	/// </summary>
	public int NumTigersOnPodiums()
	{
		int counter = 0;
		foreach (GameObject p in m_Podiums)
		{
			if (p != null && p.GetComponent<PODIUM>().HasTigerOn())
				counter++;
		}

		return counter;
	}
	
	bool StartThrow(int id, Vector2 pos)
	{
		GameObject SelectedPodium;
		// A swipe is recorded only if the touch hits a podium using plane selection; the return
		// value says whether it was recorded.
		if(Time.timeScale == 1 && GetSelectedPodium(pos,out SelectedPodium,true))
		{
			Swipe newSwipe = new Swipe(SelectedPodium,pos,pos);
			// A reused touch id replaces its previous swipe.
			if (m_Swipes.ContainsKey(id))
			{
				m_Swipes[id] = newSwipe;
			}
			else
			{
				m_Swipes.Add(id,newSwipe);
			}

			return true;
		}
		return false;
	}
	
	bool ContinueThrow(int fingerId, Vector2 pos)
	{
		if (m_Swipes.ContainsKey(fingerId))
		{
			Swipe s = m_Swipes[fingerId];
			// Accepts only moves that stay above the start and do not drop back below the last
			// point; Swipe is a class, so updating s changes the stored entry.
			if (s.startPos.y < pos.y && s.currentPos.y <= pos.y)
			{
				s.currentPos = pos;
				return true;
			}
		}
		return false;
	}
	
	void EndThrow(int fingerId, Vector2 pos)
	{
		// Any swipe recorded for this id queues a throw, whatever the final position.
		if (m_Swipes.ContainsKey(fingerId))
		{
			GESTUREDISPLAY.Clear(); 
			m_QueuedThrows.Enqueue( m_Swipes[fingerId].podium);
			m_Swipes[fingerId].podium.GetComponent<PODIUM>().SetHungerHiLightOn(1.0f);
		}
	}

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

	bool GetSelectedPodium(Vector2 position, out GameObject podium, bool planeSelection=false)
	{
		Vector2 screenPosition;
		Ray ray;
		if (planeSelection)
		{
			// Plane selection keeps the tap's x and takes y from a reference podium's screen
			// height, so only horizontal position matters; podium 3 is used above three tigers,
			// podium 0 otherwise.
			if (m_iNumTigers > 3)
			{
				//4_Tiger
				screenPosition = new Vector3(position.x, FRONTENDCONTROLLER.SceneCamera.WorldToScreenPoint(m_Podiums[3].transform.position).y, 0.0f);
			}
			else
			{
				//1_Tiger
				screenPosition = new Vector3(position.x, FRONTENDCONTROLLER.SceneCamera.WorldToScreenPoint(m_Podiums[0].transform.position).y, 0.0f);
			}
		}
		else
		{
			screenPosition = new Vector3(position.x, position.y, 0.0f);
		}
		ray = FRONTENDCONTROLLER.SceneCamera.ScreenPointToRay(screenPosition);
		
		bool hit = false;
		
		foreach (GameObject p in m_Podiums)
		{
			// Each podium's sphere collider is tested out to 100 units; the first hit in array
			// order wins.
			hit = p.GetComponent<SphereCollider>().Raycast(ray, out hitInfo, 100);
			if (hit)
			{
				podium = p;
				return true;
			}
		}
		
		podium = null;
		return false;
	}

	void SwitchToTutorial()
	{
		// The inspector settings are copied to the tutorial component before this component is
		// destroyed immediately.
		TIGERMANAGER_TUTORIAL tut = gameObject.AddComponent<TIGERMANAGER_TUTORIAL>();
		tut.m_TigerPodiumPrefab = m_TigerPodiumPrefab;
		tut.TreatCatchDelay = TreatCatchDelay;
		tut.PodiumBezierHeight = PodiumBezierHeight;
		tut.CatchBezierHeight = CatchBezierHeight;

		DestroyImmediate(this);
	}

}
