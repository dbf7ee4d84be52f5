/*
 * Runs the plate-spinning tutorial. It builds poles and plate stacks from a level table, turns
 * screen taps into a target position ID, and turns drag gestures into one-shot grab, drop and
 * place flags plus an oval-drawing spin speed. Start loads the level data, resets the timer and
 * scene, registers two sets of drag callbacks with TOUCHINPUT, and prepares the tutorial;
 * OnDestroy unregisters the same callbacks. Each frame, Update reads taps, advances a fixed
 * sequence of tutorial prompts, counts down the timer and adds plate scores, while FixedUpdate
 * feeds the gesture spin speed into animation speeds. Position IDs run from 3 to -3 and map to
 * array index 3 - ID in m_goPoles and m_bIsPlateOnPole.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PSPINMANAGER_TUTORIAL : MonoBehaviour
{
    private GameObject LevelsPrefab;
    public int m_iLevel = 1;
    public DIFFICULTY m_iDifficuly;
    public float m_fPoleDistance = 1f;
    public GameObject m_PlateStackPref;
    public GameObject m_PolePref;
    public GameObject m_CentrePiecePref;
    public GameObject m_EndPiecePref;
    public GameObject m_FlatPiecePref;
    private GameObject m_HiLight;
    /// <summary>
    /// Level table taken from the LevelDetails object in Start; it is indexed by m_iLevel, and each
    /// entry's per-difficulty arrays are indexed by (int)m_iDifficuly.
    /// </summary>
    private PLATESPINLEVEL[] LevelLookUp;
    /// <summary>
    /// Write-only switch: true starts the countdown in Update, and false has no effect, so the
    /// timer cannot be stopped through this property once started.
    /// </summary>
    public bool PlatePickedUp
    {
        set
        {
            if (value)
            {
                m_bTimerStarted = true;
            }
        }
    }

    /// <summary>
    /// m_bFinishedGame makes this submit a result only once, even though Update keeps calling it
    /// every frame after the timer passes -2. The score is rounded to the nearest whole number, for
    /// example 12.6 + 0.5 = 13.1, which becomes 13.
    /// </summary>
    private void EndGame()
    {
        if (!m_bFinishedGame)
        {
            GAMERESULT result = LADATABASE.AllocGameResult(GAMETYPE.GAME_PLATESPIN);
            result.Difficulty = PERSISTANTCONTROL.GetGameDifficulty();
            result.Level = PERSISTANTCONTROL.GetGameLevel();
            result.TotalScore = (uint)(m_fScore + 0.5f);
            PERSISTANTCONTROL.SetGameEndScore(result);
            PERSISTANTCONTROL.FinishedGame();
            m_bFinishedGame = true;
        }
    }

    /// <summary>
    /// The performer is looked up here, ahead of Start, because Reset and SetUpScene in Start
    /// already move and query it.
    /// </summary>
    private void Awake()
    {
        m_Performer = GameObject.Find("PlateSpinner").GetComponent<PERFORMER>();
    }

    private void Start()
    {
        LevelsPrefab = GameObject.FindGameObjectWithTag("LevelDetails");
        LevelLookUp = LevelsPrefab.GetComponent<PLATESPIN_LEVELS>().m_LevelLookUp;
        m_HiLight = GameObject.Find("HUD_PlateSpinner_HiLight");
        m_HiLightAnimCtrl = m_HiLight.GetComponent<ANIMATIONCONTROLLER>();
        m_HiLightAnimCtrl.AddAnimationSequence(0, "HUD_PlateSpinner_SpinLoop");
        m_HiLightAnimCtrl.AddAnimationSequence(1, "Scale");
        // Sequence 1 is started and then frozen at speed 0, so SetHiLightScale can choose the
        // highlight's look by seeking to a fixed time instead of letting the sequence play.
        m_HiLightAnimCtrl.PlayNow_EmptyQueue(1, 1);
        m_HiLightAnimCtrl.SetAnimationSpeed(1, 0f);
        // The level and difficulty are forced here, overriding any inspector values, before Reset
        // reads LevelLookUp with them.
        m_iLevel = 2;

        m_iDifficuly = DIFFICULTY.EASY;
        // Every slot is cleared first because InitialisePoleSetup fills only the slots the pole
        // count uses, and IsPoleActive and GetPoleAt treat a null slot as no pole.
        for (int i = 0; i < m_goPoles.Length; i++)
        {
            m_goPoles[i] = null;
            m_bIsPlateOnPole[i] = false;
        }
        Reset();

        // Both the swipe handlers and the oval handlers are registered for drags; each start
        // handler returns false when it declines to take the drag.
        TOUCHINPUT.RegisterDragCallbacks(SwipeStart, SwipeUpdate, SwipeEnd);
        TOUCHINPUT.RegisterDragCallbacks(OvalStart, OvalUpdate, OvalEnd);

        AUDIOPLAYER.PlayMusic(AUDIOPLAYER.MUSICTYPE.PLATESPIN_MUSIC);


        // SetupTutorial runs after Reset, so the stacks and poles it later points at already
        // exist. m_eStage starts at its default, Stage.Start.
        SetupTutorial();
    }

    void OnDestroy()
    {
        // The same method groups are passed as in Start so TOUCHINPUT stops calling into this
        // component once it is destroyed.
        TOUCHINPUT.UnRegisterDragCallbacks(SwipeStart, SwipeUpdate, SwipeEnd);
        TOUCHINPUT.UnRegisterDragCallbacks(OvalStart, OvalUpdate, OvalEnd);
    }

    /// <summary>
    /// This getter has side effects. It converts this frame's tap to the nearest position ID and
    /// moves the highlight there, but in fixed-selection mode it moves the highlight only when the
    /// tap hits m_iTarget. The result of HasFrameTap is ignored, so callers must already know a tap
    /// happened, as Update checks.
    /// </summary>
    public int m_PoleID_Pick
    {
        get
        {          
            Vector2 pos;
            TOUCHINPUT.HasFrameTap(out pos);
            Vector3 worldPos = new Vector3(pos.x, pos.y, 0);
            int poleid = GetNearestPoleID(worldPos);
            if (m_bFixedSelection == false || m_iTarget == poleid)
            {
                SetHiLightPostion(poleid);
            }

            return poleid;
        }
    }

    private void Update()
    {
        // Handle pole pick controls
        if ((Time.timeScale == 1f && false == bGesturing) && TOUCHINPUT.HasFrameTap())
        {
            // In fixed-selection mode, only a tap on the tutorial target updates m_iSelectedPosID,
            // the value that GetStepLeftInput and GetStepRightInput compare against.
            if (m_bFixedSelection)
            {
                int poleid = m_PoleID_Pick;
                if (poleid == m_iTarget)
                {
                    m_iSelectedPosID = poleid;
                }
            }
            else
            {
                m_iSelectedPosID = m_PoleID_Pick;
            }
        }

        UpdateTutorialStage();

        float DisplayTimer = 0f;
        // The countdown only runs after a plate has been picked up, and it is frozen while
        // bAllowDebug is set. m_fTimer itself keeps going below zero.
        if (m_bTimerStarted && !bAllowDebug) { m_fTimer -= Time.deltaTime; }
        DisplayTimer = m_fTimer;
        if (DisplayTimer <= 0f) { DisplayTimer = 0f; }
        // The shown time is clamped at zero and rounded to the nearest second, for example 3.4
        // becomes 3 and 3.6 becomes 4.
        GetComponent<GUICONTROLLERPLATE>().SetTimer((int)(DisplayTimer + 0.5f));

        // Score accumulates only while time remains: each frame, every tagged plate's ScoreCollect
        // is added into the running total.
        if (DisplayTimer > 0.0f)
        {
            float fCurScore = 0;
            GameObject[] plateList = GameObject.FindGameObjectsWithTag("PlateInstance");
            foreach (GameObject p in plateList)
            {
                PLATE plate = p.GetComponent<PLATE>();
                fCurScore += plate.ScoreCollect;
            }
            m_fScore += fCurScore;
            GetComponent<GUICONTROLLERPLATE>().SetScore((int)(m_fScore + 0.5f));
        }
        // EndGame is reached two seconds after the displayed time hits zero and is re-entered
        // every later frame; its own flag stops a repeat submission.
        if (m_fTimer <= -2f)
        {
            EndGame();
        }

        UpdatePlateSpinDetection();

        if (m_Performer.IsIdle)
        {
            // isLeft is fixed at 0 and m_iIsLeftSetup starts at -1, so this block runs once, on
            // the first idle frame. With m_bAnimsMirrorPlayer true, bFlip is true and the
            // performer and every pole get an x scale of -1.
            int isLeft = 0;
            if (isLeft != m_iIsLeftSetup)
            {
                bool bFlip = m_bAnimsMirrorPlayer ? isLeft == 0 : isLeft == 1;

                Vector3 vNewSpinnerScale = new Vector3(bFlip ? -1.0f: 1.0f, 1, 1);
                m_Performer.transform.localScale = vNewSpinnerScale;

                GameObject[] poles = GameObject.FindGameObjectsWithTag("PoleInstance");
                foreach (GameObject p in poles)
                {
                    p.transform.localScale = vNewSpinnerScale;
                }

                m_iIsLeftSetup = isLeft;
            }
        }
    }

    void UpdatePlateSpinDetection()
    {
        GetPlateSpinStatus();
    }

    private void Reset()
    {
        // The pole count comes from the level entry for the current difficulty. The camera at
        // index count - 1 is then used, for example m_CameraList[4] for 5 poles; if the list is
        // shorter, the camera is left where it is.
        m_iNumPoles = LevelLookUp[m_iLevel].m_LevelNumCanes[(int)m_iDifficuly];

        // Select the correct camera position for the number of poles
        for (int i = 0; i < m_CameraList.Length; i++)
        {
            if (i == m_iNumPoles - 1)
            {
                FRONTENDCONTROLLER.SceneCamera.transform.position = m_CameraList[i].transform.position;
                FRONTENDCONTROLLER.SceneCamera.transform.rotation = m_CameraList[i].transform.rotation;
            }
        }

        // The tutorial round is given 240 seconds.
        m_fNumSeconds = 240.0f;
        m_fTimer = m_fNumSeconds;
        m_fGestureSpinSpeed = 0;
        m_fPlateSpinTime = LevelLookUp[m_iLevel].m_LevelPlateDrag[(int)m_iDifficuly];

        SetUpScene();
    }

    /// <summary>
    /// This tears down every tagged plate, broken plate, stack, base piece and pole, then rebuilds
    /// poles and stacks. Unity's Destroy takes effect at the end of the frame, so tag searches
    /// later in the same frame still return the old objects.
    /// </summary>
    private void SetUpScene()
    {
        for (int i = 0; i < m_bIsPlateOnPole.Length; i++)
        {
            m_bIsPlateOnPole[i] = false;
        }

        // destroy the old stuff
        GameObject[] plateList = GameObject.FindGameObjectsWithTag("PlateInstance");
        foreach (GameObject p in plateList)
        {
            UnityEngine.Object.Destroy(p);
        }
        GameObject[] brokenPlateList = GameObject.FindGameObjectsWithTag("BrokenPlateInstance");
        foreach (GameObject p in brokenPlateList)
        {
            UnityEngine.Object.Destroy(p);
        }
        GameObject[] stackList = GameObject.FindGameObjectsWithTag("PlateStack");
        foreach (GameObject p in stackList)
        {
            UnityEngine.Object.Destroy(p);
        }
        GameObject[] polebaseList = GameObject.FindGameObjectsWithTag("PoleBasePiece");
        foreach (GameObject p in polebaseList)
        {
            UnityEngine.Object.Destroy(p);
        }
        GameObject[] poleList = GameObject.FindGameObjectsWithTag("PoleInstance");
        foreach (GameObject p in poleList)
        {
            UnityEngine.Object.Destroy(p);
        }

        InitialisePoleSetup();

        // Create different stacks depending on the number or purity of them
        GameObject stackObj;
        // Pole base position offset
        Vector3 poleBasePos = Vector3.zero;
        // poleBasePos is the distance from the origin to a stack just past the outermost pole.
        // With a pole distance of 1, 5 poles give 0 + 1 * 3 = 3, and 4 poles give 0.5 + 1 * 2 =
        // 2.5.
        if ((m_iNumPoles & 1) == 0)
        {
            poleBasePos += new Vector3(m_fPoleDistance / 2, 0, 0);
        }
        poleBasePos += new Vector3(m_fPoleDistance, 0, 0) * ((m_iNumPoles + 1) / 2);

        // Stack IDs use the same position scheme as poles, with x = -ID * distance plus the
        // even-count offset. For 4 poles, the EASYSIDE stack at x -2.5 gets ID 2 + 1 = 3 (-3 + 0.5
        // = -2.5), and the HARDSIDE stack at x 2.5 gets ID -2. Each ID widens m_LeftSide or
        // m_RightSide so taps can snap onto the stack.
        switch (LevelLookUp[m_iLevel].m_LevelStackPos)
        {
            case PLATESTACKPOS.EASYSIDE:
                stackObj = (GameObject)UnityEngine.Object.Instantiate(m_PlateStackPref);
                stackObj.transform.position = -poleBasePos;
                stackObj.GetComponent<PLATESTACK>().m_iPosID = ((m_iNumPoles + 1) / 2) + (((m_iNumPoles & 1) == 0) ? 1 : 0);
                m_goStacks.Add(stackObj);
                if (m_LeftSide > stackObj.GetComponent<PLATESTACK>().m_iPosID) { m_LeftSide = stackObj.GetComponent<PLATESTACK>().m_iPosID; }
                if (m_RightSide < stackObj.GetComponent<PLATESTACK>().m_iPosID) { m_RightSide = stackObj.GetComponent<PLATESTACK>().m_iPosID; }
                break;
            case PLATESTACKPOS.HARDSIDE:
                stackObj = (GameObject)UnityEngine.Object.Instantiate(m_PlateStackPref);
                stackObj.transform.position = poleBasePos;
                stackObj.GetComponent<PLATESTACK>().m_iPosID = -((m_iNumPoles + 1) / 2);
                m_goStacks.Add(stackObj);
                if (m_LeftSide > stackObj.GetComponent<PLATESTACK>().m_iPosID) { m_LeftSide = stackObj.GetComponent<PLATESTACK>().m_iPosID; }
                if (m_RightSide < stackObj.GetComponent<PLATESTACK>().m_iPosID) { m_RightSide = stackObj.GetComponent<PLATESTACK>().m_iPosID; }
                break;
            // Only this case creates two stacks, which the Pausing tutorial stage needs because it
            // reads m_goStacks[1].
            case PLATESTACKPOS.BOTHSIDES:
                stackObj = (GameObject)UnityEngine.Object.Instantiate(m_PlateStackPref);
                stackObj.transform.position = -poleBasePos;
                stackObj.GetComponent<PLATESTACK>().m_iPosID = ((m_iNumPoles + 1) / 2) + (((m_iNumPoles & 1) == 0) ? 1 : 0);
                m_goStacks.Add(stackObj);
                if (m_LeftSide > stackObj.GetComponent<PLATESTACK>().m_iPosID) { m_LeftSide = stackObj.GetComponent<PLATESTACK>().m_iPosID; }
                if (m_RightSide < stackObj.GetComponent<PLATESTACK>().m_iPosID) { m_RightSide = stackObj.GetComponent<PLATESTACK>().m_iPosID; }
                stackObj = (GameObject)UnityEngine.Object.Instantiate(m_PlateStackPref);
                stackObj.transform.position = poleBasePos;
                stackObj.GetComponent<PLATESTACK>().m_iPosID = -((m_iNumPoles + 1) / 2);
                m_goStacks.Add(stackObj);
                if (m_LeftSide > stackObj.GetComponent<PLATESTACK>().m_iPosID) { m_LeftSide = stackObj.GetComponent<PLATESTACK>().m_iPosID; }
                if (m_RightSide < stackObj.GetComponent<PLATESTACK>().m_iPosID) { m_RightSide = stackObj.GetComponent<PLATESTACK>().m_iPosID; }
                break;
        }
        // PlateStackInit is called only after all stacks exist.
        m_Performer.PlateStackInit();

        // Slot 3 is position ID 0, the centre pole, which InitialisePoleSetup always creates, so
        // the performer starts at position 0 plus its m_vZeroPos offset.
        m_Performer.transform.position = m_goPoles[3].transform.position + m_Performer.m_vZeroPos;
        m_Performer.PerformerPosition = 0;

        // The spotlight billboards are pointed at the camera that Reset positioned for this pole
        // count.
        GameObject.Find("SpotLightPlaneLeft").GetComponent<LOOKAT_BILLBOARD>().m_Camera = FRONTENDCONTROLLER.SceneCamera.transform;
        GameObject.Find("SpotLightPlaneRight").GetComponent<LOOKAT_BILLBOARD>().m_Camera = FRONTENDCONTROLLER.SceneCamera.transform;
    }

    /// <summary>
    /// Creates the centre pole in slot 3, then alternates outward: first a positive ID on the
    /// negative-x side, then a negative ID on the positive-x side, growing the distance after each
    /// negative one. For 4 poles, IDs go 0, 1, -1, 2 into slots 3, 2, 4, 1. The last two poles
    /// placed get end base pieces and the others flat ones, while an even count shifts everything
    /// by half a pole distance.
    /// </summary>
    private void InitialisePoleSetup()
    {
        // Create the poles
        bool bOddPoleSetup = (m_iNumPoles & 1) == 1;
        int iPoleIndex = m_iNumPoles;
        int offsetDist = 0;

        GameObject poleBase;
        Vector3 centreOffset;
        if (bOddPoleSetup)
        {
            poleBase = (GameObject)UnityEngine.Object.Instantiate(m_CentrePiecePref);
            centreOffset = Vector3.zero;
        }
        else
        {
            // With an even count there is no centre piece; 2 poles use an end piece here, and more
            // use a flat piece.
            poleBase = (GameObject)UnityEngine.Object.Instantiate(iPoleIndex <= 2 ? m_EndPiecePref : m_FlatPiecePref);
            centreOffset = new Vector3(m_fPoleDistance / 2, 0, 0);
        }
        m_goPoles[3] = (GameObject)UnityEngine.Object.Instantiate(m_PolePref);
        poleBase.transform.position = Vector3.zero + centreOffset;
        m_goPoles[3].transform.position = Vector3.zero + centreOffset;

        iPoleIndex--;
        offsetDist++;

        // Radiate out from centre
        bool bIsRight = false;
        while (iPoleIndex > 0)
        {
            // m_LeftSide ends up holding the smallest position ID and m_RightSide the largest;
            // GetNearestPoleID clamps taps to this range.
            int iPolePosID = bIsRight ? -offsetDist : offsetDist;
            // Set Left and Right bounds
            if (m_LeftSide > iPolePosID)
            {
                m_LeftSide = iPolePosID;
            }
            if (m_RightSide < iPolePosID)
            {
                m_RightSide = iPolePosID;
            }

            int polePos = 3 - iPolePosID;
            GameObject basePiece = (GameObject)UnityEngine.Object.Instantiate(iPoleIndex <= 2 ? m_EndPiecePref : m_FlatPiecePref);
            m_goPoles[polePos] = (GameObject)UnityEngine.Object.Instantiate(m_PolePref);
            // Base pieces on the positive-ID side are mirrored so that end pieces face outward on
            // both ends.
            if (!bIsRight)
            {
                basePiece.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            basePiece.transform.position = new Vector3(-iPolePosID * m_fPoleDistance, 0, 0) + centreOffset;
            m_goPoles[polePos].transform.position = new Vector3(-iPolePosID * m_fPoleDistance, 0, 0) + centreOffset;

            iPoleIndex--;
            if (bIsRight) { offsetDist++; }
            bIsRight = !bIsRight;
        }

        // The highlight starts on the centre pole, ID 0.
        SetHiLightPostion(0);
    }

    /// <summary>
    /// Adopts an existing object as the plate on a pole. It is detached from its parent and
    /// retagged, so Update's score sum and SetUpScene's cleanup include it, and it is placed 1.5
    /// units above the pole. There is no range check here, so iPoleID must be between -3 and 3.
    /// </summary>
    public void InitialisePlate(int iPoleID, GameObject pref)
    {
        int iPoleIndex = 3 - iPoleID;
        GameObject pole = m_goPoles[iPoleIndex];
        m_bIsPlateOnPole[iPoleIndex] = true;

        // Create the plate
        GameObject plateObj = pref;
        plateObj.transform.parent = null;
        plateObj.tag = "PlateInstance";
        plateObj.transform.position = pole.transform.position + new Vector3(0f, 1.5f, 0f);
        Quaternion mirrorPlate = Quaternion.identity;
        mirrorPlate.x = -1;
        plateObj.transform.rotation = mirrorPlate;
        plateObj.transform.localScale = Vector3.one;
        PLATE plateControl = plateObj.GetComponent<PLATE>();
        plateControl.m_iPositionID = iPoleID;
        plateControl.m_Pole = pole;
    }

    /// <summary>
    /// A pole at the ID takes priority; otherwise a stack with that ID is used and the highlight
    /// switches to its stack look. Only x and z are copied, so the highlight keeps its height. If
    /// neither a pole nor a stack matches, the highlight stays where it was.
    /// </summary>
    private void SetHiLightPostion(int id)
    {
        GameObject pole = null;
        pole = GetPoleAt(id);
        if (pole == null)
        {
            foreach (GameObject stack in m_goStacks)
            {
                if (stack.GetComponent<PLATESTACK>().m_iPosID == id)
                {
                    pole = stack;
                    SetHiLightScale(1);
                }
            }
        }
        else
        {
            SetHiLightScale(0);
        }
        if (pole != null)
        {
            Vector3 posPole = pole.transform.position;
            Vector3 posHilight = m_HiLight.transform.position;
            posHilight.x = posPole.x;
            posHilight.z = posPole.z;

            m_HiLight.transform.position = posHilight;
        }
    }

    /// <summary>
    /// Seeks the frozen Scale sequence: any positive val jumps to time 25/30, and zero or less
    /// returns to its start.
    /// </summary>
    private void SetHiLightScale(int val)
    {
        if (val > 0)
        {
            m_HiLightAnimCtrl.SetAnimationPosition(1, (25f / 30f));
        }
        else
        {
            m_HiLightAnimCtrl.SetAnimationPosition(1, 0);
        }
    }

    /// <summary>
    /// returns true if the player spinner is spinning
    /// </summary>
    /// <returns></returns>
    public bool IsPlayerSpinning()
    {
        return m_fGestureSpinSpeed > 0.0f;
    }

    /// <summary>
    /// returns true if there is a plate on the pole
    /// </summary>
    /// <param name="iPoleID"></param>
    /// <returns></returns>
    public bool IsPlateOnPole(int iPoleID)
    {
        // Seven slots cover IDs 3 to -3; anything outside this range reports no plate instead of
        // indexing out of bounds.
        if (iPoleID < -3 || iPoleID > 3) { return false; }
        int iPoleIndex = 3 - iPoleID;
        return m_bIsPlateOnPole[iPoleIndex];
    }

    /// <summary>
    /// returns true if the pole at position ID exists
    /// </summary>
    /// <param name="iPoleID"></param>
    /// <returns></returns>
    public bool IsPoleActive(int iPoleID)
    {
        if (iPoleID < -3 || iPoleID > 3) { return false; }
        int iPoleIndex = 3 - iPoleID;
        return (m_goPoles[iPoleIndex] != null);
    }

    /// <summary>
    /// returns a pole game object at position ID
    /// </summary>
    /// <param name="iPoleID"></param>
    /// <returns></returns>
    public GameObject GetPoleAt(int iPoleID)
    {
        if (iPoleID < -3 || iPoleID > 3) { return null; }
        int iPoleIndex = 3 - iPoleID;
        return m_goPoles[iPoleIndex];
    }

    /// <summary>
    /// resets the state of the pole and removes the plate
    /// </summary>
    /// <param name="iPoleID"></param>
    public void ResetPolePlateState(int iPoleID)
    {
        if (iPoleID < -3 || iPoleID > 3) { return; }
        m_bIsPlateOnPole[3 - iPoleID] = false;
    }


    /// <summary>
    /// Returns the time you need to drag the plate to flick it off
    /// </summary>
    /// <returns></returns>
    public float GetPlateSpinTime()
    {
        return m_fPlateSpinTime;
    }

    /// <summary>
    /// Dragging the plate onto the pole is never applied in the tutorial
    /// </summary>
    /// <returns></returns>
    public bool GetApplyDrag()
    {
        return false;
    }

    /// <summary>
    /// Overwritten every Update from m_SpinRecorder's velocity, so any external write lasts at most
    /// one frame.
    /// </summary>
    public float m_fGestureSpinSpeed;
    float m_fSpinAnimSpeed = 1f;
    public float SpinSpeed
    {
        // Scales the gesture velocity by 0.1 and clamps it to 0 to 1, for example 4 becomes 0.4
        // and 15 becomes 1.
        get { return Mathf.Clamp01(m_fGestureSpinSpeed * 0.1f); }
    }

    public float SpinAnimSpeed
    {
        set 
        { 
            // Smooths toward a target of 1 to 4 by moving 10% of the gap each FixedUpdate. For
            // example, from 1 with value 1, the target is 4 and the result is 1.3.
            m_fSpinAnimSpeed = Mathf.Lerp(m_fSpinAnimSpeed, 1f + value * 3f, 0.1f);

            m_Performer.animation[m_Performer.PerformerAnimClips[(int)PERFORMER.ACTION.SPINPOLE]].speed = m_fSpinAnimSpeed;
            
            // The pole under the performer's current position gets the same speed, unless its spin
            // clip name is "None" or there is no pole there.
            GameObject pole = GetPoleAt(m_Performer.PerformerPosition);
            if (pole != null && m_Performer.PoleAnimClips[(int)PERFORMER.ACTION.SPINPOLE] != "None")
            {
                pole.animation[m_Performer.PoleAnimClips[(int)PERFORMER.ACTION.SPINPOLE]].speed = m_fSpinAnimSpeed;
            }
        }
    }

    bool m_bPlateIsGoingFast = false;
    /// <summary>
    /// The SpinPlate tutorial stage waits for this to become true and sets it back to false when it
    /// moves on.
    /// </summary>
    public bool CurrentPlateIsGoingFast
    {
        get { return m_bPlateIsGoingFast; }
        set { m_bPlateIsGoingFast = value; }
    }

    public PLATESPINDETECTION m_SpinRecorder = new PLATESPINDETECTION();

    /// <summary>
    /// The recorder is advanced in both Update and FixedUpdate; the velocity read here drives
    /// SpinSpeed in the next FixedUpdate.
    /// </summary>
    void GetPlateSpinStatus()
    {
        m_SpinRecorder.Update();
        m_fGestureSpinSpeed = m_SpinRecorder.GetVelocity();
    }
    void FixedUpdate()
    {
        m_SpinRecorder.FixedUpdate();
        SpinAnimSpeed = SpinSpeed;
    }

    /// <summary>
    /// Check for step left input
    /// </summary>
    /// <returns></returns>
    public bool GetStepLeftInput()
    {
        bool bAction = false;
        // The performer is looked up again on every call before comparing positions.
        m_Performer = GameObject.Find("PlateSpinner").GetComponent<PERFORMER>();

        // If the player is not in the correct position step left
        if (m_Performer.PerformerPosition > m_iSelectedPosID)
        {
            bAction |= true;
        }

        return bAction;
    }

    /// <summary>
    /// Check for step right input
    /// </summary>
    /// <returns></returns>
    public bool GetStepRightInput()
    {
        bool bAction = false;
        m_Performer = GameObject.Find("PlateSpinner").GetComponent<PERFORMER>();

        // If the player is not in the correct position step right
        if (m_Performer.PerformerPosition < m_iSelectedPosID)
        {
            bAction |= true;
        }

        return bAction;
    }

    /// <summary>
    /// The position the player has chosen by tapping; it starts at 0, the centre pole.
    /// </summary>
    public int m_iSelectedPosID;

    /// <summary>
    /// Gets the drop plate flag, do not manually clear this, it resets itself.
    /// </summary>
    /// <returns></returns>
    bool bPoleGrabGestureComplete = false;
    bool bDropPlateGestureComplete = false;
    bool bPlacePlateInputComplete = false;
    public bool GetDropPlateInput()
    {
        bool bAction = false;

        bAction |= GetDropPlateGestureComplete();

        return bAction;
    }

    /// <summary>
    /// Gets the grab pole flag, do not manually clear this, it resets itself.
    /// </summary>
    /// <returns></returns>
    public bool GetGrabPoleInput()
    {
        bool bAction = false;

        bAction |= GetGrabGestureComplete();

        return bAction;
    }

    public bool GetReleasePoleInput()
    {
        // Always false, so release of the pole is never requested from here.
        bool bAction = false;

        return bAction;
    }

    /// <summary>
    /// Empty, because the place flag clears itself when GetPlacePlateInput reads it.
    /// </summary>
    public void ClearPlacePlateInput()
    {

    }

    /// <summary>
    /// Gets the place plate flag, do not manually clear this, it resets itself.
    /// </summary>
    /// <returns></returns>
    public bool GetPlacePlateInput()
    {
        bool bAction = true;

        // The initial true is always replaced by the one-shot place flag.
        bAction = GetPlacePlateGestureComplete();

        return bAction;
    }

    private int GetNearestPoleID(Vector2 pos)
    {
        Vector3 v3Pos = new Vector3(pos.x, pos.y, 0f);
        return GetNearestPoleID(v3Pos);
    }

    /// <summary>
    /// Casts the screen point onto the z = 0 plane, removes the half-distance shift used for even
    /// pole counts, then negates x and rounds it away from zero. For an odd count, x -1.3 gives
    /// -1.8, which becomes ID 1; x 2.6 gives 3.1, which becomes -3 and is then clamped to
    /// m_LeftSide.
    /// </summary>
    private int GetNearestPoleID(Vector3 pos)
    {
        Ray inputRay = FRONTENDCONTROLLER.SceneCamera.ScreenPointToRay(pos);
        Plane okPlane = new Plane(Vector3.back, Vector3.zero);
        float fDist = 0f;
        okPlane.Raycast(inputRay, out fDist);
        Vector3 worldPos = inputRay.origin + inputRay.direction * fDist;
        Vector3 posOnPlane = new Vector3(worldPos.x - (((m_iNumPoles & 1) == 0) ? (m_fPoleDistance / 2) : 0), 0.1f, worldPos.z + 0.5f);
        int snapToPole = (int)-(posOnPlane.x + posOnPlane.x / Mathf.Abs(posOnPlane.x) * 0.5f);
        if (snapToPole < m_LeftSide) { snapToPole = m_LeftSide; }
        if (snapToPole > m_RightSide) { snapToPole = m_RightSide; }
        posOnPlane.x = -snapToPole;
        // When a debug object is assigned, it shows the snapped position with the even-count shift
        // added back.
        if (m_DebugObject)
        {
            m_DebugObject.transform.position = new Vector3(posOnPlane.x + (((m_iNumPoles & 1) == 0) ? (m_fPoleDistance / 2) : 0), posOnPlane.y, posOnPlane.z);
        }

        return snapToPole;
    }

    public GameObject m_DebugObject;

    /// <summary>
    /// The lowest and highest position IDs of the built poles and stacks; both start at the centre,
    /// 0.
    /// </summary>
    private int m_LeftSide = 0;
    private int m_RightSide = 0;

    private bool GetDropPlateGestureComplete()
    {
        if (bDropPlateGestureComplete)
        {
            bDropPlateGestureComplete = false;

            return true;
        }
        return false;
    }

    private bool GetGrabGestureComplete()
    {
        if (bPoleGrabGestureComplete)
        {
            bPoleGrabGestureComplete = false;

            return true;
        }
        return false;
    }

    private bool GetPlacePlateGestureComplete()
    {
        if (bPlacePlateInputComplete)
        {
            bPlacePlateInputComplete = false;

            return true;
        }
        return false;
    }

    public bool bAllowDebug = false;
    
    int m_iTarget;
    bool m_bFixedSelection;
    /// <summary>
    /// A swipe is only taken when unpaused, no swipe is running, the performer carries a plate, and
    /// its position ID magnitude is below the pole count.
    /// </summary>
    bool SwipeStart(int FingerID, Vector2 pos)
    {
        if (Time.timeScale == 1f && bSwiping == false && m_Performer.IsCarryingAPlate && Mathf.Abs(m_Performer.PerformerPosition) < m_iNumPoles)
        {
            bSwiping = true;
            m_StartPos = pos;
            return true;
        }
        return false;
    }

    int m_DragPoleId = 0;
    bool bSwiping = false;
    Vector2 m_StartPos;

    private bool bGesturing = false;
    /// <summary>
    /// Movement is measured in screen fractions, and 0.04 is 0.2 squared. Short drags are kept;
    /// longer ones are kept only while vertical movement dominates. For example, (0.3, 0.1) is long
    /// and mostly sideways, so the swipe is cancelled and the drag released.
    /// </summary>
    bool SwipeUpdate(int FingerID, Vector2 pos)
    {
        Vector2 screenDelta = m_StartPos - pos;
        screenDelta.x /= Screen.width;
        screenDelta.y /= Screen.height;

        if (screenDelta.sqrMagnitude > 0.04f) // a gesture that should trigger after a little distance travelled
        {
            if (Mathf.Abs(screenDelta.x) < Mathf.Abs(screenDelta.y))  // a swipe with y bias?
            {
                return true;
            }
        }
        else
        {
            return true;
        }

        bSwiping = false;
        return false;
    }

    /// <summary>
    /// Only drags longer than 0.2 of the screen count. An end point with higher y than the start
    /// raises the grab flag, otherwise the drop flag, and both cases also raise the place flag.
    /// </summary>
    void SwipeEnd(int FingerID, Vector2 pos)
    {
        bSwiping = false;
        Vector2 screenDelta = m_StartPos - pos;
        screenDelta.x /= Screen.width;
        screenDelta.y /= Screen.height;
        if (screenDelta.sqrMagnitude > 0.04f)
        {                    
            if (m_StartPos.y < pos.y)
            {
                // drag the whole thing up 
                bPoleGrabGestureComplete = true;
            }
            else
            {
                // drag the whole thing down
                bDropPlateGestureComplete = true;
            }
            bPlacePlateInputComplete = true;
        }
    }


    /// <summary>
    /// Static, so it is shared by every instance; it grows by 360 for each full oval loop until
    /// CollectGestureSpeed reads and clears it.
    /// </summary>
    static float m_GestureSpeed = 0;
    Vector2 prevDirection;
    Vector2 prevPos;
    float angleAccum;

    public static float CollectGestureSpeed()
    {
        float ret = m_GestureSpeed;
        m_GestureSpeed = 0f;
        return ret;
    }

    /// <summary>
    /// A new oval resets the accumulated angle and speed, and it is refused while paused or while
    /// another oval is running.
    /// </summary>
    bool OvalStart(int FingerID, Vector2 pos)
    {
        if (Time.timeScale == 1.0f && bGesturing == false)
        {
            m_GestureSpeed = 0;
            bGesturing = true;
            prevPos = pos;
            angleAccum = 0;
            prevDirection = Vector2.zero;
            return true;
        }
        return false;
    }
    /// <summary>
    /// A segment counts only once it is longer than about 0.07 of the screen height (0.005
    /// squared-fraction). The turn between consecutive segments is signed by the perpendicular dot
    /// product and summed. For example, four quarter turns in the same direction make 360, which
    /// adds 360 to m_GestureSpeed and drops the sum back to 0.
    /// </summary>
    bool OvalUpdate(int FingerID, Vector2 pos)
    {
        // Pausing mid-drag abandons the gesture and clears its accumulated turn.
        if (Time.timeScale != 1.0f) // someone paused the world...
        {
            angleAccum = 0;
            m_GestureSpeed = 0;
            bGesturing = false;
            return false;
        }
        Vector2 directionDelta = prevPos - pos;
        if ((directionDelta / (float)Screen.height).sqrMagnitude > 0.005f)
        {
            if ((prevDirection / (float)Screen.height).sqrMagnitude > 0.005f)
            {
                // measure angle
                float angle = Vector2.Angle(prevDirection, directionDelta);
                angle = Mathf.Clamp(angle, -90f, 90f);

                // multiply by a cross product sign, which we get from a perpendicular dot product
                Vector2 perp;
                perp.x = -prevDirection.y;
                perp.y = prevDirection.x;
                float dot = Vector2.Dot(perp, directionDelta);
                // A segment exactly in line with the previous one is not accumulated, and the
                // reference point is left in place, so the next segment is measured from the same
                // start.
                if (Mathf.Abs(dot) > float.Epsilon)
                {
                    angle *= dot / Mathf.Abs(dot);
                    angleAccum += angle;
                    prevDirection = directionDelta;
                    prevPos = pos;
                }
                if (Mathf.Abs(angleAccum) >= 360)
                {
                    angleAccum -= (angleAccum / Mathf.Abs(angleAccum)) * 360;
                    m_GestureSpeed += 360;
                }
            }
            else
            {
                prevDirection = directionDelta;
                prevPos = pos;
            }
        }
        return true;
    }


    void OvalEnd(int FingerID, Vector2 pos)
    {
        // Lifting the finger zeroes the speed, so only loops collected before the release count.
        m_GestureSpeed = 0f;
        bGesturing = false;
    }

    #region Tutorial #####

    /// <summary>
    /// The order matters: a completed stage advances to the next value by adding 1, and Num, after
    /// FreeRun, falls to the default branch that ends the tutorial.
    /// </summary>
    enum Stage { Start, Pausing, GoToPlates, GoToPole, SwipeUp, SpinPlate, SwipeDown, FreeRun, Num };
    Stage m_eStage;
    int m_iTutorialPass;
    TUTORIAL_HELPER m_TutorialHelper;
    /// <summary>
    /// Fixed selection starts on, so taps only count on the current target until the SwipeDown
    /// stage turns it off.
    /// </summary>
    void SetupTutorial()
    {
        m_TutorialHelper = GameObject.Find("Prefab_tut_Helper").GetComponent<TUTORIAL_HELPER>();
        m_bFixedSelection = true;
        m_iTutorialPass = 0;
        m_bDoDropPlate = false;
    }
    public float m_fScorePerSpeedSecond;
    public float m_fScore = 0;

    public int m_iNumPoles;
    public float m_fNumSeconds = 0f;
    public float m_fPlateSpinTime = 10f;
    /// <summary>
    /// Reused as the countdown for both the Start and Pausing stages; each stage reloads it before
    /// handing over.
    /// </summary>
    float m_TutorialStartDelay = 3f;
    float m_EndTutorialDelay = 3f;
    public float m_fTimer = 0;
    public GameObject[] m_CameraList;

    bool m_bTimerStarted = false;
    bool m_bFinishedGame = false;

    /// <summary>
    /// Seven slots, one per position ID from 3 to -3, at index 3 - ID.
    /// </summary>
    public GameObject[] m_goPoles = new GameObject[7];
    private bool[] m_bIsPlateOnPole = new bool[7];

    // tutorial stuff:
    int m_iIsLeftSetup = -1;
    /// <summary>
    /// Polls one condition per stage each frame. The flow is Start (3s), Pausing (5s), GoToPlates,
    /// GoToPole, SwipeUp and SpinPlate. The first pass loops back to Pausing with pass 1, and the
    /// second loops back in drop mode, which sends GoToPole straight to SwipeDown, then FreeRun,
    /// and finally the end countdown.
    /// </summary>
    void UpdateTutorialStage()
    {
        bool bBumpStage = false;
        bool bCheckStage = false;

        switch (m_eStage)
        {
            case Stage.Start:
                m_TutorialStartDelay -= Time.deltaTime;
                bCheckStage = m_TutorialStartDelay <= 0;
                if (bCheckStage)
                {
                    m_TutorialHelper.SetText("You can PRESS MENU to pause,\nrestart, or exit a game.", 0.5f);
                    m_TutorialHelper.ClearHelper(0.5f);
                    bBumpStage = true;
                    m_TutorialStartDelay = 5f;
                }
                break;
            case Stage.Pausing:
                m_TutorialStartDelay -= Time.deltaTime;
                bCheckStage = m_TutorialStartDelay <= 0;
                if (bCheckStage)
                {
                    m_TutorialHelper.SetText("Tap on a plate stack to\nget a plate.", 0.5f);
                    m_TutorialHelper.SetPointer(m_goStacks[1].transform.position + Vector3.up * 2f, 0.5f);
                    // While fixed selection is on, only a tap that resolves to ID -1 is accepted
                    // at this stage.
                    m_iTarget = -1;
                    bBumpStage = true;
                }
                break;

            case Stage.GoToPlates:
                bCheckStage = m_Performer.IsCarryingAPlate;
                if (bCheckStage)
                {
                    m_TutorialHelper.SetText("Tap on the pole to move", 0.5f);
                    // Slot 2 + pass matches ID 1 - pass: pass 0 points at ID 1 in slot 2, and pass
                    // 1 points at the centre, ID 0, in slot 3.
                    m_TutorialHelper.SetPointer(m_goPoles[2 + m_iTutorialPass].transform.position + Vector3.up * 2f, 0.5f);
                    m_iTarget = 1 - m_iTutorialPass;
                    bBumpStage = true;
                }
                break;
            case Stage.GoToPole:
                bCheckStage = (1 - m_iTutorialPass) == m_Performer.PerformerPosition;
                if (bCheckStage)
                {
                    if (m_bDoDropPlate)
                    {
                        m_TutorialHelper.ClearHelper(0.5f);
                        m_TutorialHelper.SetText("Swipe down to drop", 0.5f);
                        m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Swipe_Down, 0.5f);
                        // The stage is set directly and no bump is requested, skipping SwipeUp and
                        // SpinPlate in drop mode.
                        m_eStage = Stage.SwipeDown;
                    }
                    else
                    {
                        m_TutorialHelper.ClearHelper(0.5f);
                        m_TutorialHelper.SetText("Swipe up to lift", 0.5f);
                        m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Swipe, 0.5f);
                        bBumpStage = true;
                    }
                }
                break;
            case Stage.SwipeUp:
                bCheckStage = IsPlateOnPole(1 - m_iTutorialPass);
                if (bCheckStage)
                {
                    m_TutorialHelper.SetText("Draw ovals to spin", 0.5f);
                    m_TutorialHelper.SetHelper(TUTORIAL_HELPER.HELPER.Gesture, 0.5f);
                    bBumpStage = true;
                }
                break;
            case Stage.SpinPlate:
                bCheckStage = CurrentPlateIsGoingFast;
                if (bCheckStage)
                {
                    m_TutorialHelper.ClearHelper(0.5f);
                    if (m_iTutorialPass == 0)
                    {
                        m_TutorialHelper.SetText("Now try a second plate", 0.5f);
                        m_TutorialStartDelay = 3f;
                        // This jumps back by direct assignment; bBumpStage stays false, so the
                        // stage is not also incremented.
                        m_eStage = Stage.Pausing;
                        m_iTutorialPass++;
                        CurrentPlateIsGoingFast = false;
                    }
                    else
                    {
                        m_TutorialHelper.SetText("You can drop plates if " + "you need to spin", 0.5f);
                        m_TutorialStartDelay = 3f;
                        m_eStage = Stage.Pausing;
                        CurrentPlateIsGoingFast = false;
                        // The pass stays 1, so the drop visit targets ID 0 again, and GoToPole now
                        // branches to SwipeDown.
                        m_bDoDropPlate = true;
                    }
                }
                break;
            case Stage.SwipeDown:
                bCheckStage = !m_Performer.IsCarryingAPlate;
                if (bCheckStage)
                {
                    m_TutorialHelper.ClearHelper(0.5f);
                    // From here on, taps select any position freely.
                    m_bFixedSelection = false;
                    bBumpStage = true;
                }
                break;
            case Stage.FreeRun:
                // FreeRun completes on its first frame, showing the final text and starting the
                // 3-second end delay.
                bCheckStage = true;
                if (bCheckStage)
                {
                    m_TutorialHelper.SetText("Tutorial Complete", 0.5f);
                    m_EndTutorialDelay = 3f;
                    bBumpStage = true;
                }
                break;
            // Once the end delay reaches zero, CancelGame is called on every frame this branch
            // runs.
            default:
                // this is where we end, bump to the main menu
                m_EndTutorialDelay -= Time.deltaTime;
                if (m_EndTutorialDelay <= 0f)
                {
                    PERSISTANTCONTROL.CancelGame();
                }
                break;
        }

        if (bBumpStage)
        {
            m_eStage = m_eStage + 1;
        }
    }

    private PERFORMER m_Performer;

    public bool m_bAnimsMirrorPlayer = true;
    /// <summary>
    /// Filled by SetUpScene in creation order; under BOTHSIDES, the EASYSIDE stack is index 0 and
    /// the HARDSIDE stack is index 1.
    /// </summary>
    List<GameObject> m_goStacks = new List<GameObject>();
    private ANIMATIONCONTROLLER m_HiLightAnimCtrl;
    /// <summary>
    /// Set after the second spin pass so that the next GoToPole completion teaches dropping instead
    /// of lifting.
    /// </summary>
    bool m_bDoDropPlate = false;
    #endregion
}
