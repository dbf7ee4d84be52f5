/*
 * Runs one level of the clown pie-throwing game. Start loads the spawn list for the current level
 * and difficulty, caches layer start points, rotations and hit-area points, and registers the drag
 * callbacks. Each frame, Update releases due spawn entries into one queue per lane and creates the
 * head of each queue. When a clown leaves, OnTargetExit removes that head so the next one can
 * appear, which keeps one clown per lane at a time. Hits come in through the static OnHitTarget
 * and are scored through sm_This. Upward swipes set the aim and throw a pie, and the result is
 * written once when pies or clowns run out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// CLOWNAROUNDMANAGER.cs
/// This class manages the overall game logic of the Clown In Around game.
/// When a clown target comes into play, the manager decides where to position the target and other elements onto the scene.
/// It also keeps track of scores and timing for the game.
/// </summary>
public class CLOWNAROUNDMANAGER : MonoBehaviour
{
    /// <summary>
    /// Lanes that targets queue on. Both sides of one layer depth share a ground lane, because the
    /// lane is StartPos % 3.
    /// </summary>
    public enum CA_SPAWNPOS
    {
        GROUND_1,
        GROUND_2,
        GROUND_3,
        UNICYCLE,
        TRAPEZE
    }

    /// <summary>
    /// Set in Awake so the static OnHitTarget can reach the live manager. OnHitTarget does nothing
    /// while it is null.
    /// </summary>
    static CLOWNAROUNDMANAGER sm_This = null;

    public GameObject ScorePrefab;
    public GameObject TriggerPrefab;
    public GameObject ClownRunnerPrefab;
    public GameObject ClownWalkerPrefab;

    /// <summary>
    /// Only x and z of these transforms are used; Start forces the spawn height to 0.
    /// </summary>
    public Transform Layer1_L;
    public Transform Layer2_L;
    public Transform Layer3_L;
    public Transform Layer1_R;
    public Transform Layer2_R;
    public Transform Layer3_R;

    private CLOWNTHROWER m_ClownThrower;
    private CLOWNTARGET UniCycleWire;
    private CLOWNTARGET TrapezeSwing;
    private CLOWNAROUND_LEVELS Levelling;

    private TextMesh m_Score;
    private TextMesh m_Targets;
    private TextMesh m_Pies;

    /// <summary>
    /// Cast to int and used as an index into the three-element per-difficulty arrays of the level
    /// data.
    /// </summary>
    private DIFFICULTY m_iDifficulty;

    private Dictionary<CA_TARGET.STARTPOS, Vector3> m_StartVectors = new Dictionary<CA_TARGET.STARTPOS, Vector3>();
    private Dictionary<CA_TARGET.STARTPOS, Quaternion> m_StartQuaternions = new Dictionary<CA_TARGET.STARTPOS, Quaternion>();
    private Dictionary<CA_TARGET.HITAREA, int> m_HitAreaScoring = new Dictionary<CA_TARGET.HITAREA, int>();

    /// <summary>
    /// Walked in array order, one entry at a time, so entries are expected to be sorted by
    /// TimeToSpawn.
    /// </summary>
    private CLOWNAROUNDSPAWN[] m_LevelSpawns;
    /// <summary>
    /// Counts clowns that have exited, not clowns created; the game ends when it reaches the spawn
    /// list length.
    /// </summary>
    private int m_iNumSpawned;
    private int m_iCurrentSpawn;
    private uint m_iScore;
    private int m_iNumPies;
    private int m_iLevelPies;

    private int m_iLevel = 1;

    private CLOWNAROUNDRESULT m_GameResult;
    private bool m_bEndGame = false;
    private bool m_bFinishedGame = false;
    /// <summary>
    /// Grace period in seconds. The end condition must hold this long without a break before the
    /// game ends.
    /// </summary>
    private float m_fEndGameTimer = 2.0f;
    /// <summary>
    /// FIFO per lane; only the head entry is ever on screen.
    /// </summary>
    private Dictionary<CA_SPAWNPOS, Queue<CLOWNAROUNDSPAWN>> m_TargetQueues = new Dictionary<CA_SPAWNPOS, Queue<CLOWNAROUNDSPAWN>>();

    private float m_fTimer;

	// Use this for initialization
	void Awake ()
    {
        // Awake runs before Start, so this instance is registered even when Start then switches to
        // the tutorial.
        sm_This = this;
        CLOWNTARGET.m_Manager = this;
	}

    void Start()
    {
        m_iLevel = PERSISTANTCONTROL.GetGameLevel();

        // A level value of 10000 diverts to the tutorial manager. The return skips all setup
        // below, including the drag registration.
        if (m_iLevel == 10000)
        {
            SwitchToTutorial();
            TUTORIAL_SWITCH.TutorialActive = true;
            return;
        }

        TUTORIAL_SWITCH.TutorialActive = false;
        m_iDifficulty = PERSISTANTCONTROL.GetGameDifficulty();

        Levelling = GameObject.FindGameObjectWithTag("LevelDetails").GetComponent<CLOWNAROUND_LEVELS>();
        // m_iLevel is 1-based: level 1 reads m_LevelLookUp[0].
        m_iLevelPies = Levelling.m_LevelLookUp[m_iLevel - 1].m_LevelNumPies[(int)m_iDifficulty];
        m_LevelSpawns = Levelling.m_LevelLookUp[m_iLevel - 1].m_Spawns[(int)m_iDifficulty].Details;

        m_iCurrentSpawn = 0;
        m_fTimer = 0.0f;

        m_TargetQueues[CA_SPAWNPOS.GROUND_1] = new Queue<CLOWNAROUNDSPAWN>();
        m_TargetQueues[CA_SPAWNPOS.GROUND_2] = new Queue<CLOWNAROUNDSPAWN>();
        m_TargetQueues[CA_SPAWNPOS.GROUND_3] = new Queue<CLOWNAROUNDSPAWN>();
        m_TargetQueues[CA_SPAWNPOS.UNICYCLE] = new Queue<CLOWNAROUNDSPAWN>();
        m_TargetQueues[CA_SPAWNPOS.TRAPEZE] = new Queue<CLOWNAROUNDSPAWN>();

        m_GameResult = (CLOWNAROUNDRESULT)LADATABASE.AllocGameResult(GAMETYPE.GAME_CLOWNINGAROUND);
        m_GameResult.Difficulty = PERSISTANTCONTROL.GetGameDifficulty();
        m_GameResult.Level = PERSISTANTCONTROL.GetGameLevel();

        m_ClownThrower = GameObject.FindGameObjectWithTag("Player").GetComponent<CLOWNTHROWER>();
        UniCycleWire = GameObject.FindGameObjectWithTag("UniCycleWire").GetComponent<CLOWNTARGET>();
        TrapezeSwing = GameObject.FindGameObjectWithTag("ClownTrapeze").GetComponent<CLOWNTARGET>();

        m_Score = GameObject.Find("HUD_Score").GetComponent<TextMesh>();
        m_Targets = GameObject.Find("HUD_ClownCount").GetComponent<TextMesh>();
        m_Pies = GameObject.Find("HUD_Counter").GetComponent<TextMesh>();

        m_iScore = 0;
        m_iNumPies = m_iLevelPies;

        // These are filled with Add, which throws on a duplicate key, so this setup must run only
        // once per instance.
        m_StartVectors.Add(CA_TARGET.STARTPOS.LEFT_LAYER1, new Vector3(Layer1_L.position.x, 0.0f, Layer1_L.position.z));
        m_StartVectors.Add(CA_TARGET.STARTPOS.LEFT_LAYER2, new Vector3(Layer2_L.position.x, 0.0f, Layer2_L.position.z));
        m_StartVectors.Add(CA_TARGET.STARTPOS.LEFT_LAYER3, new Vector3(Layer3_L.position.x, 0.0f, Layer3_L.position.z));
        m_StartVectors.Add(CA_TARGET.STARTPOS.RIGHT_LAYER1, new Vector3(Layer1_R.position.x, 0.0f, Layer1_R.position.z));
        m_StartVectors.Add(CA_TARGET.STARTPOS.RIGHT_LAYER2, new Vector3(Layer2_R.position.x, 0.0f, Layer2_R.position.z));
        m_StartVectors.Add(CA_TARGET.STARTPOS.RIGHT_LAYER3, new Vector3(Layer3_R.position.x, 0.0f, Layer3_R.position.z));

        // Left-side clowns face Vector3.left and right-side clowns face Vector3.right.
        Quaternion LeftLayers = Quaternion.LookRotation(Vector3.left, Vector3.up);
        Quaternion RightLayers = Quaternion.LookRotation(Vector3.right, Vector3.up);

        m_StartQuaternions.Add(CA_TARGET.STARTPOS.LEFT_LAYER1, LeftLayers);
        m_StartQuaternions.Add(CA_TARGET.STARTPOS.LEFT_LAYER2, LeftLayers);
        m_StartQuaternions.Add(CA_TARGET.STARTPOS.LEFT_LAYER3, LeftLayers);
        m_StartQuaternions.Add(CA_TARGET.STARTPOS.RIGHT_LAYER1, RightLayers);
        m_StartQuaternions.Add(CA_TARGET.STARTPOS.RIGHT_LAYER2, RightLayers);
        m_StartQuaternions.Add(CA_TARGET.STARTPOS.RIGHT_LAYER3, RightLayers);

        m_HitAreaScoring.Add(CA_TARGET.HITAREA.HEAD, Levelling.HeadPoints);
        m_HitAreaScoring.Add(CA_TARGET.HITAREA.BODY, Levelling.BodyPoints);
        m_HitAreaScoring.Add(CA_TARGET.HITAREA.ARM, Levelling.ArmPoints);
        m_HitAreaScoring.Add(CA_TARGET.HITAREA.LEG, Levelling.LegPoints);
        m_HitAreaScoring.Add(CA_TARGET.HITAREA.FOOT, Levelling.FootPoints);

        // Matched by the unregister call in OnDestroy.
        TOUCHINPUT.RegisterDragCallbacks(StartDrag, ContinueDrag, EndDrag);

        AUDIOPLAYER.PlayMusic(AUDIOPLAYER.MUSICTYPE.CLOWNAROUND_MUSIC);
    }

    void OnDestroy()
    {
        TOUCHINPUT.UnRegisterDragCallbacks(StartDrag, ContinueDrag, EndDrag);
    }

	// Update is called once per frame
    void Update ()
    {
        // m_bFinishedGame makes the result write and the FinishedGame call happen only once.
        if (m_bEndGame && !m_bFinishedGame)
        {
            m_GameResult.TotalScore = m_iScore;
            PERSISTANTCONTROL.SetGameEndScore(m_GameResult);
            PERSISTANTCONTROL.FinishedGame();
            m_bFinishedGame = true;
        }

        //Cheating
       if (bAllowDebugging)
       {
            // With bAllowDebugging set, the pie count is held at a fixed value and the spawn list
            // restarts from the first entry once it is used up.
            m_iNumPies = 235;

            if (m_iCurrentSpawn >= m_LevelSpawns.Length)
            {
                m_iCurrentSpawn = 0;
                m_fTimer = 0.0f;
            }
       }
       //EndCheating
        m_Targets.text = ( m_LevelSpawns.Length - m_iNumSpawned).ToString();
       
        // Counts down while the player is out of pies or every listed clown has exited. Any frame
        // where neither holds resets the timer to 2 seconds, so the game ends 2 s after the last
        // clown leaves.
        if (m_iNumPies < 1 || m_iNumSpawned >= m_LevelSpawns.Length)
            m_fEndGameTimer -= Time.deltaTime;
        else
            m_fEndGameTimer = 2.0f;

        if (m_fEndGameTimer <= 0)
            m_bEndGame = true;

        m_fTimer += Time.deltaTime;

        if (m_iCurrentSpawn < m_LevelSpawns.Length)
        {
            // Adding 0.5 before flooring rounds to the nearest second. A timer of 2.6 gives 3, so
            // an entry with TimeToSpawn 3 is released about half a second early.
            int timerVal = Mathf.FloorToInt(m_fTimer + 0.5f); // support floats, but round to nearest
            // At most one entry is released per frame, so entries that share a time come out on
            // consecutive frames.
            if (m_LevelSpawns[m_iCurrentSpawn].TimeToSpawn <= timerVal)
            {
                // Types outside these four are not queued, but the index below still advances past
                // them.
                switch (m_LevelSpawns[m_iCurrentSpawn].Type)
                {
                    case CA_TARGETTYPELIST.CLOWN_WALKER:
                    case CA_TARGETTYPELIST.CLOWN_RUNNER:
                    case CA_TARGETTYPELIST.CLOWN_UNICYCLE:
                    case CA_TARGETTYPELIST.CLOWN_TRAPEZE:
                        QueueClownTarget(m_LevelSpawns[m_iCurrentSpawn]);
                        break;
                }

                m_iCurrentSpawn++;
            }
        }

        m_Score.text = m_iScore.ToString();
        
        m_Pies.text = m_iNumPies.ToString() + "x";

        // Only each lane's head is created. bSpawned stops it being created again every frame
        // until OnTargetExit dequeues it.
        foreach (var queue in m_TargetQueues.Values)
        {
            if (queue.Count > 0 && !queue.Peek().bSpawned)
            {
                CreateClownTarget(queue.Peek());
            }
        }
	}

    public bool HasPiesLeft()
    {
        return m_iNumPies > 0;
    }

    /// <summary>
    /// Clears bSpawned so an entry that was used before, as in the debug loop, is created again
    /// when it reaches the head.
    /// </summary>
    public void QueueClownTarget(CLOWNAROUNDSPAWN spawndetail)
    {
        spawndetail.bSpawned = false;
        CA_SPAWNPOS qPos = CA_SPAWNPOS.GROUND_1;
        // Casts CA_TARGETTYPELIST to CLOWNTYPE, so the two enums must keep matching numeric
        // values.
        switch ((CLOWNTARGET.CLOWNTYPE)spawndetail.Type)
        {
            case CLOWNTARGET.CLOWNTYPE.TRAPEZE:
                qPos = CA_SPAWNPOS.TRAPEZE;
                break;
            case CLOWNTARGET.CLOWNTYPE.UNICYCLE:
                qPos = CA_SPAWNPOS.UNICYCLE;
                break;
            case CLOWNTARGET.CLOWNTYPE.WALKER:
            case CLOWNTARGET.CLOWNTYPE.RUNNER:
                // For example, RIGHT_LAYER2 is 4, and 4 % 3 = 1 gives GROUND_2, the same lane as
                // LEFT_LAYER2.
                qPos = CA_SPAWNPOS.GROUND_1 + ((int)spawndetail.StartPos % 3);
                break;
        }

        m_TargetQueues[qPos].Enqueue(spawndetail);
    }

    private void CreateClownTarget(CLOWNAROUNDSPAWN spawndetail)
    {
        // Marked first so that Update sees this head as created from the next frame on.
        spawndetail.bSpawned = true;
        GameObject TargetObj = null;
        switch ((CLOWNTARGET.CLOWNTYPE)spawndetail.Type)
        {
            case CLOWNTARGET.CLOWNTYPE.WALKER:
                 TargetObj = Instantiate(ClownWalkerPrefab, m_StartVectors[spawndetail.StartPos], m_StartQuaternions[spawndetail.StartPos]) as GameObject;
                break;
            case CLOWNTARGET.CLOWNTYPE.RUNNER:
                TargetObj = Instantiate(ClownRunnerPrefab, m_StartVectors[spawndetail.StartPos], m_StartQuaternions[spawndetail.StartPos]) as GameObject;
                break;
            case CLOWNTARGET.CLOWNTYPE.UNICYCLE:
                // Unicycle and trapeze clowns reuse the single scene object found in Start instead
                // of instantiating a prefab.
                UniCycleWire.CreateUniCycleClown(spawndetail.StartPos);
                TargetObj = UniCycleWire.gameObject;
                break; 
            case CLOWNTARGET.CLOWNTYPE.TRAPEZE:
                TrapezeSwing.StartTrapezeClown(spawndetail.StartPos);
                TargetObj = TrapezeSwing.gameObject;
                break;
        }

        if (TargetObj != null)
        {
            // Both the prefabs and the reused scene objects must carry a CLOWNTARGET component.
            TargetObj.GetComponent<CLOWNTARGET>().ClownType = (CLOWNTARGET.CLOWNTYPE)spawndetail.Type;
            TargetObj.GetComponent<CLOWNTARGET>().StartPos = spawndetail.StartPos;
            switch ((CLOWNTARGET.CLOWNTYPE)spawndetail.Type)
            {
                case CLOWNTARGET.CLOWNTYPE.WALKER:
                case CLOWNTARGET.CLOWNTYPE.RUNNER:
                    // Values below 3 are the LEFT_* start positions. Setting x scale to -1 mirrors
                    // those clowns.
                    if ((int)spawndetail.StartPos < 3)
                    {
                        Vector3 flipped = Vector3.one;
                        flipped.x = -1.0f;
                        TargetObj.transform.localScale = flipped;
                    }

                    // Walkers, runners and unicycles get a trigger at their start point whose
                    // target is the clown's Bip01 transform. That target is null if the hierarchy
                    // has no Bip01. Trapeze clowns get no trigger.
                    GameObject TriggerObj = Instantiate(TriggerPrefab, m_StartVectors[spawndetail.StartPos], m_StartQuaternions[spawndetail.StartPos]) as GameObject;
                    TriggerObj.GetComponent<TARGETTRIGGER>().target = FindBip01InHierarchy(TargetObj.transform);
                    break;

                case CLOWNTARGET.CLOWNTYPE.UNICYCLE:
                    TriggerObj = Instantiate(TriggerPrefab, m_StartVectors[spawndetail.StartPos], m_StartQuaternions[spawndetail.StartPos]) as GameObject;
                    TriggerObj.GetComponent<TARGETTRIGGER>().target = FindBip01InHierarchy(TargetObj.transform);
                    break;
            }
        }
    }

    ///<summary>Helper function to find 'Bip01' within hierarchy.</summary>
    ///<param name="root">Holds the root of the hierarchy we're searching through.</param>
    ///<return>Returns the transform if we've found 'Bip01'.  Otherwise, returns NULL.</return>
    private Transform FindBip01InHierarchy(Transform root)
    {
        // Depth-first search that checks a node before its children. It returns the first exact,
        // case-sensitive name match.
        if (root.name == "Bip01")
            return root;

        for (int i = 0, iEnd = root.GetChildCount(); i < iEnd; ++i)
        {
            Transform temp = FindBip01InHierarchy(root.GetChild(i));
            if (temp != null)
                return temp;
        }

        return null;
    }

    /// <summary>
    /// Must work out the lane the same way as QueueClownTarget. It assumes the exiting clown is its
    /// lane's head, and Dequeue throws InvalidOperationException on an empty queue.
    /// </summary>
    public void OnTargetExit(CLOWNTARGET target)
    {
        CA_SPAWNPOS qPos = CA_SPAWNPOS.GROUND_1;

        switch (target.ClownType)
        {
            case CLOWNTARGET.CLOWNTYPE.TRAPEZE:
                qPos = CA_SPAWNPOS.TRAPEZE;
                break;
            case CLOWNTARGET.CLOWNTYPE.UNICYCLE:
                qPos = CA_SPAWNPOS.UNICYCLE;
                break;
            case CLOWNTARGET.CLOWNTYPE.WALKER:
            case CLOWNTARGET.CLOWNTYPE.RUNNER:
                qPos = CA_SPAWNPOS.GROUND_1 + ((int)target.StartPos % 3);
                break;
        }
        
        m_TargetQueues[qPos].Dequeue();

        // In debug mode exits are not counted, so the all-clowns-gone end condition is never met.
        if (!bAllowDebugging)
            m_iNumSpawned++;
    }

    /// <summary>
    /// Score is the hit-area points times the type multiplier. Walkers and runners are also
    /// multiplied by their layer's multiplier. Example: head 10 × walker 1.5 × layer 2 = 30.
    /// </summary>
    public static void OnHitTarget(CLOWNTARGET.CLOWNTYPE type, CA_TARGET.STARTPOS layer, CA_TARGET.HITAREA hit, Vector3 pos)
    {
        if (sm_This != null)
        {
            float fScore = sm_This.m_HitAreaScoring[hit];
            switch (type)
            {
                case CLOWNTARGET.CLOWNTYPE.WALKER:
                    // % 3 makes the left and right start points of one layer depth share a
                    // multiplier.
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
            // Adding 0.5 then flooring rounds halves up, so 12.5 becomes 13.
            uint iScore = (uint)Mathf.FloorToInt(fScore + 0.5f); // round to nearest
            sm_This.m_iScore += iScore;

            bool bIsHeadShot = (hit == CA_TARGET.HITAREA.HEAD);
            switch (type)
            {
                case CLOWNTARGET.CLOWNTYPE.WALKER:
                    if (bIsHeadShot)
                    {
                        // A head shot splits the points between the type score and the head-shot
                        // bonus. The odd point goes to the bonus: 13 gives 6 and 7, which still
                        // sum to 13.
                        sm_This.m_GameResult.WalkerScore    += (int)(iScore >> 1);
                        sm_This.m_GameResult.HeadShotBonuses += (int)(iScore - (iScore >> 1));
                    }
                    else
                        sm_This.m_GameResult.WalkerScore    += (int)iScore;
                    break;

                case CLOWNTARGET.CLOWNTYPE.RUNNER:
                    if (bIsHeadShot)
                    {
                        sm_This.m_GameResult.RunnerScore    += (int)(iScore >> 1);
                        sm_This.m_GameResult.HeadShotBonuses += (int)(iScore - (iScore >> 1));
                    }
                    else
                        sm_This.m_GameResult.RunnerScore    += (int)iScore;
                    break;

                case CLOWNTARGET.CLOWNTYPE.UNICYCLE:
                    if (bIsHeadShot)
                    {
                        sm_This.m_GameResult.UnicyclistScore    += (int)(iScore >> 1);
                        sm_This.m_GameResult.HeadShotBonuses    += (int)(iScore - (iScore >> 1));
                    }
                    else
                        sm_This.m_GameResult.UnicyclistScore    += (int)iScore;
                    break;

                case CLOWNTARGET.CLOWNTYPE.TRAPEZE:
                    if (bIsHeadShot)
                    {
                        sm_This.m_GameResult.TrapezeScore   += (int)(iScore >> 1);
                        sm_This.m_GameResult.HeadShotBonuses += (int)(iScore - (iScore >> 1));
                    }
                    else
                        sm_This.m_GameResult.TrapezeScore   += (int)iScore;
                    break;
            }

            if (sm_This.ScorePrefab != null)
            {
                GameObject ScorePopupObj = Instantiate(sm_This.ScorePrefab) as GameObject;
                ScorePopupObj.GetComponentInChildren<SCOREPOPUP>().SetScore(iScore);
                // The hit point goes through the scene camera to screen space, then through the
                // GUI camera back to a world point, so the popup appears over the clown.
                ScorePopupObj.GetComponentInChildren<SCOREPOPUP>().SetOrigin(FRONTENDCONTROLLER.GUICamera.ScreenToWorldPoint(FRONTENDCONTROLLER.SceneCamera.WorldToScreenPoint(pos)));
            }

            // msg all listeners that a clown target has been hit
            PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_HITCLOWN);
        }
    }

    /// <summary>
    /// Static so that the static GetDragPosition can read the aim. Positions are stored as
    /// fractions of screen width and height.
    /// </summary>
    private static Vector2 m_StartPos = new Vector2(0.0f, 0.0f);
    private static Vector2 m_CurrentPos = new Vector2(0.0f, 0.0f);

    // Dragging events
    bool bDragging = false;
    private Vector2 m_xAxis = Vector2.right;
    /// <summary>
    /// Field initializers read the screen size once, when the component is created.
    /// </summary>
    private float m_InvWidth = 1.0f / Screen.width;
    private float m_InvHeight = 1.0f / Screen.height;
    private float m_InvPI = 1.0f / Mathf.PI;
    /// <summary>
    /// Accepts a new drag only when time runs at normal speed and no drag is active. The returned
    /// bool reports whether the drag was taken.
    /// </summary>
    private bool StartDrag(int ID, Vector2 start_pos)
    {
        if (Time.timeScale == 1.0f && !bDragging)
        {
            bDragging = true;

            m_StartPos.x = start_pos.x * m_InvWidth;
            m_StartPos.y = start_pos.y * m_InvHeight;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Maps the drag direction's angle from +x (0 to π, from Acos) to 1 − angle/π. That gives right
    /// 1, up 0.5 and left 0. Values 0.25–0.75 are then stretched to 0–1: straight up gives 0.5,
    /// centre. Height stays at 0.5 while dragging.
    /// </summary>
    private bool ContinueDrag(int ID, Vector2 curr_pos)
    {
        Vector2 currPos = new Vector2(curr_pos.x * m_InvWidth, curr_pos.y * m_InvHeight);
        
        currPos -= m_StartPos;
        currPos.Normalize();

        float fRad = Mathf.Acos(Vector2.Dot(currPos, m_xAxis));
        float scale = 1.0f - (fRad * m_InvPI);
        scale = Mathf.Min(Mathf.Max(scale - 0.25f, 0.0f), 0.5f) * 2;

        m_CurrentPos.x = scale;
        m_CurrentPos.y = 0.5f;

        return true;
    }

    private void EndDrag(int ID, Vector2 end_pos)
    {
        Vector2 endPos = new Vector2(end_pos.x * m_InvWidth, end_pos.y * m_InvHeight);
        Vector2 startPos = m_StartPos;
        // Only swipes that end above where they started set the aim and throw.
        if (endPos.y > startPos.y)
        {
            Vector2 vmove = endPos - startPos;
            float mag = vmove.magnitude;

            vmove /= mag;

            float fRad = Mathf.Acos(Vector2.Dot(vmove, m_xAxis));
            float scale = 1.0f - (fRad * m_InvPI);
            // Swipe length sets the aim height: a length of 0.4 gives py 0.5, and Lerp gives y =
            // 0.55. Any length of 0.9 or more gives 1.0.
            float py = Mathf.Clamp01(mag + 0.1f);
            scale = Mathf.Min(Mathf.Max(scale - 0.25f, 0.0f), 0.5f) * 2;

            m_CurrentPos.y = Mathf.Lerp(0.1f, 1.0f, py);
            m_CurrentPos.x = scale;

            // The aim is updated even with no pies left, but a throw happens only while pies
            // remain.
            if (m_iNumPies > 0)
            {
                m_ClownThrower.ThrowPie();
                m_iNumPies--;
            }
        }
        bDragging = false;
    }

    /// <summary>
    /// Turns the stored fractions into pixels. In world space, it returns the point one unit along
    /// the scene camera's ray through that pixel.
    /// </summary>
    public static Vector3 GetDragPosition(bool worldSpace = false)
    {
        Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
        pos.x = m_CurrentPos.x * Screen.width;
        pos.y = m_CurrentPos.y * Screen.height;
        if (worldSpace)
        {
            Ray ray = FRONTENDCONTROLLER.SceneCamera.ScreenPointToRay(new Vector3(pos.x, pos.y, 0.0f));
            Vector3 wpos = ray.origin + ray.direction; // one unit along the ray in world space
            return wpos;
        }

        return pos;
    }

    private void SwitchToTutorial()
    {
        // Copies the inspector references onto a new tutorial manager, then removes this component
        // at once. sm_This and CLOWNTARGET.m_Manager were already set to this instance in Awake.
        CLOWNAROUNDMANAGER_TUTORIAL tutorialComp = gameObject.AddComponent<CLOWNAROUNDMANAGER_TUTORIAL>();
        tutorialComp.ScorePrefab = ScorePrefab;
        tutorialComp.TriggerPrefab = TriggerPrefab;
        tutorialComp.ClownRunnerPrefab = ClownRunnerPrefab;
        tutorialComp.ClownWalkerPrefab = ClownWalkerPrefab;

        tutorialComp.Layer1_L = Layer1_L;
        tutorialComp.Layer2_L = Layer2_L;
        tutorialComp.Layer3_L = Layer3_L;
        tutorialComp.Layer1_R = Layer1_R;
        tutorialComp.Layer2_R = Layer2_R;
        tutorialComp.Layer3_R = Layer3_R;

        DestroyImmediate(this);
    }

    /// <summary>
    /// Public and settable in the inspector. It enables the fixed pie count and looping spawns in
    /// Update and stops exits being counted in OnTargetExit.
    /// </summary>
    public bool bAllowDebugging = false;
}
