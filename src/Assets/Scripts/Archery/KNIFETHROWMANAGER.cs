/*
 * Runs one knife-throwing round. Start reads the settings for the current level and difficulty,
 * spawns and lays out the target boards with their lollipops and balloons, attaches knife props to
 * the performer's hands, then calls Reset to fill in the counters, results and HUD. Each Update
 * moves the held knives onto their hand holds, advances the round clock, decides whether the round
 * has ended, and aims a ray from the screen centre onto the first board's wheel plane. A tap
 * starts a throw, and the knife spawns once the throw animation passes the release time.
 * LateUpdate then swings every board's arm and turns its wheel from the selected board pattern.
 * The hit tests, BalloonPopped and BonusHit are the public entry points for scoring.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KNIFETHROWMANAGER : MonoBehaviour 
{
    #region Constants
    /// <summary>
    /// Seconds into the "Throw" clip, counted by m_fAnimationThrowTime, at which the flying knife
    /// is spawned from the right hand.
    /// </summary>
    private const float m_fReleaseKnifeAt = 0.18f;
    /// <summary>
    /// Seconds into the "Raise Arm" clip after which the left-hand knife prop appears.
    /// </summary>
    private const float m_fGetKnifeAt = 0.21f;
    /// <summary>
    /// Seconds into the "Raise Arm" clip after which the knife passes to the right hand. It must be
    /// larger than m_fGetKnifeAt, because UpdateAnimationTimers tests it first.
    /// </summary>
    private const float m_fSwapHandsAt = 0.72f;

	public const int m_iMaxNumberOfPatterns = 4;
    public const int m_MaxNumberOfLollipopKeyframes = 16;
    #endregion

    #region Data Structures
    /// <summary>
    /// Per-board runtime handles, filled in Start. Each board has exactly three lollipops, and the
    /// loops elsewhere hard-code 3 to match these arrays.
    /// </summary>
    [System.Serializable]
    public class TARGETBOARD
    {
        public GameObject m_BoardRoot;
        public Transform  m_SwingArmTransform;
        public Transform  m_WheelTransform;
        public GameObject[] m_Lollipop = new GameObject[3];
        public LOLLIPOP[] m_LollipopScript = new LOLLIPOP[3];
        /// <summary>
        /// Local rotations captured at spawn. Arm and wheel motion is applied as a rotation on top
        /// of these each frame, so the animation never accumulates drift.
        /// </summary>
        public Quaternion m_qSwingArmBaseRotation = new Quaternion{};
        public Quaternion m_qWheelBaseRotation    = new Quaternion{};
    }
    #endregion

    public Vector3 AimPosition
    {
        get
        {
            return m_vAimPosition;
        }
    }
  
    #region OnPlaneHit and OnPlaneAim
    /// <summary>
    /// Checks whether a point lies within the board's hit radius of any wheel centre, using squared
    /// distances against m_fRadius2 so no square root is needed. The first matching board in array
    /// order wins and is stored in m_HitTestObject. On a miss, m_HitTestObject is left unchanged.
    /// </summary>
    public bool OnPlaneHitTest( Vector3 Point )
    {
        foreach( TARGETBOARD board in m_TargetBoards )
        {
            if( ( board.m_WheelTransform.position - Point ).sqrMagnitude <= m_fRadius2 )
            {
                m_HitTestObject = board.m_BoardRoot;
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Uses the larger aim radius and reports only whether any board is near. It sets no hit object
    /// and keeps looping after a match.
    /// </summary>
    public bool OnPlaneAimTest( Vector3 Point )
    {
        bool bHit = false;

        foreach( TARGETBOARD board in m_TargetBoards )
        {
            bHit = bHit || ( board.m_WheelTransform.position - Point ).sqrMagnitude <= m_fAimRadius2;
        }

        return bHit;
    }
    #endregion

    /// <summary>
    /// Scores one balloon, shows a popup and counts the balloon down. The popup origin is converted
    /// from world space to a scene-camera screen point and then to a GUI-camera world point, so it
    /// appears over the balloon on the HUD layer.
    /// </summary>
    public void BalloonPopped( Vector3 worldpos )
    {
        m_result.NumBalloonsPopped ++;
        m_result.TotalScore += (uint)m_result.ScorePerBalloon;
        m_GUIControllerScript.SetScore( m_result.TotalScore );

        GameObject go = Instantiate(ScorePrefab) as GameObject;
        go.GetComponentInChildren<SCOREPOPUP>().SetScore( (uint)m_result.ScorePerBalloon );
        go.GetComponentInChildren<SCOREPOPUP>().SetOrigin( FRONTENDCONTROLLER.GUICamera.ScreenToWorldPoint( FRONTENDCONTROLLER.SceneCamera.WorldToScreenPoint( worldpos ) ) );
        
        PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_BURSTBALLOON);

        m_iBalloonsLeft--;
        // Only the exact transition to zero flags that no balloons remain. Update needs this flag
        // to end the round early.
        if (m_iBalloonsLeft == 0)
        {
            m_bNoMoreBalloons = true;
        }
    }
    /// <summary>
    /// Scores a lollipop hit the same way as a balloon. The passed object must carry a LOLLIPOP
    /// component, which is then marked as hit. A null object scores nothing.
    /// </summary>
    public void BonusHit( GameObject Lollipop, Vector3 worldpos )
    {
        if( Lollipop == null )
            return;

        m_result.NumBonusHits ++;
        m_result.TotalScore += (uint)m_result.ScorePerBonus;
        m_GUIControllerScript.SetScore( m_result.TotalScore );

        GameObject go = Instantiate(ScorePrefab) as GameObject;
        go.GetComponentInChildren<SCOREPOPUP>().SetScore( (uint)m_result.ScorePerBonus );
        go.GetComponentInChildren<SCOREPOPUP>().SetOrigin( FRONTENDCONTROLLER.GUICamera.ScreenToWorldPoint( FRONTENDCONTROLLER.SceneCamera.WorldToScreenPoint( worldpos ) ) );

        Lollipop.GetComponent<LOLLIPOP>().SetHit( true );
    }
    #region Unity Callbacks
    private void Awake()
    {
    }

    /// <summary>
    /// Board hits take priority: lollipops are tested only when no wheel is within hit radius.
    /// m_HitTestObject ends up as the board root, the lollipop hit, or null, matching the returned
    /// type.
    /// </summary>
    public HITTYPE GetHitType( Vector3 pos )
    {
        if( OnPlaneHitTest( pos ) )
        {
            return HITTYPE.HIT_BOARD;
        }

        foreach( TARGETBOARD board in m_TargetBoards )
        {
            for( int i = 0; i < 3; i++ )
            {
                if( board.m_LollipopScript[i].OnPlaneHitTest( pos ) )
                {
                    m_HitTestObject = board.m_Lollipop[i];
                    return HITTYPE.HIT_BONUS;
                }
            }
        }

        m_HitTestObject = null;
        return HITTYPE.HIT_NOTHING;
    }

    /// <summary>
    /// Plain average of all wheel positions. For example, wheels at x = 2.0, 1.4 and 0.8 give x =
    /// 1.4.
    /// </summary>
    public Vector3 GetMeanWheelPosition()
    {
        Vector3 MeanPosition = new Vector3( 0.0f, 0.0f, 0.0f );
        foreach( TARGETBOARD board in m_TargetBoards )
        {
            MeanPosition += board.m_WheelTransform.position;
        }

        MeanPosition /= m_TargetBoards.Length;

        return MeanPosition;
    }

    /// <summary>
    /// Tilts by the negative difficulty-based angle around the scene camera's right axis. It reads
    /// static state, so it works without an instance reference.
    /// </summary>
    public static Quaternion GetCameraWobbleRotation()
    {
        return Quaternion.AngleAxis( -m_OffsetAngle, 
                                     FRONTENDCONTROLLER.SceneCamera.transform.right );
    }
    public static float GetCameraWobbleFactor()
    {
        // Multiplying by 0.0f makes the result zero for any finite magnitude, whatever the rising
        // and falling state in Update.
        return m_OffsetMagnetude * 0.0f;
    }
    void Start()
    {
        // The stored level is one-based, and the lookup tables are zero-based. A stored value of
        // 10000 gives 9999, the tutorial marker.
        m_iLevel = PERSISTANTCONTROL.GetGameLevel()-1;
        if(m_iLevel == 9999)
        {
			// SwitchToTutorial destroys this component, so the method returns at once and none of
			// the setup below runs.
			SwitchToTutorial();
			TUTORIAL_SWITCH.TutorialActive = true;
			return;
        }
		TUTORIAL_SWITCH.TutorialActive = false;

        // The object tagged "LevelDetails" must exist and carry KNIFETHROW_LEVELS, or the reads
        // below fail.
        LevelsPrefab = GameObject.FindGameObjectWithTag("LevelDetails");

        LevelLookUp = LevelsPrefab.GetComponent<KNIFETHROW_LEVELS>().m_LevelLookUp;
        m_result.ScorePerBalloon = LevelsPrefab.GetComponent<KNIFETHROW_LEVELS>().PointsPerBalloon;
        m_result.ScorePerBonus = LevelsPrefab.GetComponent<KNIFETHROW_LEVELS>().PointsPerBonus;
        m_result.ScorePerSecond = LevelsPrefab.GetComponent<KNIFETHROW_LEVELS>().PointsPerSecondRemain;
        m_iDifficulty = PERSISTANTCONTROL.GetGameDifficulty();

		// Per-level arrays are indexed by the difficulty value, so each level needs one entry per
		// difficulty.
		m_iPatternNumber = (int)LevelLookUp[m_iLevel].m_LevelBoardMotion[(int)m_iDifficulty];
        m_fTimerSeconds = LevelLookUp[m_iLevel].m_LevelNumSeconds[(int)m_iDifficulty];
    
        GESTURES.SetupDetection(new int[] { (int)ACTIONGESTURES.ACTION_KNIFETHROW });

        int NumBoards = LevelLookUp[m_iLevel].m_NumBoards;
        // With no boards there is nothing to hit, so the editor is paused and this manager removes
        // itself.
        if (NumBoards <= 0)
        {
            Debug.LogError("There are no Knife Boards!");
            Debug.Break();
            Destroy(this);
            return;
        }

        // Where should I start?  
        // I assume the center of the board is at X = 0.0f
        bool bIsNumBoardsOdd = ( NumBoards & 1 ) == 1;
        float XOffset;
        if( bIsNumBoardsOdd )
        {
            // Both branches give (N - 1) / 2 gap widths. For example, three boards with a gap of
            // 1.0 give an offset of 1.0.
            XOffset = ( NumBoards - 1 ) * 0.5f * m_BoardGapSize;
        }
        else
        {
            XOffset = ( NumBoards - 1 ) * ( m_BoardGapSize * 0.5f );
        }

        m_TargetBoards = new TARGETBOARD[NumBoards];
        // Each extra board shrinks all boards by the scale factor. For example, three boards with
        // factor 0.2 give 1 - 2 * 0.2 = 0.6.
        m_fBoardScale = 1.0f - ( NumBoards - 1.0f ) * m_BoardScaleFactor;
        for( int i = 0; i < NumBoards; i ++ )
        {
            // Setup transforms for this board
            m_TargetBoards[i] = new TARGETBOARD();
            m_TargetBoards[i].m_BoardRoot = (GameObject)Instantiate( m_KnifeBoardObject );
            m_TargetBoards[i].m_SwingArmTransform = m_TargetBoards[i].m_BoardRoot.transform.FindChild( "prop_TargetBoard_SwingArm" );
            m_TargetBoards[i].m_WheelTransform    = m_TargetBoards[i].m_SwingArmTransform.transform.FindChild( "prop_TargetBoard_Wheel" );

            // Lollipops
            for( int k = 0; k < 3; k ++ )
            {
                // Child paths must exist in the board prefab. Lollipops are named with suffixes 1
                // to 3 under "dum_Bonus" on the swing arm, so they move with the arm.
                m_TargetBoards[i].m_Lollipop[k] = m_TargetBoards[i].m_SwingArmTransform.transform.FindChild( "dum_Bonus/prop_TargetBoard_BonusB" + (k+1) ).gameObject;
                m_TargetBoards[i].m_LollipopScript[k] = m_TargetBoards[i].m_Lollipop[k].GetComponent<LOLLIPOP>();
                m_TargetBoards[i].m_LollipopScript[k].SetScale( m_fBoardScale );
            }

            // Record base rotation for swing arm and wheel for delta updating.
            m_TargetBoards[i].m_qSwingArmBaseRotation = m_TargetBoards[i].m_SwingArmTransform.localRotation;
            m_TargetBoards[i].m_qWheelBaseRotation    = m_TargetBoards[i].m_WheelTransform.localRotation;

            // Determine positions
            float NextXPos = XOffset - m_BoardGapSize * i * m_fBoardScale + m_BoardXOff;
            m_TargetBoards[i].m_BoardRoot.transform.localScale = new Vector3( m_fBoardScale, m_fBoardScale, m_fBoardScale );
            m_TargetBoards[i].m_BoardRoot.transform.position   = new Vector3( NextXPos, 0.0f, -1.30f + m_BoardZOff );
        }

        // Squared radii are scaled with the boards, so the hit tests shrink with them. For
        // example, 0.95 * 0.6 = 0.57 gives 0.3249. This must run after m_fBoardScale is set.
        m_fRadius2 = m_fBoardScale * m_fRadius * ( m_fBoardScale * m_fRadius );
        m_fAimRadius2 = m_fBoardScale * m_fAimRadius * ( m_fBoardScale * m_fAimRadius );

        m_Reticule = GameObject.Find( "HUD_Reticule" );
        m_Performer = GameObject.Find( "KnifeThrower_M" );
        m_GUIControllerScript = gameObject.GetComponent<GUICONTROLLER>();

        // Bone names come from the performer rig. When a bone is missing, its hold is attached to
        // "Main Camera", so the knife props still have a parent.
        GameObject RightHand = GameObject.Find( "Bip01 R Hand" );
        GameObject LeftHand = GameObject.Find( "Bip01 L Hand" );
        
        // Empty hold objects act as fixed offsets inside the hand bones. Update copies their world
        // pose onto the knife props each frame.
        m_RightHandHold = (GameObject)Instantiate( m_EmptyGameObject );
        m_LeftHandHold  = (GameObject)Instantiate( m_EmptyGameObject );

        if( RightHand )
        {
            m_RightHandHold.transform.parent = RightHand.transform;
        }
        else
        {
            m_RightHandHold.transform.parent = GameObject.Find( "Main Camera" ).transform;
        }
        if( LeftHand )
        {
            m_LeftHandHold.transform.parent = LeftHand.transform;
        }
        else
        {
            m_LeftHandHold.transform.parent = GameObject.Find( "Main Camera" ).transform;
        }

        Vector3 HandPos = new Vector3( 0.0f, 0.0f, 0.0f );
        Quaternion HandRot = new Quaternion( 0.0f, 0.0f, 0.0f, 0.0f );

        m_RightHandHold.transform.localRotation = HandRot;
        HandPos.x = -0.145f;
        HandPos.y  = 0.077f;
        HandPos.z  = 0.082f;
        m_RightHandHold.transform.localPosition = HandPos;
        HandRot.x = 0.0f;
        HandRot.y = 180.0f;      // Flip on YAxis for Mirroring
        HandRot.z = 0.0f;
        m_LeftHandHold.transform.localRotation = HandRot;
        HandPos.x = -0.108f;
        HandPos.y = 0.071f;
        HandPos.z = -0.08f;
        m_LeftHandHold.transform.localPosition = HandPos;

        // Held-knife props start hidden. UpdateAnimationTimers and the throw code switch them on
        // and off in step with the arm animations.
        m_HoldingKnifeR = (GameObject)Instantiate( m_HoldingKnifeObject );
        m_HoldingKnifeR.SetActiveRecursively( false );
        m_HoldingKnifeL = (GameObject)Instantiate( m_HoldingKnifeObject );
        m_HoldingKnifeL.SetActiveRecursively( false );
        
        if( m_Performer )
        {
            // Looping these two clips keeps the performer in a resting or raised pose after the
            // queued transitions finish.
            m_Performer.animation[ "Low Arm Idle" ].wrapMode = WrapMode.Loop;
            m_Performer.animation[ "High Arm Raise" ].wrapMode = WrapMode.Loop;
        }
        // Reset needs the boards, the GUI controller and the performer found above, so it must
        // stay after them.
        Reset();

        // The wobble angle grows by 2.5 degrees per difficulty step. It is static, so
        // GetCameraWobbleRotation can read it.
        m_OffsetAngle = 2.5f * (int)m_iDifficulty;
        AUDIOPLAYER.PlayMusic( AUDIOPLAYER.MUSICTYPE.KNIFETHROW_MUSIC );
    }
    void FixedUpdate()
    {
    }
    void LateUpdate()
    {
        // Board motion runs after Update and the animations each frame, so it overrides any
        // animated pose on the arm and wheel.
        UpdateSwingArm();
        UpdateWheel();
    }
    void Update()
    {
        // Update hand transform from hand-tied transform
        m_HoldingKnifeR.transform.position = m_RightHandHold.transform.position;
        m_HoldingKnifeR.transform.rotation = m_RightHandHold.transform.rotation;
        m_HoldingKnifeL.transform.position = m_LeftHandHold.transform.position;
        m_HoldingKnifeL.transform.rotation = m_LeftHandHold.transform.rotation;

        // Update the global clock
        if( bAllowDebug == false )
        {
            // With bAllowDebug set, the round clock stops, so the timer neither counts down nor
            // ends the round.
            m_fGlobalTime += Time.deltaTime;
        }

        // Do we still have lollis?
        int NumBoards = LevelLookUp[m_iLevel].m_NumBoards;
        bool bLollies = false;
        for( int i = 0; i < NumBoards; i ++ )
        {
            for( int k = 0; k < 3; k ++ )
            {
                // A positive m_fState counts as an active lollipop. Any active lollipop keeps the
                // round going after all balloons have popped.
                if( m_TargetBoards[i].m_LollipopScript[k].m_fState > 0.0f ) 
                {
                    bLollies = true;
                }
            }
        }

        // Has the level timer expired or we've ran out of knives to spare?
        if( m_fTimerSeconds - m_fGlobalTime <= 0.0f ||
            ( m_iNumKnivesRemaining <= 0 && m_bThrowing == false ) ||
            ( m_bNoMoreBalloons && bLollies == false ) )
        {
            m_bLevelComplete = true;
        }

        // Kill Game if we're at the end
        if( m_bLevelComplete )
        {
            if( m_Performer && m_Performer.animation.IsPlaying( "Low Arm Idle" ) == false )
            {
                m_Performer.animation.CrossFadeQueued( "Low Arm Idle", 1.0f, QueueMode.PlayNow );
            }

            // Stop the clock
            m_fEndGameDelay -= Time.deltaTime;
            // After completion, m_fEndGameDelay (3 seconds by default) runs down before results
            // are sent. m_bFinishedGame makes sure they are sent only once.
            if( m_fEndGameDelay <= 0.0f && m_bFinishedGame == false )
            {
                // The time bonus is paid only when every balloon popped. For example, 12 seconds
                // at 10 points each adds 120.
                if( m_iBalloonsLeft == 0 )
                {
                    m_result.TotalScore += (uint)( m_result.NumSecondsRemaining * m_result.ScorePerSecond );
                }
                else
                {
                    // Intentionally no bonus because they missed balloons
                    m_result.ScorePerSecond = 0;
                }

                PERSISTANTCONTROL.SetGameEndScore( m_result );
                PERSISTANTCONTROL.FinishedGame();

                m_bFinishedGame = true;
            }
        }
        else
        {
            // seconds left is remainder of this level
            m_result.NumSecondsRemaining = (int)( m_fTimerSeconds - m_fGlobalTime + 0.5f );
            if( m_result.NumSecondsRemaining < 0 )
            {
                m_result.NumSecondsRemaining = 0;
            }

            // Update HUD
            m_GUIControllerScript.SetTimer( m_result.NumSecondsRemaining );
        }

        // Raycast for hit back to player using swing arm 
        UpdateReticule();

        // This must run before the release check below. It clears m_bThrowing and the throw timer
        // whenever the "Throw" clip is not playing, so no knife spawns for that throw.
        UpdateAnimationTimers();
        
        Vector3 v3Raycast = new Vector3( 0.5f * Screen.width, 0.5f * Screen.height, 0.0f );
        Ray AimRay = FRONTENDCONTROLLER.SceneCamera.ScreenPointToRay( v3Raycast );

        // Setup Plane with knife wheel
        Plane WheelPlane = new Plane( m_TargetBoards[0].m_WheelTransform.up, 
                                      m_TargetBoards[0].m_WheelTransform.position );

        // Raycast it
        float Enter = 1.0f;
        WheelPlane.Raycast( AimRay, out Enter );

        // Set position of aimer to be the intersection of mouse origin and direction intersected with Wheel
        Vector3 v3AimPos = AimRay.origin + Enter * AimRay.direction;

        m_vAimPosition = v3AimPos;

        // Disallow Throw is too soon
        bool bCanAim = true;
        m_bKnifeAvailable = true;
        m_bKnifeAvailable &= m_bThrowing == false;
        m_bKnifeAvailable &= bCanAim;

        m_bKnifeAvailable &= ( m_fTimerSeconds - m_fGlobalTime ) > 0.0f;
        m_bKnifeAvailable &= m_bLevelComplete == false;

        // Camera wobble: a throw sets m_Rising, and the magnitude eases towards 1 with a 0.1 s
        // smooth time. Once it reaches 0.99 it eases back to 0 with a 0.5 s smooth time.
        if( m_OffsetMagnetude >= 0.99f )
        {
            m_Rising = false;
        }

        float ApproachRate;
        float Target;
        if( m_Rising )
        {
            ApproachRate = 0.1f;
            Target = 1.0f;
        }
        else
        {
            ApproachRate = 0.5f;
            Target = 0.0f;
        }

        m_OffsetMagnetude = Mathf.SmoothDamp( m_OffsetMagnetude, Target, ref m_OffsetVelocity, ApproachRate );

        // 1st player, allow them to throw if they are touching the screen
        if( m_bKnifeAvailable && Time.timeScale == 1.0f )
        {
            bool bTouched = false;
            bTouched = TOUCHINPUT.HasFrameTap();

            if( bTouched )
            {
                m_Rising = true;
                m_bThrowing = true;
                // The aim point is stored at the moment of the tap, so later aim changes do not
                // move a knife that is already thrown.
                m_vThrownPosition = m_vAimPosition;
                m_iNumKnivesRemaining --;
                m_GUIControllerScript.SetKnives( m_iNumKnivesRemaining );

                PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_THROWNKNIFE);
                
                if( m_Performer )
                {
                    m_Performer.animation.CrossFadeQueued( "Throw", 0.1f, QueueMode.PlayNow );
                    // The arm is raised again only when a knife remains. The last throw leaves the
                    // performer on the throw clip.
                    if( m_iNumKnivesRemaining > 0 )
                    {
                        m_Performer.animation.CrossFadeQueued( "Raise Arm", 0.5f, QueueMode.CompleteOthers );
                        m_Performer.animation.CrossFadeQueued( "High Arm Raise", 0.5f, QueueMode.CompleteOthers );
                    }
                }
                m_fAnimationThrowTime = 0.0f;

                audio.Play();
                m_HoldingKnifeR.SetActiveRecursively( true );
            }
        }

        // The release fires once per throw: m_bThrowing is cleared here, so later frames past 0.18
        // s do nothing.
        if( m_fAnimationThrowTime >= m_fReleaseKnifeAt && m_bThrowing == true )
        {
            m_bThrowing = false;

            GameObject g = (GameObject)Instantiate( m_KnifeObject );
            KNIFE k = g.GetComponent<KNIFE>();

            Vector3 Start = m_RightHandHold.transform.position;
            g.transform.position = Start;

            k.Init( Start, m_vThrownPosition );

            KnifeInstantiations.Enqueue( g );

            // Only the 50 newest thrown knives are kept. Older ones are destroyed oldest first.
            while( KnifeInstantiations.Count > 50 )
            {
                Destroy( KnifeInstantiations.Dequeue() );
            }
        
            m_HoldingKnifeR.SetActiveRecursively( false );
        }
    }
    /// <summary>
    /// Removes the helper objects this component instantiated in Start.
    /// </summary>
    void OnApplicationQuit()
    {
        Destroy( m_LeftHandHold );
        Destroy( m_RightHandHold );
        Destroy( m_HoldingKnifeR );
        Destroy( m_HoldingKnifeL );
    }
    #endregion

    #region Private Member Functions
    private void UpdateAnimationTimers()
    {
        // Without a performer, the throw timer runs on m_bThrowing alone, so knives still release
        // after 0.18 s.
        if( ( m_Performer && m_Performer.animation.IsPlaying( "Throw" ) ) || 
            ( m_Performer == null && m_bThrowing ) )
        {
            m_fAnimationThrowTime += Time.deltaTime;
        }
        else
        {
            m_bThrowing = false;
            m_fAnimationThrowTime = 0.0f;
        }

         if( m_Performer && m_Performer.animation.IsPlaying( "Raise Arm" ) )
         {
             m_fAnimationRaiseTime += Time.deltaTime;
         }
         else
         {
             m_fAnimationRaiseTime = 0.0f;
         }

         if( m_Performer && m_Performer.animation.IsPlaying( "High Arm Raise" ) )
         {
             m_HoldingKnifeR.SetActiveRecursively( true );
         }

         // The checks are ordered so that round end hides both props. Past the swap time only the
         // right knife shows, and between the get and swap times the left knife appears.
         if( m_bLevelComplete )
         {
             m_HoldingKnifeR.SetActiveRecursively( false );
             m_HoldingKnifeL.SetActiveRecursively( false );
         }
         else if( m_fAnimationRaiseTime >= m_fSwapHandsAt )
         {
             m_HoldingKnifeR.SetActiveRecursively( true );
             m_HoldingKnifeL.SetActiveRecursively( false );
         }
         else if( m_fAnimationRaiseTime >= m_fGetKnifeAt )
         {
             m_HoldingKnifeL.SetActiveRecursively( true );
         }
    }

    /// <summary>
    /// Swings every arm by the same angle about its local Z axis: amplitude * sin(Time). Because
    /// Time is multiplied by fTimeDelta, a fTimeDelta of π gives one full swing every 2 seconds.
    /// </summary>
    private void UpdateSwingArm()
    {
        BOARDPATTERN KBP = m_BoardPatterns[ m_iPatternNumber ];
        Vector3 Axis = Vector3.forward;
        float Angle = KBP.m_SwingArm.fAmplitude * Mathf.Sin( KBP.m_SwingArm.Time );
    
        foreach( TARGETBOARD board in m_TargetBoards )
        {
            board.m_SwingArmTransform.localRotation = board.m_qSwingArmBaseRotation * Quaternion.AngleAxis( Angle, Axis );
        }
        KBP.m_SwingArm.Time += Time.deltaTime * KBP.m_SwingArm.fTimeDelta;
    }
    /// <summary>
    /// Angle sign sets the direction. Bidirectional wheels oscillate like the arm, and the one-way
    /// types grow linearly at fAngle degrees per unit of Time. Any other type leaves the angle at
    /// 0. All wheels share the angle.
    /// </summary>
    private void UpdateWheel()
    {
        BOARDPATTERN KBP = m_BoardPatterns[ m_iPatternNumber ];
        float Angle = 0.0f;
        switch( KBP.m_Wheel.Type )
        {
            case WHEEL.TYPE.BIDIRECTIONAL  : 
                Angle = KBP.m_Wheel.fAngle * Mathf.Sin( KBP.m_Wheel.Time );
            break;
            case WHEEL.TYPE.CLOCKWISE:
                Angle = -KBP.m_Wheel.fAngle * KBP.m_Wheel.Time;
            break;
            case WHEEL.TYPE.COUNTERCLOCKWISE:
                Angle = KBP.m_Wheel.fAngle * KBP.m_Wheel.Time;
            break;
        }

        foreach( TARGETBOARD board in m_TargetBoards )
        {
            board.m_WheelTransform.localRotation = board.m_qWheelBaseRotation * Quaternion.AngleAxis( Angle, Vector3.up );
        }

        KBP.m_Wheel.Time += Time.deltaTime * KBP.m_Wheel.fTimeDelta;
    }
    /// <summary>
    /// Restores the round to its starting state: counters, lollipop patterns, board poses, pattern
    /// clocks, balloons, results, thrown knives, HUD and performer animation.
    /// </summary>
    private void Reset()
    {
        m_bThrowing = false;
        m_bLevelComplete = false;
        m_bNoMoreBalloons = false;
        m_fAnimationThrowTime = 0.0f;
        m_fGlobalTime = 0.0f;

        m_iNumKnives = LevelLookUp[m_iLevel].m_LevelNumKnives[(int)m_iDifficulty];

        ResetKnives();
        // Each pattern entry picks its board by iWhichBoard and its lollipop slot by eLollyType.
        // Both must be within the board count and the three slots.
        foreach( LOLLIPOPPATTERN Pattern in LevelLookUp[m_iLevel].m_LollyPatterns[(int)m_iDifficulty].m_Patterns )
        {
            m_TargetBoards[Pattern.iWhichBoard].m_LollipopScript[(int)Pattern.eLollyType].AddPattern( Pattern );
        }

        foreach( TARGETBOARD board in m_TargetBoards )
        {
            foreach( LOLLIPOP lol in board.m_LollipopScript )
            {
                // Lollipops are reset after their patterns are added.
                lol.Reset();
            }
            board.m_WheelTransform.localRotation = board.m_qWheelBaseRotation;
            board.m_SwingArmTransform.localRotation = board.m_qSwingArmBaseRotation;
        }

        BOARDPATTERN KBP = m_BoardPatterns[ m_iPatternNumber ];
        KBP.m_Wheel.Time = 0.0f;
        KBP.m_SwingArm.Time = 0.0f;

        // Balloon creation overwrites m_iBalloonsLeft with the total across all boards.
        CreateBalloons( LevelLookUp[m_iLevel].m_LevelNumBalloons );
            
        // Initialize return Results
        m_result.TotalScore = 0;
        m_result.Game = GAMETYPE.GAME_KNIFETHROW;
        m_result.Rating = RATING.RATING_NOSTARS;
        m_result.NumBalloonsPopped = 0;
        m_result.NumBonusHits = 0;
        // m_fGlobalTime was zeroed above, so the starting seconds are just the level time rounded.
        m_iNumKnivesRemaining = m_iNumKnives;
        m_result.NumSecondsRemaining = (int)( m_fTimerSeconds - m_fGlobalTime + 0.5f );

        foreach( GameObject Knife in KnifeInstantiations )
        {
            Destroy( Knife );           
        }
        KnifeInstantiations.Clear();
     
        m_GUIControllerScript.SetScore( m_result.TotalScore );
        m_GUIControllerScript.SetTimer( m_result.NumSecondsRemaining );
        m_GUIControllerScript.SetKnives( m_iNumKnivesRemaining );

        if( m_Performer )
        {
            m_Performer.animation.CrossFadeQueued( "Raise Arm", 1.0f, QueueMode.PlayNow );
            m_Performer.animation.CrossFadeQueued( "High Arm Raise", 1.0f, QueueMode.CompleteOthers );
        }
    }

    private void ResetKnives()
    {
        foreach( GameObject go in GameObject.FindGameObjectsWithTag( "KnifeInstance" ) )
        {
            Destroy( go );
        }
    }
    /// <summary>
    /// Replaces all balloons: existing "BalloonInstance" objects are destroyed, then iNumBalloons
    /// are spawned per board. The first ten go evenly round the outer ring, and the rest go round a
    /// smaller inner ring at m_fInnerScale.
    /// </summary>
    private void CreateBalloons( int iNumBalloons ) 
    {
        foreach( GameObject go in GameObject.FindGameObjectsWithTag( "BalloonInstance" ) )
        {
            Destroy( go );
        }

        m_iBalloonsLeft = 0;
        foreach( TARGETBOARD board in m_TargetBoards )
        {
        
            GameObject BalloonRoot = board.m_WheelTransform.transform.FindChild( "BalloonAnchor" ).gameObject;

            for( int i = 0; i < iNumBalloons; i ++ )
            {
                GameObject B = (GameObject)Instantiate( m_BalloonGameObject );
                // The count spans all boards: three boards of 12 balloons give 36.
                m_iBalloonsLeft ++;

                // Inner ring contains the last two balloons
                float Radius = 0.0f;
                float Curr = 0.0f;
                float Max;
                if( i < 10 )
                {
                    Radius = m_fOuterRadius;
                    Curr = (float)i;
                    // Spacing divides the circle by the number of balloons on that ring. With 12
                    // balloons, the outer ten sit 36 degrees apart, and the inner two at 0 and 180
                    // degrees.
                    Max = iNumBalloons < 10 ? iNumBalloons : 10;
                }
                else
                {
                    Radius = m_fInnerRadius;
                    Curr = (float)( i - 10 );
                    Max = iNumBalloons - 10;
                
                    // Make smaller
                    B.transform.localScale = new Vector3( m_fInnerScale, m_fInnerScale, m_fInnerScale );
                }

                // Scale down the distance appropriately
                B.transform.localScale *= m_fBoardScale;

                // Place balloons according to current radius
                float Angle = 0.0f;
                float Fraction = ( Curr ) / Max;
                Angle = 2.0f * Mathf.PI * Fraction;

                float X = Radius * Mathf.Cos( Angle );
                float Y = Radius * Mathf.Sin( Angle );
                float Z = 0.0f;
                if( i < 10 )
                {
                    B.renderer.material.SetFloat( "_Shininess", 0.04f );
                }
                else
                {
                    B.renderer.material.SetFloat( "_Shininess", 0.029f );
                }

                B.transform.position = BalloonRoot.transform.position;
                // The offset is added in world X and Y from the anchor, not in the wheel's local
                // axes.
                B.transform.position += new Vector3( X, Y, Z );

                // Make all Balloons pop same time
                var Joint = B.GetComponent<SpringJoint>();
                // Each balloon's spring joint is tied to the anchor's rigidbody, which the prefab
                // must provide.
                Joint.connectedBody = BalloonRoot.rigidbody;
            }
        }
    }
    /// <summary>
    /// Hands the inspector settings over to a new tutorial component, then removes this one at
    /// once. This runs before Start's setup, so the counts passed on are their serialized values.
    /// The board patterns go into a new array of the same length.
    /// </summary>
    private void SwitchToTutorial()
    {
        KNIFETHROWMANAGER_TUTORIAL tut = gameObject.AddComponent<KNIFETHROWMANAGER_TUTORIAL>();
        tut.m_KnifeBoardObject = m_KnifeBoardObject;
        tut.m_BalloonGameObject = m_BalloonGameObject;
        tut.m_KnifeObject = m_KnifeObject;
        tut.m_HoldingKnifeObject = m_HoldingKnifeObject;
        tut.ScorePrefab = ScorePrefab;

        tut.m_fOuterRadius = m_fOuterRadius;
        tut.m_fInnerRadius = m_fInnerRadius;
        tut.m_fInnerScale = m_fInnerScale;
        tut.m_fAnchorZoff = m_fAnchorZoff;
        tut.m_iBalloonsLeft = m_iBalloonsLeft;
        tut.m_BoardGapSize = m_BoardGapSize;
        tut.m_BoardXOff = m_BoardXOff;
        tut.m_BoardZOff = m_BoardZOff;
        tut.m_BoardScaleFactor = m_BoardScaleFactor;
        
        tut.m_vGlobalOffset = m_vGlobalOffset;
        tut.m_vGlobalScale = m_vGlobalScale;
        tut.m_fLinearImpulse = m_fLinearImpulse;
        tut.m_fAngularImpulse = m_fAngularImpulse;

        tut.m_EmptyGameObject = m_EmptyGameObject;
        tut.m_colGoodAim = m_colGoodAim;
        tut.m_colBadAim = m_colBadAim;
        tut.m_iNumKnives = m_iNumKnives;
        tut.m_HitTestObject = m_HitTestObject;
        tut.bAllowDebug = bAllowDebug;     
        tut.m_iPatternNumber = m_iPatternNumber; 
        tut.m_BoardPatterns = new BOARDPATTERN[m_BoardPatterns.Length];
        m_BoardPatterns.CopyTo( tut.m_BoardPatterns, 0 );
        tut.m_iLevel = m_iLevel;

        DestroyImmediate( this );    
    }
    /// <summary>
    /// Keeps the reticule centred on its parent in X and Y, leaves its depth alone, and colours it
    /// by whether a throw is currently allowed.
    /// </summary>
    private void UpdateReticule()
    {
        m_Reticule.transform.localPosition = new Vector3( 0.0f, 0.0f, m_Reticule.transform.localPosition.z );
        m_Reticule.renderer.material.color = m_bKnifeAvailable ? m_colGoodAim : m_colBadAim;
    }
    #endregion
    #region Constant Data
    // Knife Board Info
    private float m_fRadius = 0.95f;
    /// <summary>
    /// Unscaled aim radius. It is larger than the hit radius, so aim feedback starts before a throw
    /// would land.
    /// </summary>
    private float m_fAimRadius = 1.75f;
    private float m_fRadius2;
    private float m_fAimRadius2;
    public float m_fOuterRadius = 0.75f;
    public float m_fInnerRadius = 0.25f;
    public float m_fInnerScale = 0.75f;
    public float m_fAnchorZoff = 0.000f;
    public float m_BoardGapSize = 1.0f;
    public float m_BoardXOff = 1.0f;
    public float m_BoardZOff = -1.0f;
    public float m_BoardScaleFactor = 0.2f;
    /// <summary>
    /// Overwritten in Start from the board count before any use.
    /// </summary>
    private float m_fBoardScale = 0.2f;
    public Vector3 m_vGlobalOffset = new Vector3( 0.0f, 0.0f, 2.0f );
    public Vector3 m_vGlobalScale = new Vector3( -0.001f, 0.001f, 0.0001f );
    public float m_fLinearImpulse = 10.0f;
    public float m_fAngularImpulse = 0.0f;
    private bool m_bKnifeAvailable = true;
    /// <summary>
    /// Seconds between the round ending and the results being handed on.
    /// </summary>
    private float m_fEndGameDelay = 3.0f;
    /// <summary>
    /// Overwritten from m_iNumKnives in Reset.
    /// </summary>
    private int m_iNumKnivesRemaining = 20;
    private Vector3 m_vAimPosition = Vector3.zero;
    private Vector3 m_vThrownPosition = Vector3.zero;
    public Color m_colGoodAim = Color.green;
    public Color m_colBadAim = Color.red;
    public int m_iNumKnives = 20;
    public KNIFETHROWRESULT m_result = new KNIFETHROWRESULT();
    #endregion

    #region Tweakable Constants
    /// <summary>
    /// Balloons still unpopped across all boards. CreateBalloons sets it, and BalloonPopped counts
    /// it down.
    /// </summary>
    public int m_iBalloonsLeft = 0;
    #endregion

    #region Public Data
    public GameObject m_KnifeBoardObject;
    public GameObject m_BalloonGameObject;
    public GameObject m_KnifeObject;
    public GameObject m_HoldingKnifeObject;
    public GameObject ScorePrefab;
    public KNIFETHROWMANAGER.TARGETBOARD[] m_TargetBoards;
    public GameObject m_EmptyGameObject;
    /// <summary>
    /// Last object found by a hit test: a board root, a lollipop, or null after a miss in
    /// GetHitType.
    /// </summary>
    public GameObject m_HitTestObject;
    #endregion

    #region Private Member Variables
    private GUICONTROLLER m_GUIControllerScript;
    private GameObject m_Reticule;
    private GameObject m_Performer;
    private bool m_bThrowing = false;
    private bool m_bLevelComplete = false;
    private bool m_bNoMoreBalloons = false;
    private bool m_bFinishedGame = false;
    private float m_fAnimationThrowTime = 0.0f;
    private float m_fAnimationRaiseTime = 0.0f;
    private float m_fGlobalTime = 0.0f;
    private GameObject m_LeftHandHold;
    private GameObject m_RightHandHold;
    private GameObject m_HoldingKnifeR;
    private GameObject m_HoldingKnifeL;
    private float m_fTimerSeconds = 0.0f;

    private float m_OffsetVelocity = 1.0f;
    /// <summary>
    /// Static so that the static wobble methods can read it. Every instance shares these two
    /// values.
    /// </summary>
    private static float m_OffsetMagnetude = 0;
    private static float m_OffsetAngle = 0;
    private bool m_Rising  = false;

    /// <summary>
    /// Thrown knives, oldest first, capped at 50 in Update and emptied in Reset.
    /// </summary>
    private Queue<GameObject> KnifeInstantiations = new Queue<GameObject>();

    #endregion

    #region Tweakable Variables
    /// <summary>
    /// Per-level settings taken from KNIFETHROW_LEVELS and indexed by the zero-based m_iLevel.
    /// </summary>
    private KNIFETHROWLEVEL[] LevelLookUp;
    #endregion

    #region tweakers
    /// <summary>
    /// Replaced in Start by the zero-based level from PERSISTANTCONTROL.
    /// </summary>
    public int m_iLevel = 1;
    /// <summary>
    /// When set, Update stops advancing the round clock.
    /// </summary>
    public  bool bAllowDebug = false;
    /// <summary>
    /// Index into m_BoardPatterns, read from the level data for the current difficulty.
    /// </summary>
    public int m_iPatternNumber;
    public BOARDPATTERN[] m_BoardPatterns;

    private DIFFICULTY m_iDifficulty;
    private GameObject LevelsPrefab;
    #endregion
}
