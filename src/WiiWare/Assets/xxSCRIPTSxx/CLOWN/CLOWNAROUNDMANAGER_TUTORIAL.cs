/*
 * Runs a tutorial round of the pie-throwing clown game. Start reads level 1 easy data from a
 * tagged level object, builds tables of spawn positions, spawn rotations and hit-area points, and
 * registers touch drag callbacks that OnDestroy removes again. Each frame Update advances a staged
 * tutorial that first enables throwing, then spawns a walker clown every five seconds, first at a
 * foreground position and later at a background one, moving on once more than three hits are
 * counted at each. An upward swipe ends in a pie throw, and the static OnHitTarget adds the points
 * for each hit through the instance that Awake stores in sm_This.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CLOWNAROUNDMANAGER_TUTORIAL : MonoBehaviour
{
	public enum CA_SPAWNPOS
	{
		GROUND_1,
		GROUND_2,
		GROUND_3,
		UNICYCLE,
		TRAPEZE,
	}

    public GameObject ScorePrefab;
    public GameObject TriggerPrefab;
    public GameObject ClownRunnerPrefab;
    public GameObject ClownWalkerPrefab;
    public Transform Layer1_L;
    public Transform Layer2_L;
    public Transform Layer3_L;
    public Transform Layer1_R;
    public Transform Layer2_R;
    public Transform Layer3_R;
    /// <summary>
    /// Set in Awake and read by the static OnHitTarget, which does nothing while this is still
    /// null.
    /// </summary>
    private static CLOWNAROUNDMANAGER_TUTORIAL sm_This = null;

    public CLOWNAROUNDMANAGER_TUTORIAL()
	{}

	#region Attributes
	// game variables
	private CLOWNTHROWER m_ClownThrower;
	private CLOWNTARGET UniCycleWire;
    private CLOWNTARGET TrapezeSwing;
	private CLOWNAROUND_LEVELS Levelling;
	private TextMesh m_Score;
	private TextMesh m_Targets;
	private TextMesh m_Pies;
	private DIFFICULTY m_iDifficulty;
	private int m_iLevel = 1;

	// level spawning details
	private CLOWNAROUNDSPAWN[] m_LevelSpawns;
	private int m_iNumSpawned;
	private int m_iCurrentSpawn;
	private uint m_iScore;
	private int m_iNumPies;
	private int m_iLevelPies;
	private float m_fEndGameTimer = 2.0f;

	// game state variables
	private bool m_bEndGame;
	private bool m_bFinishedGame;
	private float m_fTimer;
	public bool bAllowDebugging;

	// cached spawning stuff
	private CA_TARGET.STARTPOS m_sSpawnPosition;
	private bool m_bSpawningActive;
	/// <summary>
	/// Acts as the clown limit for both the HUD counter and the end-of-game check, so with 999 the
	/// HUD starts at 999 and counts down as clowns leave.
	/// </summary>
	private int m_iHardCodedMaxClowns = 999;

     // position mapping to spawn objects
    private Dictionary<CA_TARGET.STARTPOS, Vector3> m_StartVectors = new Dictionary<CA_TARGET.STARTPOS, Vector3>();
    private Dictionary<CA_TARGET.STARTPOS, Quaternion> m_StartQuaternions = new Dictionary<CA_TARGET.STARTPOS, Quaternion>(); 
    private Dictionary<CA_TARGET.HITAREA, int> m_HitAreaScoring = new Dictionary<CA_TARGET.HITAREA, int>();

    // target arrays, 5 types of queues
    private Dictionary<CA_SPAWNPOS, Queue<CLOWNAROUNDSPAWN>> m_TargetQueues = new Dictionary<CA_SPAWNPOS, Queue<CLOWNAROUNDSPAWN>>();

	// cached spawning 
	private float m_fClownSpawnCountdown = 3.00f;

	// used to calculate slider intensity
	private Vector2 m_xAxis = Vector2.right;
	/// <summary>
	/// Computed once when the component is created; multiplying a pixel coordinate by these maps it
	/// into 0-1, e.g. x = 640 on a 1280-wide screen gives 0.5.
	/// </summary>
	private float m_InvWidth = 1.0f / Screen.width;
	private float m_InvHeight = 1.0f / Screen.height;
	private float m_InvPI = 1.0f / Mathf.PI;

	// touch input 
	private bool bDragging;

	// slider
	private static Vector2 m_StartPos = new Vector2(0.0f, 0.0f);
	private static Vector2 m_CurrentPos = new Vector2 (0.0f, 0.0f);

	// for tutorial
	private int m_iNumPiesThrown;
	/// <summary>
	/// Shared by two stages: 3 seconds before the first message, then reset to 5 for the Pausing
	/// wait.
	/// </summary>
	private float m_fStartDelay = 3.0f;
	private float m_fEndDelay = 5.0f;
	private Stage m_eTutorialStage;
	private TUTORIAL_HELPER m_TutorialHelper;

	private bool m_bAllowThrowing;
	
	/// <summary>
	/// The order matters because UpdateTutorialStage advances by adding one; Num falls to the
	/// default case, which ends the tutorial.
	/// </summary>
	enum Stage
	{
		Starting,
		Pausing,
		SwipeUp,
		HitForeGroundClown,
		HitBackGroundClown,

		Num,
	}

	// for stage changes
	private float m_fBackgroundStageTimeDelay;

	// for calculating when we have hit the background clowns
	private static int m_iNumForeGroundWalkersHit = 0;
	private static int m_iNumBackGroundWalkersHit = 0;
	#endregion Attributes

	#region Unity
	void Awake()
	{
		sm_This = this;
        // Gives CLOWNTARGET a static route back to this manager.
        CLOWNTARGET.m_TutorialManager = this;
    }
		
	// Use this for initialization
	void Start () 
	{
		// setup level variables
		m_iLevel = 1;
		m_iDifficulty = DIFFICULTY.EASY;
		// Needs an object tagged LevelDetails that carries CLOWNAROUND_LEVELS, or GetComponent is
		// called on null.
		Levelling = GameObject.FindGameObjectWithTag("LevelDetails").GetComponent<CLOWNAROUND_LEVELS>();
		// Levels are 1-based, so level 1 reads entry 0; the difficulty enum value indexes the
		// per-difficulty arrays.
		m_iLevelPies = Levelling.m_LevelLookUp[m_iLevel - 1].m_LevelNumPies[(int)m_iDifficulty];
		m_LevelSpawns = Levelling.m_LevelLookUp[m_iLevel - 1].m_Spawns[(int)m_iDifficulty].Details;	
		m_iCurrentSpawn = 0;
		m_fTimer = 0.0f;

		// setup target arrays
		m_TargetQueues[CA_SPAWNPOS.GROUND_1] = new Queue<CLOWNAROUNDSPAWN>(); 
		m_TargetQueues[CA_SPAWNPOS.GROUND_2] = new Queue<CLOWNAROUNDSPAWN>();
		m_TargetQueues[CA_SPAWNPOS.GROUND_3] = new Queue<CLOWNAROUNDSPAWN>();
		m_TargetQueues[CA_SPAWNPOS.UNICYCLE] = new Queue<CLOWNAROUNDSPAWN>();
		m_TargetQueues[CA_SPAWNPOS.TRAPEZE] = new Queue<CLOWNAROUNDSPAWN>();

		// get reference to header because gravity changes and grabbing pie ability
		m_ClownThrower = GameObject.FindGameObjectWithTag("Player").GetComponent<CLOWNTHROWER>();
        UniCycleWire = GameObject.FindGameObjectWithTag("UniCycleWire").GetComponent<CLOWNTARGET>();
        TrapezeSwing = GameObject.FindGameObjectWithTag("ClownTrapeze").GetComponent<CLOWNTARGET>();

        // get hud
        m_Score = GameObject.Find("HUD_Score").GetComponent<TextMesh>();
        m_Targets = GameObject.Find("HUD_ClownCount").GetComponent<TextMesh>();
        m_Pies = GameObject.Find("HUD_Counter").GetComponent<TextMesh>();

		// setup game
		m_iScore = 0;
		m_iNumPies = 2000;

        // calculate the start transforms for spawning
        m_StartVectors.Add(CA_TARGET.STARTPOS.LEFT_LAYER1, new Vector3(Layer1_L.position.x, 0, Layer1_L.position.z));
        m_StartVectors.Add(CA_TARGET.STARTPOS.LEFT_LAYER2, new Vector3(Layer2_L.position.x, 0, Layer2_L.position.z));
        m_StartVectors.Add(CA_TARGET.STARTPOS.LEFT_LAYER3, new Vector3(Layer3_L.position.x, 0, Layer3_L.position.z));

        m_StartVectors.Add(CA_TARGET.STARTPOS.RIGHT_LAYER1, new Vector3(Layer1_R.position.x, 0, Layer1_R.position.z));
        m_StartVectors.Add(CA_TARGET.STARTPOS.RIGHT_LAYER2, new Vector3(Layer2_R.position.x, 0, Layer2_R.position.z));
        m_StartVectors.Add(CA_TARGET.STARTPOS.RIGHT_LAYER3, new Vector3(Layer3_R.position.x, 0, Layer3_R.position.z));

        // calculate the start rotations for spawning
        Quaternion leftRot = Quaternion.LookRotation(Vector3.left, Vector3.up);
        Quaternion rightRot = Quaternion.LookRotation(Vector3.right, Vector3.up);
        m_StartQuaternions.Add(CA_TARGET.STARTPOS.LEFT_LAYER1, leftRot);
        m_StartQuaternions.Add(CA_TARGET.STARTPOS.LEFT_LAYER2, leftRot);
        m_StartQuaternions.Add(CA_TARGET.STARTPOS.LEFT_LAYER3, leftRot);
        m_StartQuaternions.Add(CA_TARGET.STARTPOS.RIGHT_LAYER1, rightRot);
        m_StartQuaternions.Add(CA_TARGET.STARTPOS.RIGHT_LAYER2, rightRot);
        m_StartQuaternions.Add(CA_TARGET.STARTPOS.RIGHT_LAYER3, rightRot);
        
        // setup hit area scoring for quick reference
        m_HitAreaScoring.Add(CA_TARGET.HITAREA.HEAD, Levelling.HeadPoints);
        m_HitAreaScoring.Add(CA_TARGET.HITAREA.BODY, Levelling.BodyPoints);
        m_HitAreaScoring.Add(CA_TARGET.HITAREA.ARM, Levelling.ArmPoints);
        m_HitAreaScoring.Add(CA_TARGET.HITAREA.LEG, Levelling.LegPoints);
        m_HitAreaScoring.Add(CA_TARGET.HITAREA.FOOT, Levelling.FootPoints);

        // OnDestroy builds new delegates from the same methods; C# delegates on the same method
        // and object compare equal, so those match the ones registered here.
        TOUCHINPUT.RegisterDragCallbacks(
            new TOUCHINPUT.TOUCHDRAGSTART_CALLBACK(StartDrag),
            new TOUCHINPUT.TOUCHDRAGCONTINUE_CALLBACK(ContinueDrag),
            new TOUCHINPUT.TOUCHDRAGEND_CALLBACK(EndDrag));

		// play CA music
		AUDIOPLAYER.PlayMusic(AUDIOPLAYER.MUSICTYPE.CLOWNAROUND_MUSIC);

		SetupTutorial();
	}

    void OnDestroy()
    {
        TOUCHINPUT.UnRegisterDragCallbacks(
            new TOUCHINPUT.TOUCHDRAGSTART_CALLBACK(StartDrag),
            new TOUCHINPUT.TOUCHDRAGCONTINUE_CALLBACK(ContinueDrag),
            new TOUCHINPUT.TOUCHDRAGEND_CALLBACK(EndDrag));
    }
	
	// Update is called once per frame
	void Update () 
	{
		// The tutorial step runs first, so a stage change made this frame affects spawning further
		// down in the same Update.
		UpdateTutorialStage();

		// if the game is done, then record the score handle
		if (m_bEndGame && !m_bFinishedGame)
		{
			GAMERESULT endGameScore = LADATABASE.AllocGameResult(GAMETYPE.GAME_CLOWNINGAROUND);
			endGameScore.Difficulty = PERSISTANTCONTROL.GetGameDifficulty();
			endGameScore.Level = PERSISTANTCONTROL.GetGameLevel();
			endGameScore.TotalScore = m_iScore;
			PERSISTANTCONTROL.SetGameEndScore(endGameScore);
			PERSISTANTCONTROL.FinishedGame();
			m_bFinishedGame = true;
		}
		// restart for debugging
		if (bAllowDebugging)
		{
			// Debugging refills the pies every frame and loops the spawn index back to 0.
			m_iNumPies = 235;
			if (m_iCurrentSpawn >= m_iHardCodedMaxClowns)
			{
				m_iCurrentSpawn = 0;
				m_fTimer = 0.0f;
			}
		}
		
		// update the hud
		m_Targets.text = (m_iHardCodedMaxClowns - m_iNumSpawned).ToString();
		// The end condition must hold for two seconds in a row, because any frame where it fails
		// resets the timer to 2.
		if (m_iNumPies < 1 || m_iNumSpawned >= m_iHardCodedMaxClowns)
		{
			m_fEndGameTimer -= Time.deltaTime;
		}
		else
		{
			m_fEndGameTimer = 2.0f;
		}

		// if we haven't got any pies left, then playout the animation 
		if (m_fEndGameTimer <= 0)
		{
			m_bEndGame = true;
		}
			
		m_Score.text = m_iScore.ToString();
		m_Pies.text = m_iNumPies.ToString() + "x";

		// tutoral spawn
		CLOWNAROUNDSPAWN spawnDetail = new CLOWNAROUNDSPAWN();
		spawnDetail.StartPos = m_sSpawnPosition;
		spawnDetail.Type = CA_TARGETTYPELIST.CLOWN_WALKER;
		if (m_bSpawningActive)
		{
			m_fClownSpawnCountdown -= Time.deltaTime;
			if (m_fClownSpawnCountdown <= 0)  
			{
				CreateClownTarget(spawnDetail);
				m_fClownSpawnCountdown = 5.0f;
			}
		}

	}
	#endregion Unity

	#region Public Implementation
	public bool HasPiesLeft()
	{
		return (m_iNumPies > 0);
	}

	/// <summary>
	/// Marks the spawn as not yet spawned and files it in the queue for its layer; types other than
	/// the four listed go to GROUND_1.
	/// </summary>
	public void QueueClownTarget(CLOWNAROUNDSPAWN spawndetail)
    {
		spawndetail.bSpawned = false;
        CA_SPAWNPOS layer = CA_SPAWNPOS.GROUND_1;
        switch ((CLOWNTARGET.CLOWNTYPE)spawndetail.Type) 
        {
            case CLOWNTARGET.CLOWNTYPE.TRAPEZE:
                layer = CA_SPAWNPOS.TRAPEZE;
                break;
            case CLOWNTARGET.CLOWNTYPE.UNICYCLE:
                layer = CA_SPAWNPOS.UNICYCLE;
                break;
            case CLOWNTARGET.CLOWNTYPE.WALKER:
            case CLOWNTARGET.CLOWNTYPE.RUNNER:
                // The StartPos value modulo 3 picks one of the three ground queues, so two
                // positions whose values differ by 3 share a queue.
                layer = CA_SPAWNPOS.GROUND_1 + ((int)spawndetail.StartPos) % 3;
                break;
            default:
                break;
        }
        m_TargetQueues[layer].Enqueue(spawndetail);
    }
	#endregion Public Implementation

	#region Private Implementation
    private void CreateClownTarget(CLOWNAROUNDSPAWN spawndetail)
    {
		spawndetail.bSpawned = true;
        GameObject clown = null;
        // Type is cast to CLOWNTYPE, so this relies on both enums using the same numeric values.
        switch ((CLOWNTARGET.CLOWNTYPE)spawndetail.Type) 
        {
            case CLOWNTARGET.CLOWNTYPE.WALKER:
                // Walkers and runners are new instances, while unicycle and trapeze clowns reuse
                // the existing scene objects found in Start.
                clown = Instantiate(ClownWalkerPrefab, m_StartVectors[spawndetail.StartPos], m_StartQuaternions[spawndetail.StartPos]) as GameObject;
                break;
            case CLOWNTARGET.CLOWNTYPE.RUNNER:
                clown = Instantiate(ClownRunnerPrefab, m_StartVectors[spawndetail.StartPos], m_StartQuaternions[spawndetail.StartPos]) as GameObject;
                break;
            case CLOWNTARGET.CLOWNTYPE.UNICYCLE:
            {
                UniCycleWire.CreateUniCycleClown(spawndetail.StartPos);
                clown = UniCycleWire.gameObject;
                break;
            }
            case CLOWNTARGET.CLOWNTYPE.TRAPEZE:
                {
                    TrapezeSwing.StartTrapezeClown(spawndetail.StartPos);
                    clown = TrapezeSwing.gameObject;
                    break;
                }
            default:
                break;
        }

        // set up logic on spawned clowns
        if (clown != null)
        {
            // The type and position stored here are what OnTargetExit reads back when the clown
            // leaves.
            clown.GetComponent<CLOWNTARGET>().ClownType = (CLOWNTARGET.CLOWNTYPE)spawndetail.Type;
            clown.GetComponent<CLOWNTARGET>().StartPos = spawndetail.StartPos;
           	switch ((CLOWNTARGET.CLOWNTYPE)spawndetail.Type) 
	        {
		        case CLOWNTARGET.CLOWNTYPE.WALKER:
		        case CLOWNTARGET.CLOWNTYPE.RUNNER:
					// Positions with a value below 3 mirror the clown by flipping its x scale.
					if ((int)spawndetail.StartPos < 3)
					{
						Vector3 scale = Vector3.one;
						scale.x = -1;
						clown.transform.localScale = scale;
					}
		            // A trigger is placed at the same start point and pointed at the clown's Bip01
		            // bone.
		            GameObject trigger = Instantiate(TriggerPrefab, m_StartVectors[spawndetail.StartPos], m_StartQuaternions[spawndetail.StartPos]) as GameObject;
                    trigger.GetComponent<TARGETTRIGGER>().target = FindBip01InHierarchy(clown.transform);
                    break;
                case CLOWNTARGET.CLOWNTYPE.UNICYCLE:
                    GameObject wireTrigger = Instantiate(TriggerPrefab, m_StartVectors[spawndetail.StartPos], m_StartQuaternions[spawndetail.StartPos]) as GameObject;
                    wireTrigger.GetComponent<TARGETTRIGGER>().target = FindBip01InHierarchy(clown.transform);
                    break;
            }
        }
    }
    
    /// <summary>
    /// Depth-first search that checks the node before its children, returns the first transform
    /// named Bip01, and returns null if there is none.
    /// </summary>
    Transform FindBip01InHierarchy(Transform root)
    {
        if (root.name == "Bip01")
            return root;

        int numChildren = root.GetChildCount();
        for (int i = 0; i < numChildren; ++i)
        {
            Transform here = FindBip01InHierarchy(root.GetChild(i));
            if (here != null)
            {
                return here;
            }
        }
        
        return null;
    }
	#endregion Private Implementation

	#region Callbacks
	/// <summary>
	/// Counts each clown that leaves (skipped while debugging); that count drives the HUD remainder
	/// and the end-of-game check in Update.
	/// </summary>
	public void OnTargetExit(CLOWNTARGET target)
	{
		// keep track globally
		CA_SPAWNPOS layer = CA_SPAWNPOS.GROUND_1;
        switch (target.ClownType) 
        {
            case CLOWNTARGET.CLOWNTYPE.TRAPEZE:
				layer = CA_SPAWNPOS.TRAPEZE;
                break;
            case CLOWNTARGET.CLOWNTYPE.UNICYCLE:
                layer = CA_SPAWNPOS.UNICYCLE;
                break;
            case CLOWNTARGET.CLOWNTYPE.WALKER:
            case CLOWNTARGET.CLOWNTYPE.RUNNER:
                layer = CA_SPAWNPOS.GROUND_1 + ((int)target.StartPos) % 3;               
                break;
            default:
                break;
        }
		
		if (!bAllowDebugging)
		{
			m_iNumSpawned++;
		}
	}

	/// <summary>
	/// Static, so clown code can report a hit without holding a reference; does nothing until Awake
	/// has run or after this object is destroyed.
	/// </summary>
	public static void OnHitTarget(CLOWNTARGET.CLOWNTYPE type, CA_TARGET.STARTPOS layer, CA_TARGET.HITAREA hit, Vector3 pos)
	{
		if (sm_This)
		{
			// caluclate scoring
			float fScore = (float)sm_This.m_HitAreaScoring[hit];
			switch (type)
			{
				case CLOWNTARGET.CLOWNTYPE.WALKER:
					// count hits on foreground and background walkers
					if (layer == CA_TARGET.STARTPOS.LEFT_LAYER1)
					{
						m_iNumForeGroundWalkersHit++;
					}
					if (layer == CA_TARGET.STARTPOS.RIGHT_LAYER3)
					{
						m_iNumBackGroundWalkersHit++;
					}


					// Example: a head hit (200) on a walker (1.0) whose layer multiplier is 1.5
					// scores 200 × 1.0 × 1.5 = 300.
					fScore *= sm_This.Levelling.WalkerMultiplier * sm_This.Levelling.LayerMultipliers[(int)layer % 3];
					break;
				case CLOWNTARGET.CLOWNTYPE.RUNNER:
					fScore *= sm_This.Levelling.RunnerMultiplier * sm_This.Levelling.LayerMultipliers[(int)layer % 3];
					break;
				case CLOWNTARGET.CLOWNTYPE.UNICYCLE:
					fScore *= sm_This.Levelling.UnicycleMultiplier;
					break;
				case CLOWNTARGET.CLOWNTYPE.TRAPEZE:
					fScore *= sm_This.Levelling.TrapezeMultiplier;
					break;
			}
			// Rounds half up: 150.5 becomes FloorToInt(151.0) = 151.
			uint iScore = (uint) Mathf.FloorToInt(fScore + 0.5f);
			sm_This.m_iScore += iScore;
			if (sm_This.ScorePrefab != null)
			{
				// spawn a score popup and sort the text 
				GameObject hitscore = Instantiate(sm_This.ScorePrefab) as GameObject;
				hitscore.GetComponentInChildren<SCOREPOPUP>().SetScore(iScore);
				// Projects the hit point to the screen through the scene camera, then back into
				// the GUI camera's world space, so the popup appears over the hit.
				hitscore.GetComponentInChildren<SCOREPOPUP>().SetOrigin(FRONTENDCONTROLLER.GUICamera.ScreenToWorldPoint(FRONTENDCONTROLLER.SceneCamera.WorldToScreenPoint(pos)));
			}
			PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_HITCLOWN);
		}
	}

	// start the drag of the custom slider
	private bool StartDrag(int ID, Vector2 start_pos)
	{
		// Only one drag is tracked at a time, and none while time is scaled (for example when
		// paused).
		if (Time.timeScale == 1.0f && !bDragging)
		{
			bDragging = true;
			// convert from screen space to 0-1 range. 0,0 is bottom left 1,1 is top right
			m_StartPos.x = start_pos.x * m_InvWidth;
			m_StartPos.y = start_pos.y * m_InvHeight;
			return true;
		}
		return false;
	}
	// register the continued drag
	private bool ContinueDrag(int ID, Vector2 curr_pos)
	{
		// convert from screen space to 0-1 range
		Vector2 newpos = new Vector2(curr_pos.x * m_InvWidth, curr_pos.y * m_InvHeight);
		
		// subtract from origin
		newpos -= m_StartPos;
		// Only the direction is kept; the next lines turn it into an angle from the +x axis.
		newpos.Normalize();

		// calculate angle against axis
		float a = Mathf.Acos(Vector2.Dot(newpos, m_xAxis));
		// The angle is 0 to π, so width is 1 for a swipe to the right, 0.5 straight up and 0 to
		// the left.
		float width = 1.0f - (a * m_InvPI);
		
		// Keeps 0.25-0.75 and stretches it to 0-1: straight up gives (0.5 - 0.25) × 2 = 0.5, and
		// 45° up-right gives 1.0.
		width = Mathf.Min(Mathf.Max(width - 0.25f, 0.0f), 0.5f) * 2;
		m_CurrentPos.x = width;
		// The height stays fixed mid-screen while dragging; only the release sets it from the
		// swipe length.
		m_CurrentPos.y = 0.5f;
		
		return true;
	}
	// deregister the end drag
	private void EndDrag(int ID, Vector2 end_pos)
	{
		// convert from screen space to 0-1 range
		Vector2 newpos = new Vector2(end_pos.x * m_InvWidth, end_pos.y * m_InvHeight);

		// get the drag start position
		Vector2 origin = m_StartPos;

		// check if it was on the upper half of the screen
		if (newpos.y > origin.y)
		{
			// subtract from origin
			newpos = newpos - origin;

			// calculate the magnitude
			float m = newpos.magnitude;
			// m cannot be zero here because the end point is strictly above the start.
			newpos = newpos / m;

			// calculate angle against axis
			float a = Mathf.Acos(Vector2.Dot(newpos, m_xAxis));
			float width = 1.0f - (a * m_InvPI);
			
			// Example: a swipe straight up for half the screen height gives m = 0.5, intensity 0.6
			// and y = 0.1 + 0.9 × 0.6 = 0.64.
			float intensity = Mathf.Clamp01(m + 0.1f);
			width = Mathf.Min(Mathf.Max(width - 0.25f, 0.0f), 0.5f) * 2;
			m_CurrentPos.y = Mathf.Lerp(0.1f, 1.0f, intensity);
			m_CurrentPos.x = width;			
			// m_CurrentPos has already been updated when ThrowPie is called; throwing stays off
			// until the Pausing stage ends.
			if (m_iNumPies > 0 && m_bAllowThrowing)
			{
				m_ClownThrower.ThrowPie();
				m_iNumPies--;
				m_iNumPiesThrown++;
			}
		}
		// Cleared for every release, including downward swipes that throw nothing.
		bDragging = false;
	}

	/// <summary>
	/// Scales the stored 0-1 aim back to pixels; in world mode it returns the point one unit along
	/// the scene camera's ray through that pixel.
	/// </summary>
	public static Vector3 GetDragPosition(bool worldSpace = false)
	{
		// retrieve position, so reverse, convert from 0-1 to screenspace, invert the Y and convert back
		Vector3 attemptPos = new Vector3(0.0f, 0.0f, 0.0f);
		// convert from 0-1 to screenspace
		attemptPos.x = m_CurrentPos.x * Screen.width;
		attemptPos.y = m_CurrentPos.y * Screen.height;

		if (worldSpace)
		{
			Ray ray = FRONTENDCONTROLLER.SceneCamera.ScreenPointToRay(new Vector3(attemptPos.x, attemptPos.y, 0.0f));
			Vector3 worldSPACE = ray.origin + ray.direction;
			return worldSPACE;
		}
		else
		{
		return attemptPos;
		}
	}

	private void SetupTutorial()
	{
		// Needs a scene object named Prefab_tut_Helper that carries TUTORIAL_HELPER.
		m_TutorialHelper = GameObject.Find("Prefab_tut_Helper").GetComponent<TUTORIAL_HELPER>();
		m_iNumBackGroundWalkersHit = 0;
		m_iNumForeGroundWalkersHit = 0;
	}
	/// <summary>
	/// Each stage checks its own condition, shows its message and sets bStateChange; the stage
	/// advances at most one step per frame.
	/// </summary>
	private void UpdateTutorialStage()
	{
		bool bStateChange = false;
		bool bCheckForStateChange = false;

		switch(m_eTutorialStage)
		{
			// Pause help
			case Stage.Starting:
			{
				m_fStartDelay -= Time.deltaTime;
				bCheckForStateChange = (m_fStartDelay <= 0);
				if (bCheckForStateChange)
				{
					m_TutorialHelper.SetText("You can PRESS MENU to pause,\nrestart, or exit a game.", 0.5f);
					m_TutorialHelper.ClearHelper(0.5f);
					bStateChange = true;
					m_fStartDelay = 5.0f;
				}
				break;
			}
			// start explaining swipe gesture
			case Stage.Pausing:
			{
				m_fStartDelay -= Time.deltaTime;
				bCheckForStateChange = (m_fStartDelay <= 0);
				if (bCheckForStateChange)
				{
					m_TutorialHelper.SetText("Swipe up to throw a pie", 0.5f);
					m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Swipe, 0.5f);
					m_bAllowThrowing = true;
					bStateChange = true;
				}
				break;
			}
			case Stage.SwipeUp:
			{
				// More than three throws are needed, so the fourth pie moves the tutorial on.
				bCheckForStateChange = (m_iNumPiesThrown > 3);
				if (bCheckForStateChange)
				{
					m_TutorialHelper.ClearHelper(0.5f);
					m_TutorialHelper.SetText("Try and hit the clowns", 0.5f);
					m_sSpawnPosition = CA_TARGET.STARTPOS.LEFT_LAYER1;
					m_bSpawningActive = true;
					m_fClownSpawnCountdown = 0.0f;
					// The 9 seconds only start counting in the next stage, once the foreground
					// hits pass three.
					m_fBackgroundStageTimeDelay = 9.0f;
					bStateChange = true;
				}
				break;
			}
			case Stage.HitForeGroundClown:
			{
				// hardcoded state change
				if (m_iNumForeGroundWalkersHit > 3)
				{
					m_sSpawnPosition = CA_TARGET.STARTPOS.RIGHT_LAYER3;
					m_fBackgroundStageTimeDelay -= Time.deltaTime;
				}
				bCheckForStateChange = (m_fBackgroundStageTimeDelay <= 0);
				if (bCheckForStateChange)
				{
					m_TutorialHelper.SetText("Swipe further to throw further", 0.5f);
					// Background hits are counted only from this point.
					m_iNumBackGroundWalkersHit = 0;
					bStateChange = true;
				}
				break;
			}
			// hardcoded back ground clown sequence
			case Stage.HitBackGroundClown: 
			{
				bCheckForStateChange = (m_iNumBackGroundWalkersHit > 3);
				if (bCheckForStateChange)
				{
					m_TutorialHelper.SetText("Tutorial Complete", 0.5f);
					bStateChange = true;
				}
				break;
			}
			// leave the tutorial after a delay
			default:
			{
				// Entered after HitBackGroundClown; the stage stays here, and after 5 seconds the
				// game is cancelled.
				m_fEndDelay -= Time.deltaTime;
				if (m_fEndDelay <= 0)
				{
					PERSISTANTCONTROL.CancelGame();
				}
				break;
			}
		}
		if (bStateChange)
		{
			m_eTutorialStage = m_eTutorialStage + 1;
		}
	}
	#endregion Callbacks
}
