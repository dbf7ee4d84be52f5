/*
 * Runs a plate-spinning minigame. It reads the level and difficulty from PERSISTANTCONTROL, lays
 * out up to seven poles and one or two plate stacks along the x axis, then each frame counts down
 * the timer, adds up the score reported by every tagged plate, and ends the game two seconds after
 * the timer passes zero. Touch input arrives through two sets of drag callbacks registered in
 * Start: straight swipes raise one-shot grab, drop and place flags that callers read through the
 * Get...Input methods, while circling drags add whole turns to a static gesture speed.
 * PLATESPINDETECTION collects that speed each frame, and FixedUpdate turns it into animation
 * speed. Pole ids run 3 to -3 and map to array slots by 3 minus the id.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LogicAnim;

public class PSPINMANAGER : MonoBehaviour {

    private GameObject LevelsPrefab;
    private PLATESPINLEVEL[] LevelLookUp;
	
	public int m_iLevel=1 ;
	public DIFFICULTY m_iDifficuly;
    public float m_fPoleDistance = 1.0f;

    public GameObject m_PlateStackPref;
    public GameObject m_PolePref;

    public GameObject m_CentrePiecePref;
    public GameObject m_EndPiecePref;
    public GameObject m_FlatPiecePref;

    private GameObject m_HiLight;

    public float m_fScorePerSpeedSecond;
    public float m_fScore=0;
    private PLATESPINNINGRESULT m_GameResult;
	
	//level setup
	public int m_iNumPoles;
    public float m_fNumSeconds;
	public float m_fPlateSpinTime=10.0f;
	
	public float m_fTimer=0;	
	public GameObject[] m_CameraList;
	
	bool m_bTimerStarted=false;
	bool m_bFinishedGame=false;
	
	/// <summary>
	/// Accumulates circling-gesture turns into a velocity; Update feeds it and FixedUpdate scales
	/// it by spindrag.
	/// </summary>
	public PLATESPINDETECTION m_SpinRecorder = new PLATESPINDETECTION();
    /// <summary>
    /// Seven slots, one per pole id from 3 down to -3 (slot = 3 - id), so id 0 is slot 3 and id -3
    /// is slot 6; unused slots stay null.
    /// </summary>
    public GameObject[] m_goPoles = new GameObject[7];
    private bool[] m_bIsPlateOnPole = new bool[7];
    /// <summary>
    /// Starts at -1 so that the first idle frame always applies the performer facing.
    /// </summary>
    private int m_iIsLeftSetup = -1;
    public bool m_bAnimsMirrorPlayer = true;


    /// <summary>
    /// Write-only: any true assignment starts the countdown, and false never stops it again.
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
	/// Runs once; m_bFinishedGame guards against the repeated calls Update makes every frame while
	/// the timer stays at or below -2.
	/// </summary>
	void EndGame()
	{
		if(!m_bFinishedGame)
		{
            // Rounds half up, e.g. 41.5 becomes 42.
            m_GameResult.TotalScore = (uint)Mathf.FloorToInt(m_fScore+0.5f);
            PERSISTANTCONTROL.SetGameEndScore(m_GameResult);
            PERSISTANTCONTROL.FinishedGame();
			m_bFinishedGame = true;
		}
	}

    // Use this for initialization
    void Awake()
    {
        m_Performer = GameObject.Find("PlateSpinner").GetComponent<PERFORMER>();
    }

    void Start()
    {
        SpinPower = m_fSpinPower;

        // Level numbers are stored one-based here; a stored value of 10000 gives 9999 and hands
        // control to the tutorial component.
        m_iLevel = PERSISTANTCONTROL.GetGameLevel() - 1;

        if(m_iLevel == 9999)
        {
            SwitchToTutorial();
            TUTORIAL_SWITCH.TutorialActive = true;            
            // Returning here skips level setup and callback registration; the tutorial component
            // takes over and this one is destroyed.
            return;
        }
        TUTORIAL_SWITCH.TutorialActive = false;

        LevelsPrefab = GameObject.FindGameObjectWithTag("LevelDetails");
        LevelLookUp = LevelsPrefab.GetComponent<PLATESPIN_LEVELS>().m_LevelLookUp;
        m_HiLight = GameObject.Find("HUD_PlateSpinner_HiLight");
        m_HiLightAnimCtrl = m_HiLight.GetComponent<ANIMATIONCONTROLLER>();
        // Sequence 1 ("Scale") is started and then frozen at speed 0, so SetHiLightScale can pick
        // a frame by seeking to a position.
        m_HiLightAnimCtrl.AddAnimationSequence(0, new string[] { "HUD_PlateSpinner_SpinLoop" });
        m_HiLightAnimCtrl.AddAnimationSequence(1, new string[] { "Scale" });
        m_HiLightAnimCtrl.PlayNow_EmptyQueue(1, 1);
        m_HiLightAnimCtrl.SetAnimationSpeed(1, 0);

        // In debug mode the level is forced to 9 on HARD, and Update also leaves the timer frozen.
        if ( !bAllowDebug )
        {
            m_iLevel = PERSISTANTCONTROL.GetGameLevel() - 1;
            m_iDifficuly = PERSISTANTCONTROL.GetGameDifficulty();
        }
        else
        {
            m_iLevel = 9;
            m_iDifficuly = DIFFICULTY.HARD;

        }

		//set up the pole info
		for(int j=0;j<7;j++)
		{
			m_goPoles[j] = null;
			m_bIsPlateOnPole[j] = false;
		}
		
		Reset();
        // Both gesture handlers receive every drag; tap handling in Update uses bGesturing to stay
        // out of the way of the circling gesture.
        TOUCHINPUT.RegisterDragCallbacks(SwipeStart, SwipeUpdate, SwipeEnd);
        TOUCHINPUT.RegisterDragCallbacks(OvalStart, OvalUpdate, OvalEnd);
		
        AUDIOPLAYER.PlayMusic(AUDIOPLAYER.MUSICTYPE.PLATESPIN_MUSIC);
	}

    void OnDestroy()
    {
        TOUCHINPUT.UnRegisterDragCallbacks(SwipeStart, SwipeUpdate, SwipeEnd);
        TOUCHINPUT.UnRegisterDragCallbacks(OvalStart, OvalUpdate, OvalEnd);
    }

    /// <summary>
    /// Reading this moves the highlight as a side effect: it projects this frame's tap into the
    /// world, picks the nearest pole or stack id, and highlights it.
    /// </summary>
    public int m_PoleID_Pick
    {  
        get
        {
            Vector2 pos;
            TOUCHINPUT.HasFrameTap(out pos);
            Vector3 pos3 = new Vector3(pos.x, pos.y, 0);

		    int tempID = GetNearestPoleID(pos3);
		    SetHiLightPostion(tempID);

            return tempID;
        }
    }	
	
	// Update is called once per frame
	void Update()
    {
        // Republishes the inspector value in the static field every frame, so other code sees
        // later edits.
        SpinPower = m_fSpinPower;

        if (Time.timeScale == 1.0f)
        {
            bool HasTap = TOUCHINPUT.HasFrameTap();
            // A tap that belongs to a circling gesture must not move the selection.
            HasTap &= !bGesturing;
            if (HasTap)
            {
                m_iSelectedPosID = m_PoleID_Pick;
            }
        }

        float TimeInSecs = 0;
		
		// The countdown waits until a plate has been picked up (see PlatePickedUp).
		if( m_bTimerStarted && !bAllowDebug )
		{
			m_fTimer -= Time.deltaTime;
		}
		
		TimeInSecs = m_fTimer;
		if( TimeInSecs <= 0 )
		{
			TimeInSecs = 0;
		}
		
		// Shows whole seconds rounded half up, clamped so the display never goes negative.
		this.GetComponent<GUICONTROLLERPLATE>().SetTimer((int)(TimeInSecs+0.5f));
		
		// Score and spin seconds only accumulate while time remains; the two seconds after zero
		// add nothing.
		if(TimeInSecs > 0)
		{
			float ScoreFrame=0;
            float SecondsFrame = 0;
			
			GameObject[] PlateList = GameObject.FindGameObjectsWithTag("PlateInstance");
			foreach(GameObject Plate in PlateList)
			{
				ScoreFrame +=Plate.GetComponent<PLATE>().ScoreCollect;
				SecondsFrame +=Plate.GetComponent<PLATE>().SecondsCollect;
			}
			m_fScore +=ScoreFrame;
			
			this.GetComponent<GUICONTROLLERPLATE>().SetScore((int)(m_fScore+0.5f));	
            m_GameResult.NumSecondsCombined += SecondsFrame;
		}
		
		// Two seconds of grace after the display reaches zero before results are sent.
		if(m_fTimer <= -2.0f)
		{
			EndGame();
		}


        UpdatePlateSpinDetection();


        //check if performer needs ot turn around
        if (m_Performer.IsIdle)
        {
            // isLeft is fixed at 0, so this block runs on the first idle frame and then stays
            // satisfied because m_iIsLeftSetup becomes 0.
            int isLeft = 0;
            if (isLeft != m_iIsLeftSetup)
            {
                // With mirroring on and isLeft 0, bFlip is true and the x scale becomes -1 for the
                // performer and for every pole.
                bool bFlip = m_bAnimsMirrorPlayer && isLeft == 0 || !m_bAnimsMirrorPlayer && isLeft == 1;
                Vector3 scale = new Vector3(bFlip ? -1 : 1, 1, 1);
                m_Performer.transform.localScale = scale;
                GameObject[] PlateList = GameObject.FindGameObjectsWithTag("PoleInstance");
                foreach (GameObject plate in PlateList)
                {
                    plate.transform.localScale = scale;
                }
                m_iIsLeftSetup = isLeft;
            }
        }
	}

    private void UpdatePlateSpinDetection()
    {
        //detect if spin is happening
        GetPlateSpinStatus();
    }

    void Reset()
	{
		// Level tables are indexed per difficulty; the numbers of poles, seconds and plate drag
		// all come from the same row.
		m_iNumPoles = LevelLookUp[m_iLevel].m_LevelNumCanes[(int)(m_iDifficuly)];
		
		//set the camera pos
        for (int j = 0; j < m_CameraList.Length; j++)
        {
            if (j == m_iNumPoles - 1)
            {
                FRONTENDCONTROLLER.SceneCamera.transform.position = m_CameraList[j].transform.position;
                FRONTENDCONTROLLER.SceneCamera.transform.rotation = m_CameraList[j].transform.rotation;
            }
        }

		m_fNumSeconds=LevelLookUp[m_iLevel].m_LevelNumSeconds[(int)(m_iDifficuly)];
		m_fTimer=m_fNumSeconds;

        m_fGestureSpinSpeed = 0;
		
		m_fPlateSpinTime = LevelLookUp[m_iLevel].m_LevelPlateDrag[(int)(m_iDifficuly)];;
		
		SetUpScene();
		
		
		// A fresh result record for each setup; EndGame later fills TotalScore and submits it.
		m_GameResult=(PLATESPINNINGRESULT)(LADATABASE.AllocGameResult(GAMETYPE.GAME_PLATESPIN));
	}
	
	void SetUpScene()
	{
		//de allocate all plates ,stacks, poles
		for(int j=0;j<m_bIsPlateOnPole.Length;j++)
		{
			m_bIsPlateOnPole[j] = false;
		}

        GameObject[] PlateList = GameObject.FindGameObjectsWithTag("PlateInstance");
		foreach(GameObject Plate in PlateList)
		{
			Destroy(Plate);
		}

        GameObject[] BrokenPlateList = GameObject.FindGameObjectsWithTag("BrokenPlateInstance");
        foreach (GameObject Plate in BrokenPlateList)
        {
            Destroy(Plate);
        }

		
        GameObject[] PlateStackList = GameObject.FindGameObjectsWithTag("PlateStack");
		foreach(GameObject Stack in PlateStackList)
		{
			Destroy(Stack);
		}



        GameObject[] PoleBasePieceList = GameObject.FindGameObjectsWithTag("PoleBasePiece");
        foreach (GameObject BasePiece in PoleBasePieceList)
        {
            Destroy(BasePiece);
        }

        GameObject[] PoleList = GameObject.FindGameObjectsWithTag("PoleInstance");
        foreach (GameObject Pole in PoleList)
        {
            Destroy(Pole);
        }

		
		// Must run before the stack placement below, which reads m_goPoles[3] and the
		// m_LeftSide/m_RightSide range.
		InitialisePoleSetup();
		
		GameObject NewStack;
		
		Vector3 StackPos=Vector3.zero;
		
		// An even pole count shifts the whole row by half a spacing, so the stack moves by the
		// same amount.
		if((m_iNumPoles&1)==0) //even
		{
			StackPos +=new Vector3(m_fPoleDistance/2.0f,0,0);
		}
		
		// Puts the stack one spacing beyond the outermost pole; e.g. 4 poles, spacing d: d/2 + d*2
		// = 2.5d; 3 poles: d*2 = 2d.
		StackPos+=new Vector3(m_fPoleDistance,0.0f,0.0f)*((m_iNumPoles+1)/2);
		
		switch(LevelLookUp[m_iLevel].m_LevelStackPos)
		{
			case PLATESTACKPOS.EASYSIDE:
                NewStack = (GameObject)Instantiate(m_PlateStackPref);
				NewStack.transform.position =-StackPos;
                // Easy-side stack sits at negative x, where positive ids live; for 4 poles the id
                // is 2 + 1 = 3, which matches the x of -2.5d that id 3 would have.
                NewStack.GetComponent<PLATESTACK>().m_iPosID = ((m_iNumPoles + 1) / 2) + (((m_iNumPoles & 1) == 0) ? 1 : 0);
                m_goStacks.Add(NewStack);
                // Widens the selectable id range so that taps can reach the stack as well as the
                // poles.
                if (m_LeftSide > NewStack.GetComponent<PLATESTACK>().m_iPosID) m_LeftSide = NewStack.GetComponent<PLATESTACK>().m_iPosID;
                if (m_RightSide < NewStack.GetComponent<PLATESTACK>().m_iPosID) m_RightSide = NewStack.GetComponent<PLATESTACK>().m_iPosID;
                break;
			case PLATESTACKPOS.HARDSIDE:
                NewStack = (GameObject)Instantiate(m_PlateStackPref);
				NewStack.transform.position =StackPos;
				// Hard-side stack sits at positive x with a negative id, e.g. 4 poles gives -2 at
				// 2.5d.
				NewStack.GetComponent<PLATESTACK>().m_iPosID = -((m_iNumPoles+1)/2);
                m_goStacks.Add(NewStack);
                if (m_LeftSide > NewStack.GetComponent<PLATESTACK>().m_iPosID) m_LeftSide = NewStack.GetComponent<PLATESTACK>().m_iPosID;
                if (m_RightSide < NewStack.GetComponent<PLATESTACK>().m_iPosID) m_RightSide = NewStack.GetComponent<PLATESTACK>().m_iPosID;
                break;
			case PLATESTACKPOS.BOTHSIDES:
                NewStack = (GameObject)Instantiate(m_PlateStackPref);
				NewStack.transform.position =-StackPos;
                NewStack.GetComponent<PLATESTACK>().m_iPosID = ((m_iNumPoles + 1) / 2) + (((m_iNumPoles & 1) == 0) ? 1 : 0);
                m_goStacks.Add(NewStack);
                if (m_LeftSide > NewStack.GetComponent<PLATESTACK>().m_iPosID) m_LeftSide = NewStack.GetComponent<PLATESTACK>().m_iPosID;
                if (m_RightSide < NewStack.GetComponent<PLATESTACK>().m_iPosID) m_RightSide = NewStack.GetComponent<PLATESTACK>().m_iPosID;

                NewStack = (GameObject)Instantiate(m_PlateStackPref);
				NewStack.transform.position =StackPos;
                NewStack.GetComponent<PLATESTACK>().m_iPosID = -((m_iNumPoles + 1) / 2);
                m_goStacks.Add(NewStack);
                if (m_LeftSide > NewStack.GetComponent<PLATESTACK>().m_iPosID) m_LeftSide = NewStack.GetComponent<PLATESTACK>().m_iPosID;
                if (m_RightSide < NewStack.GetComponent<PLATESTACK>().m_iPosID) m_RightSide = NewStack.GetComponent<PLATESTACK>().m_iPosID;
                break;
		}

        m_Performer.PlateStackInit();
        // The performer starts at the centre pole, which is id 0 in slot 3.
        m_Performer.transform.position = m_goPoles[3].transform.position + m_Performer.m_vZeroPos;
        m_Performer.PerformerPosition = 0;

        GameObject.Find("SpotLightPlaneLeft").GetComponent<LOOKAT_BILLBOARD>().m_Camera = FRONTENDCONTROLLER.SceneCamera.transform;
        GameObject.Find("SpotLightPlaneRight").GetComponent<LOOKAT_BILLBOARD>().m_Camera = FRONTENDCONTROLLER.SceneCamera.transform;
    }

	void InitialisePoleSetup()
	{
		// The first pole always goes in slot 3 (id 0); odd counts centre it on x = 0, even counts
		// shift it by half a spacing.
		bool bIsOdd = ((m_iNumPoles&1)==1);
		int numPoles = m_iNumPoles;
		int iPoleNum = 0;
		GameObject HighDetailPole;
		Vector3 offset;
		if(bIsOdd)
		{
			HighDetailPole = (GameObject)Instantiate(m_CentrePiecePref);
			offset = Vector3.zero;
		}
		else
		{
            // With an even count, two poles get the end piece, anything more gets the flat piece.
            HighDetailPole = (GameObject)Instantiate(numPoles <= 2 ? m_EndPiecePref : m_FlatPiecePref);
			offset = new Vector3(m_fPoleDistance/2.0f,0,0);
		}
		m_goPoles[3] = (GameObject)Instantiate(m_PolePref);
		HighDetailPole.transform.position = Vector3.zero + offset;
		m_goPoles[3].transform.position = Vector3.zero + offset;
		numPoles-=1;
		iPoleNum+=1;
		
		bool bIsRight=false;
		// Alternates sides, placing positive ids at negative x and then negative ids at positive
		// x. With 4 poles and spacing d, ids 0, 1, -1, 2 land at 0.5d, -0.5d, 1.5d, -1.5d.
		while(numPoles>0)
		{
			int dist = bIsRight ? -iPoleNum : iPoleNum;
            if (m_LeftSide > dist) m_LeftSide = dist;
            if (m_RightSide < dist) m_RightSide = dist;
            int index = 3 - dist;
            // numPoles counts the poles still to place, so the last two placed get end pieces and
            // earlier ones get flat pieces.
            GameObject pole = (GameObject)Instantiate(numPoles<=2 ? m_EndPiecePref : m_FlatPiecePref);
            m_goPoles[index] = (GameObject)Instantiate(m_PolePref);
				if(!bIsRight)
				{
					// Pieces on the positive-id side are mirrored in x.
					pole.transform.localScale = new Vector3(-1.0f,1.0f,1.0f);
				}
			pole.transform.position = new Vector3(-dist*m_fPoleDistance,0.0f,0.0f) + offset;
            m_goPoles[index].transform.position = new Vector3(-dist * m_fPoleDistance, 0.0f, 0.0f) + offset;
            numPoles-=1;

			// The distance only grows after both sides have a pole at the current distance.
			if(bIsRight)
			{
				iPoleNum+=1;
			}
			bIsRight=!bIsRight;
			
		}
        SetHiLightPostion(0);
    }
	
	/// <summary>
	/// Takes the given object itself rather than a copy: it detaches it, retags it as a plate and
	/// parks it 1.5 units above the pole. iPoleID must be in -3..3 and have a pole, because the
	/// slot is used without a check.
	/// </summary>
	public void InitialisePlate(int iPoleID, GameObject pref)
	{
        int index = 3 - iPoleID;
        GameObject pole = m_goPoles[index];
		m_bIsPlateOnPole[index] = true;
		
		GameObject Plate = pref;
		
		Plate.transform.parent = null;
		
		// The tag makes Update count this plate's score and makes SetUpScene destroy it.
		Plate.tag = "PlateInstance";
		
		Plate.transform.position = pole.transform.position + new Vector3(0.0f,1.5f,0.0f);
		
		Quaternion mirrorPlate = Quaternion.identity;
		mirrorPlate.x = -1;
		Plate.transform.rotation = mirrorPlate;
		Plate.transform.localScale = Vector3.one;
		
		PLATE plateController = Plate.GetComponent<PLATE>();
		// Links the plate to its pole id and pole object through its PLATE component.
		plateController.m_iPositionID = iPoleID;
		plateController.m_Pole = pole;
	}


    /// <summary>
    /// Looks for a pole with the id first, then for a stack with the same id. Only x and z are
    /// copied, so the highlight keeps its own height; an unmatched id leaves it where it is.
    /// </summary>
    void SetHiLightPostion(int id)
    {
		GameObject overPole = null;
        overPole = GetPoleAt(id);
        if (overPole == null)
        {
            foreach(GameObject stack in m_goStacks)
            {
                if (stack.GetComponent<PLATESTACK>().m_iPosID == id)
                {
                    overPole = stack;
                    SetHiLightScale(1);
                }
            }
        }
        else
        {
            SetHiLightScale(0);
        }

        if(overPole != null)
        {
            Vector3 polePos = overPole.transform.position;
            Vector3 highPos = m_HiLight.transform.position;
            highPos.x = polePos.x;
            highPos.z = polePos.z;
            m_HiLight.transform.position = highPos;
        }
    }

    /// <summary>
    /// Seeks the frozen "Scale" animation: frame 25 at 30 fps (25/30 ≈ 0.83 s) for a stack, or
    /// frame 0 for a pole.
    /// </summary>
    void SetHiLightScale(int val)
    {
        const float GrowFrame = 25;
        const float GrowTime = 1.0f / 30.0f;
        if (val > 0.0f)
        {
            m_HiLightAnimCtrl.SetAnimationPosition(1, GrowFrame * GrowTime);
        }
        else
        {
            m_HiLightAnimCtrl.SetAnimationPosition(1, 0.0f);
        }
    }	

    public float m_fSpinPower = 1.0f;
    public static float SpinPower = 1.0f;

    public bool IsPlayerSpinning()
    {
        return m_fGestureSpinSpeed > 0;
    }

    public bool IsPlateOnPole(int iPoleID)
	{
		bool bRes = true;		
		// Ids outside the seven slots report no plate instead of indexing out of range; GetPoleAt
		// and IsPoleActive follow the same rule.
		if(iPoleID < -3 || iPoleID > 3)
		{
			return false;
		}
        int index = 3 - iPoleID;
        bRes = m_bIsPlateOnPole[index];
		return bRes;
	}

	public bool IsPoleActive(int iPoleID)
	{
        if (iPoleID < -3 || iPoleID > 3) return false;
        int index = 3 - iPoleID;
        return m_goPoles[index]!=null;
	}
	
	public GameObject GetPoleAt(int iPoleID)
	{
        if (iPoleID < -3 || iPoleID > 3) return null;
        int index = 3 - iPoleID;
        return m_goPoles[index];
	}

    public bool bAllowDebug = false;
	public void ResetPolePlateState(int iPoleID)
	{
        if (iPoleID >= -3 && iPoleID <= 3)
        {
            m_bIsPlateOnPole[3 - iPoleID] = false;
        }
    }

	public float GetPlateSpinTime()
	{
		return m_fPlateSpinTime;
	}

    float m_fGestureSpinSpeed = 0;


    /// <summary>
    /// Maps the capped velocity (0..10) to 0..1, e.g. 5 gives 0.5.
    /// </summary>
    public float SpinSpeed {
        get { return Mathf.Clamp01(m_fGestureSpinSpeed * 0.1f); }
    }

    float m_fSpinAnimSpeed = 1.0f;
    public float SpinAnimSpeed {
        set { 
            // Each set eases the speed 3% toward a target between 1 and 4 (1 + 3 × value), so an
            // input of 1 moves the speed from 1 to 1.09 on the first step. The same speed is
            // applied to the performer's spin clip and, when one is named, to the pole's clip.
            m_fSpinAnimSpeed = Mathf.Lerp(m_fSpinAnimSpeed,1+value*3,0.03f);
            m_Performer.animation[m_Performer.PerformerAnimClips[(int)PERFORMER.ACTION.SPINPOLE]].speed = m_fSpinAnimSpeed;
		    GameObject pole = GetPoleAt(m_Performer.PerformerPosition);
		    if(pole!=null && m_Performer.PoleAnimClips[(int)PERFORMER.ACTION.SPINPOLE]!="None")
			    pole.animation[m_Performer.PoleAnimClips[(int)PERFORMER.ACTION.SPINPOLE]].speed = m_fSpinAnimSpeed;
        }
    }

   
	void GetPlateSpinStatus()
	{
        // Pulls the turns gathered since the last frame into the recorder, then reads back the
        // clamped velocity.
        m_SpinRecorder.Update();
        m_fGestureSpinSpeed = m_SpinRecorder.GetVelocity();
	}

    void FixedUpdate()
    {
        m_SpinRecorder.FixedUpdate();
        // Runs at the physics rate, so the easing in SpinAnimSpeed depends on the fixed timestep,
        // not on frame rate.
        SpinAnimSpeed = SpinSpeed;
    }

	public bool GetStepLeftInput()
	{
		bool bInput=false;
        // The performer is looked up again on every call.
        m_Performer = GameObject.Find("PlateSpinner").GetComponent<PERFORMER>();
		// Asks for a step left while the performer's id is above the selected id;
		// GetStepRightInput is the mirror case.
		if(m_Performer.PerformerPosition > m_iSelectedPosID)
		{
			bInput |= true;
		}
		return bInput;
	}

	public bool GetStepRightInput()
	{
		bool bInput=false;
		m_Performer = GameObject.Find("PlateSpinner").GetComponent<PERFORMER>();
		if(m_Performer.PerformerPosition < m_iSelectedPosID)
		{
			bInput |= true;
		}
		return bInput;
	}

	/// <summary>
	/// Reading consumes the flag, so each completed swipe answers true once.
	/// </summary>
	public bool GetDropPlateInput()
	{
		bool bInput=false;
		bInput |= GetDropPlateGestureComplete();
		return bInput;
	}
	
	public bool GetGrabPoleInput()
	{
		bool bInput=false;		
		
		bInput |=GetGrabGestureComplete();
		
		return bInput;
	}
	
	public bool GetReleasePoleInput()
	{
		bool bInput=false;
		return bInput;		
	}
	
	public void ClearPlacePlateInput()
	{
	}

	public bool GetPlacePlateInput()
	{
		bool bInput=true;
		
		bInput = GetPlacePlateGestureComplete();
		
		return bInput;
	}

    int GetNearestPoleID(Vector2 pos)
    {
        Vector3 pos_3d = new Vector3(pos.x, pos.y, 0);
        return GetNearestPoleID(pos_3d);
    }

	/// <summary>
	/// Casts the screen point onto the z = 0 plane (Plane with normal Vector3.back through the
	/// origin) to find where along the pole row it lands.
	/// </summary>
	int GetNearestPoleID(Vector3 pos)
	{
		Ray OnScreenRay = FRONTENDCONTROLLER.SceneCamera.ScreenPointToRay(pos);
		Plane PlaneX = new Plane(Vector3.back,Vector3.zero);
		
		float ClickPosOnPluane = 0;
		PlaneX.Raycast(OnScreenRay,out ClickPosOnPluane);
		Vector3 WorldPos = OnScreenRay.origin+OnScreenRay.direction*ClickPosOnPluane;
		
		//adjust it so that it happens on this plane
		Vector3 AdjVec = new Vector3
        (
            WorldPos.x-((m_iNumPoles&1)==0 ? m_fPoleDistance/2.0f : 0),
            0.1f,
            WorldPos.z+0.5f
        );
		
		//get the pole from the position
        int id = (int)(-(AdjVec.x + AdjVec.x/Mathf.Abs(AdjVec.x)*0.5f));
        if (id < m_LeftSide) id = m_LeftSide;
        if (id > m_RightSide) id = m_RightSide;
        AdjVec.x = -id;

		if(m_DebugObject)
		{
			m_DebugObject.transform.position = new Vector3(AdjVec.x + ((m_iNumPoles&1)==0 ? m_fPoleDistance/2.0f : 0),AdjVec.y,AdjVec.z);
		}

		return id;
	}

    int m_LeftSide, m_RightSide;
	PERFORMER m_Performer;
	public int m_iSelectedPosID;

    private ANIMATIONCONTROLLER m_HiLightAnimCtrl;
    List<GameObject> m_goStacks = new List<GameObject>();

    public GameObject m_DebugObject;
	
	//input methods
	
	bool bPoleGrabGestureComplete=false;
	bool bDropPlateGestureComplete=false;
	bool bPlacePlateInputComplete=false;
	
	bool bSwiping = false;
	
	int m_DragPoleId =0;
	Vector2 m_StartPos;
	
	bool GetDropPlateGestureComplete()
	{
		if(bDropPlateGestureComplete)
		{
			bDropPlateGestureComplete=false;
			return true;
		}
		return false;
	}
	
	bool GetGrabGestureComplete()
	{
		if(bPoleGrabGestureComplete)
		{
			bPoleGrabGestureComplete=false;
			return true;
		}	
		return false;
	}

	bool GetPlacePlateGestureComplete()
	{
		if(bPlacePlateInputComplete)
		{
			bPlacePlateInputComplete=false;
			return true;
		}
		return false;		
	}
	
	bool SwipeStart(int FingerID, Vector2 pos)
	{
		if(Time.timeScale==1.0f)
		{
			{
				if(!bSwiping)
				{
                    // A swipe is only tracked while the performer carries a plate and stands
                    // within the pole count.
                    if (m_Performer.IsCarryingAPlate && Mathf.Abs(m_Performer.PerformerPosition) < m_iNumPoles)
                    {
						bSwiping =true;
						m_StartPos = pos;
						return true;
					}
				}
			}
		}
		return false;
	}
	
	const float MAX_SWIP_LENGTH = 0.2f;
	bool SwipeUpdate(int FingerID, Vector2 pos)
	{		
        // Distance is measured as a fraction of screen width and height; 0.2 means 20% of the
        // screen.
        Vector2 SwipeVec = m_StartPos - pos;
		SwipeVec.x/=Screen.width;
		SwipeVec.y/=Screen.height;

		// Short drags keep being tracked. Long drags stay tracked only while mostly vertical; a
		// long horizontal drag clears bSwiping and returns false.
		if(SwipeVec.sqrMagnitude > MAX_SWIP_LENGTH*MAX_SWIP_LENGTH )
		{
			if(Mathf.Abs(SwipeVec.x)<Mathf.Abs(SwipeVec.y))
			{
				return true;
			}
		}
		else
		{
			return true;
		}

		bSwiping=false;
        return false;
	}
	
	void SwipeEnd(int FingerID, Vector2 pos)
	{
		bSwiping=false;
		
		Vector2 SwipeVec = m_StartPos - pos;
		SwipeVec.x/=Screen.width;
		SwipeVec.y/=Screen.height;
		 // A long release sets grab when the end y is greater than the start y and drop otherwise,
		 // and it always sets place as well.
		 if(SwipeVec.sqrMagnitude > MAX_SWIP_LENGTH*MAX_SWIP_LENGTH )
		{
			if(m_StartPos.y < pos.y)
			{
				bPoleGrabGestureComplete=true;
			}
			else
			{
				bDropPlateGestureComplete=true;
			}
			bPlacePlateInputComplete=true;
		}
	}

	/// <summary>
	/// Static, so the detection class can collect it without holding an instance; each
	/// CollectGestureSpeed returns the turns gathered so far and resets the total.
	/// </summary>
	static float m_GestureSpeed;
    public static float CollectGestureSpeed()
    {
        float ret = m_GestureSpeed;
        m_GestureSpeed = 0;
        return ret;
    }

	bool bGesturing = false;
	
	Vector2 prevDirection;
	Vector2 prevPos;
	float angleAccum; 
	
	bool OvalStart(int FingerID, Vector2 pos)
	{
		if(Time.timeScale==1.0f)
		{
            if(!bGesturing)
            {
			    // Starting a circle resets the angle and direction history so no earlier turning
			    // carries over.
			    m_GestureSpeed=0;
			    bGesturing=true;	
			    prevPos = pos;
			    angleAccum = 0;					
			    prevDirection = Vector2.zero;
			    return true;
            }
		}
		return false;
	}
	
	
	bool OvalUpdate(int FingerID, Vector2 pos)
	{
		// Any time scale other than 1 cancels the gesture and discards its progress.
		if(Time.timeScale!=1.0f)
		{
			angleAccum =0;
			m_GestureSpeed=0;
			bGesturing=false;
			return false;
		}
		Vector2 vecDir = prevPos - pos;
		// Movement only counts once the finger has moved more than about 7% of screen height
		// (√0.005) since the last counted point; e.g. about 76 pixels on a 1080-pixel-high screen.
		if((vecDir/Screen.height).sqrMagnitude > 0.005f)
		{		
			// The first long-enough segment only sets the reference direction.
			if((prevDirection/Screen.height).sqrMagnitude <= 0.005f)
			{
				prevDirection = vecDir;
				prevPos = pos;
				return true;
			}
			
			// Vector2.Angle gives an unsigned 0..180 degrees, and anything over 90 is capped at
			// 90. The sign comes from the dot product with the previous direction turned 90
			// degrees, so turning one way adds angle and turning the other way takes it away.
			float flRawRadAngle = Vector2.Angle(prevDirection,vecDir);
            flRawRadAngle = Mathf.Clamp(flRawRadAngle, -90, +90);
			
			Vector2 perpPrev;
			
			perpPrev.x = -prevDirection.y;
			perpPrev.y = prevDirection.x;
			
			float sign = Vector2.Dot(perpPrev,vecDir);
			
			// A straight segment gives no sign and leaves the reference direction and point as
			// they were.
			if(Mathf.Abs(sign) > float.Epsilon)
			{			
				flRawRadAngle *= (sign)/Mathf.Abs(sign);
			
				angleAccum +=flRawRadAngle;
				prevDirection = vecDir;
				prevPos = pos;
			}
			// Each full 360 degrees in either direction adds 360 to the gesture speed and keeps
			// the remainder, e.g. 370 becomes 10.
			if(Mathf.Abs(angleAccum) >=360.0f)
			{
				angleAccum -= (angleAccum/Mathf.Abs(angleAccum))*360.0f;
				m_GestureSpeed+=360.0f;
			}
		}
		return true;
	}
	
	void OvalEnd(int FingerID, Vector2 pos)
	{
		m_GestureSpeed=0;
		bGesturing=false;
	}

    void SwitchToTutorial()
    {        
        // Copies this component's inspector settings onto a new tutorial component before
        // destroying this one. The level is still 9999 here, and the camera list array is copied
        // rather than shared.
        PSPINMANAGER_TUTORIAL tutorial = gameObject.AddComponent<PSPINMANAGER_TUTORIAL>();
        tutorial.bAllowDebug = bAllowDebug;
        tutorial.m_iLevel = this.m_iLevel;
        tutorial.m_fPoleDistance = this.m_fPoleDistance;

        tutorial.m_PlateStackPref = this.m_PlateStackPref;
        tutorial.m_PolePref = this.m_PolePref;

        tutorial.m_CentrePiecePref = this.m_CentrePiecePref;
        tutorial.m_EndPiecePref = this.m_EndPiecePref;
        tutorial.m_FlatPiecePref = this.m_FlatPiecePref;

        tutorial.m_fScorePerSpeedSecond = this.m_fScorePerSpeedSecond;
        tutorial.m_fScore = this.m_fScore;
        

        tutorial.m_iNumPoles = this.m_iNumPoles;
        tutorial.m_fNumSeconds = this.m_fNumSeconds;
        tutorial.m_fPlateSpinTime = this.m_fPlateSpinTime;
        tutorial.m_fTimer = this.m_fTimer;

        tutorial.m_CameraList = new GameObject[this.m_CameraList.Length];
        this.m_CameraList.CopyTo(tutorial.m_CameraList, 0);

        tutorial.m_bAnimsMirrorPlayer = this.m_bAnimsMirrorPlayer;

        tutorial.m_SpinRecorder.spindrag = this.m_SpinRecorder.spindrag;
        
        UnityEngine.Object.DestroyImmediate(this);
    }
}

[System.Serializable]
public class PLATESPINDETECTION
{   
    public float fAngVel;

    public float spindrag = 20.0f;

    public void Update()
    {
        // Takes the pending turns from both the game and the tutorial managers, since either one
        // may be running.
        fAngVel += PSPINMANAGER.CollectGestureSpeed() + PSPINMANAGER_TUTORIAL.CollectGestureSpeed();
    }

    public void FixedUpdate()
    {        
        // Scales the velocity by spindrag on every physics step.
        fAngVel = fAngVel*spindrag;
    }

    public float GetVelocity()
    {        
        float velocity = fAngVel;
        // Caps at 10; anything at or below 0.001, negatives included, reads as not spinning.
        if (velocity >= 10.0f)
        {
            return 10.0f;
        }
        if (velocity <= 0.001f)
        {
            return 0;
        }
        return velocity;
    }
}

namespace LogicAnim
{
}
