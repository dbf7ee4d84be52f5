/*
 * Runs a scripted tutorial for a knife-throwing minigame. Start reads scoring and level data from
 * the object tagged "LevelDetails", builds the target boards, hand anchors and held-knife props,
 * then calls Reset to seed board 0's lollipops and zero the results, and SetupTutorial to arm the
 * stage machine. Each Update advances the tutorial stage, refreshes the timer, aims by casting a
 * ray from the screen centre onto board 0's wheel plane, and on a tap starts a throw whose knife
 * spawns once the throw timer passes the release time. Hits come back through GetHitType,
 * BalloonPopped and BonusHit, which update m_result and the GUI. Taps only throw knives after the
 * TILTSETUP stage sets m_bThrowActivated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KNIFETHROWMANAGER_TUTORIAL : MonoBehaviour 
{
	// POWER
	private const float m_fReleaseKnifeAt = 0.18f;
	/// <summary>
	/// Once m_fAnimationRaiseTime reaches this, the left-hand held knife is shown.
	/// </summary>
	private const float m_fGetKnifeAt = 0.21f;
	/// <summary>
	/// From this raise time on, the right-hand knife is shown and the left one hidden, so the knife
	/// appears to move between hands.
	/// </summary>
	private const float m_fSwapHandsAt = 0.72f;

	/// <summary>
	/// Play time since Reset; the remaining time is m_fTimerSeconds minus this. It stays frozen
	/// while bAllowDebug is true.
	/// </summary>
	private float m_fGlobalTime = 0.0f;

	public GameObject m_KnifeBoardObject;
	public GameObject m_BalloonGameObject;
	
	public GameObject m_KnifeObject;
	public GameObject m_HoldingKnifeObject;

	public GameObject ScorePrefab;

	/// <summary>
	/// Unscaled hit radius; Start multiplies it by the board scale and squares it into m_fRadius2,
	/// so hit tests compare squared distances. At scale 1 that is 0.9025.
	/// </summary>
	private float m_fRadius = 0.95f;
	private float m_fRadius2;
	/// <summary>
	/// Wider unscaled radius for aim tests, squared the same way: 3.0625 at scale 1.
	/// </summary>
	private float m_fAimRadius = 1.75f;
	private float m_fAimRadius2;
	
	/// <summary>
	/// Ring radius for the first ten balloons on a wheel; m_fInnerRadius and m_fInnerScale apply to
	/// balloons eleven onward.
	/// </summary>
	public float m_fOuterRadius = 0.75f;
	public float m_fInnerRadius = 0.25f;
	public float m_fInnerScale = 0.75f;
	
	public float m_fAnchorZoff;
	
	/// <summary>
	/// Live balloon count: CreateBalloons sets it, BalloonPopped decrements it, and reaching
	/// exactly zero sets m_bNoMoreBalloons.
	/// </summary>
	public int m_iBalloonsLeft;
	
	/// <summary>
	/// Per-board references filled in Start by child name. The base rotations are captured so swing
	/// and wheel angles compose onto the rest pose instead of accumulating frame to frame.
	/// </summary>
	[System.Serializable]
	public class TARGETBOARD
	{
		public GameObject m_BoardRoot;
		public Transform m_SwingArmTransform;
		public Transform m_WheelTransform;
		
		/// <summary>
		/// Both arrays hold three entries, matching the three bonus children and the hardcoded 3 in
		/// the loops.
		/// </summary>
		public GameObject[] m_Lollipop = new GameObject[ 3 ];
		public LOLLIPOP[] m_LollipopScript = new LOLLIPOP[ 3 ];
		public Quaternion m_qSwingArmBaseRotation = new Quaternion();
		public Quaternion m_qWheelBaseRotation = new Quaternion();
	}
	public TARGETBOARD[] m_TargetBoards;
	public float m_BoardGapSize = 1.0f;
	public float m_BoardXOff = 1.0f;
	public float m_BoardZOff = -1.0f;
	public float m_BoardScaleFactor = 0.2f;
	private float m_fBoardScale = 0.2f;

	
	
	public Vector3 m_vGlobalOffset = new Vector3( 0f, 0f, 2f );
	public Vector3 m_vGlobalScale = new Vector3( -0.001f, 0.001f, 0.0001f );
		
	public float m_fLinearImpulse = 10.0f;
	public float m_fAngularImpulse;
	
	private GUICONTROLLER m_GUIControllerScript;
	
	private GameObject m_Reticule;
	private GameObject m_Performer;
	
	private bool m_bKnifeAvailable = true;
	private bool m_bThrowing;
	private bool m_bLevelComplete = false;
	private bool m_bNoMoreBalloons = false;
	private bool m_bFinishedGame = false;
	/// <summary>
	/// Seconds to wait after the level completes before the game is cancelled.
	/// </summary>
	private float m_fEndGameDelay = 3.0f;
	/// <summary>
	/// Reset sets this to 99; it is passed to the GUI and decides whether the arm is raised again
	/// after a throw.
	/// </summary>
	private int m_iNumKnivesRemaining = 20;
	
	float m_fAnimationThrowTime;
	
	Vector3 m_vAimPosition = Vector3.zero;
	Vector3 m_vThrownPosition = Vector3.zero;
	
	float m_fAnimationRaiseTime;
	
	public GameObject m_EmptyGameObject;
	GameObject m_LeftHandHold;
	GameObject m_RightHandHold;
	GameObject m_HoldingKnifeR;
	GameObject m_HoldingKnifeL;

	public Color m_colGoodAim = Color.green;
	public Color m_colBadAim = Color.red;
	
	//general gameplay
	public int m_iNumKnives = 20;
	private float m_fTimerSeconds;
	
	// score; and return
	public KNIFETHROWRESULT m_result = new KNIFETHROWRESULT();
	
	/// <summary>
	/// World point on board 0's wheel plane under the screen centre, recomputed every Update.
	/// </summary>
	public Vector3 AimPosition{
		get{
			return m_vAimPosition;
		}
	}
	
	
	//hit test
	public GameObject m_HitTestObject;
	/// <summary>
	/// Returns true for the first board whose wheel centre lies within the scaled hit radius of
	/// Point, storing that board's root in m_HitTestObject. On a miss m_HitTestObject keeps its old
	/// value. The distance is full 3D, so Point need not lie exactly on the plane.
	/// </summary>
	public bool OnPlaneHitTest( Vector3 Point )
	{
		foreach( TARGETBOARD CurTargetBoard in m_TargetBoards )
		{		
			if( ( ( CurTargetBoard.m_WheelTransform.position - Point ).sqrMagnitude <= m_fRadius2 ) )
			{
				m_HitTestObject = CurTargetBoard.m_BoardRoot;
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// True if any board's wheel centre is within the scaled aim radius. Unlike OnPlaneHitTest it
	/// leaves m_HitTestObject alone; once bHit is true the || skips the remaining distance checks.
	/// </summary>
	public bool OnPlaneAimTest( Vector3 Point )
	{
		bool bHit = false;

		foreach( TARGETBOARD CurTargetBoard in m_TargetBoards )
		{
			bHit = bHit || ( ( CurTargetBoard.m_WheelTransform.position - Point ).sqrMagnitude <= m_fAimRadius2 );
		}
		
		return bHit;
	}

	/// <summary>
	/// Adds one balloon's points, e.g. ScorePerBalloon 100 and two pops give 200. The popup origin
	/// maps worldpos to scene-camera screen pixels and back into the GUI camera's world, so it
	/// shows over the balloon in the HUD.
	/// </summary>
	public void BalloonPopped( Vector3 worldpos )
	{

		m_result.NumBalloonsPopped++;
		m_result.TotalScore += (uint)m_result.ScorePerBalloon;
		m_GUIControllerScript.SetScore( m_result.TotalScore );

		GameObject temp = Instantiate(ScorePrefab) as GameObject;
		temp.GetComponentInChildren<SCOREPOPUP>().SetScore((uint)m_result.ScorePerBalloon);
		temp.GetComponentInChildren<SCOREPOPUP>().SetOrigin( (FRONTENDCONTROLLER.GUICamera.ScreenToWorldPoint(FRONTENDCONTROLLER.SceneCamera.WorldToScreenPoint(worldpos))));
		PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_BURSTBALLOON);	

		m_iBalloonsLeft--;
		if( m_iBalloonsLeft == 0 )
		{
			m_bNoMoreBalloons = true;
		}
	}

	/// <summary>
	/// A null lollipop is ignored. Otherwise it scores like BalloonPopped, then marks the lollipop
	/// hit; the BONUS and FREERUN stages poll that m_bHit flag.
	/// </summary>
	public void BonusHit( GameObject Lollipop, Vector3 worldpos )
	{
		if( Lollipop == null )
			return;

		m_result.NumBonusHits++;
		m_result.TotalScore += (uint)m_result.ScorePerBonus;
		m_GUIControllerScript.SetScore( m_result.TotalScore );
		
		GameObject temp = Instantiate(ScorePrefab) as GameObject;
		temp.GetComponentInChildren<SCOREPOPUP>().SetScore((uint)m_result.ScorePerBonus);
		temp.GetComponentInChildren<SCOREPOPUP>().SetOrigin( (FRONTENDCONTROLLER.GUICamera.ScreenToWorldPoint(FRONTENDCONTROLLER.SceneCamera.WorldToScreenPoint(worldpos))));

		Lollipop.GetComponent< LOLLIPOP >().SetHit( true );
	}


	// Note: This Awake is called before the game object that instantiated this  object is Awake'ed. Which means this cant be used as a level init
	void Awake()
	{
	}
	
	/// <summary>
	/// Boards are checked before lollipops, so a point inside a wheel counts as a board hit even
	/// over a lollipop. Lollipops are tried board by board in slot order, and m_HitTestObject is
	/// cleared only on HIT_NOTHING.
	/// </summary>
	public HITTYPE GetHitType( Vector3 pos )
	{
		if( OnPlaneHitTest( pos ) )
		{
			return HITTYPE.HIT_BOARD;
		}
		else
		{
			foreach( TARGETBOARD CurBoard in m_TargetBoards )		
			{
				for( int iBonus=0; iBonus < 3; ++iBonus )
				{
					if( CurBoard.m_LollipopScript[iBonus].OnPlaneHitTest( pos ) )
					{
						m_HitTestObject = CurBoard.m_Lollipop[iBonus];
						return HITTYPE.HIT_BONUS;
					}
				}
			}
			
			m_HitTestObject = null;
			return HITTYPE.HIT_NOTHING;
		}
	}
	
	/// <summary>
	/// Divides by the board count; Start stops before building m_TargetBoards when the level has no
	/// boards.
	/// </summary>
	public Vector3 GetMeanWheelPosition()
	{
		Vector3 Mean = new Vector3(0.0f, 0.0f, 0.0f );
		foreach( TARGETBOARD CurBoard in m_TargetBoards )
		{
			Mean += CurBoard.m_WheelTransform.position;
		}
		Mean /= (float)m_TargetBoards.Length;
		return Mean;
	}
	
	
	
	// Camera "Wobble"
	static float m_OffsetAngle = 0;
	float m_OffsetVelocity = 1.0f;
	static float m_OffsetMagnetude = 0;
	/// <summary>
	/// Tilts around the scene camera's current right axis by the negative offset angle.
	/// </summary>
	public static Quaternion GetCameraWobbleRotation()
	{
		return Quaternion.AngleAxis( -m_OffsetAngle, FRONTENDCONTROLLER.SceneCamera.transform.right );
	}
	public static float GetCameraWobbleFactor()
	{
		return m_OffsetMagnetude * 0.0f;
	}
	/// <summary>
	/// Set when a throw starts and cleared once the wobble magnitude reaches 0.99; it chooses the
	/// SmoothDamp target in Update.
	/// </summary>
	bool m_Rising = false;
	
	KNIFETHROWLEVEL[] LevelLookUp;
	
	/// <summary>
	/// The order matters: level data must load before the board count and Reset are read, boards
	/// must exist before the radii are squared and Reset adds patterns to board 0, and the GUI
	/// controller must be fetched before Reset calls it.
	/// </summary>
	void Start()
	{	
		// global access
		// Set the prefab with knife throw levels info
		LevelsPrefab = GameObject.FindGameObjectWithTag("LevelDetails");
		LevelLookUp = LevelsPrefab.GetComponent<KNIFETHROW_LEVELS>().m_LevelLookUp;
		m_result.ScorePerBalloon = LevelsPrefab.GetComponent<KNIFETHROW_LEVELS>().PointsPerBalloon;
		m_result.ScorePerBonus = LevelsPrefab.GetComponent<KNIFETHROW_LEVELS>().PointsPerBonus;
		m_result.ScorePerSecond = LevelsPrefab.GetComponent<KNIFETHROW_LEVELS>().PointsPerSecondRemain;
		
		GESTURES.SetupDetection( new int[] { (int)ACTIONGESTURES.ACTION_KNIFETHROW } );
		
		// local access
		m_iLevel = 0;
		m_iDifficulty = DIFFICULTY.EASY;
		// The pattern comes from level entry 9 rather than m_iLevel, so LevelLookUp needs at least
		// ten entries; the result indexes m_BoardPatterns, which has four slots.
		m_iPatternNumber = (int)LevelLookUp[9].m_LevelBoardMotion[(int)m_iDifficulty];
		m_fTimerSeconds = 600f;
		
		// BOARDS
		int iNumBoards = LevelLookUp[ m_iLevel ].m_NumBoards;
		// With no boards it logs, pauses the editor, removes this component and returns before any
		// other setup.
		if( iNumBoards <= 0 )
		{
			Debug.LogError( "There are no Knife Boards!" );
			Debug.Break();
			Destroy( this );
			return;
		}
		
		// Both branches give (count - 1) * 0.5 * gap; three boards with gap 1 give an offset of
		// 1.0.
		bool bOdd = ( iNumBoards & 0x1 ) == 1;		
		float BoardOffset = bOdd ? ( iNumBoards - 1 ) * .5f * m_BoardGapSize : // odd num
			( iNumBoards - 1 ) * ( m_BoardGapSize * .5f ); // Even num
		
		m_TargetBoards = new TARGETBOARD[ iNumBoards ];
		// Boards shrink as their count grows: one board gives 1.0, three with factor 0.2 give 0.6,
		// six give 0.0.
		m_fBoardScale = 1.0f - (iNumBoards-1) * m_BoardScaleFactor;
		// Place boards
		for( int iBoardIndex = 0; iBoardIndex < iNumBoards; ++iBoardIndex )
		{
			// Instantiate
			m_TargetBoards[ iBoardIndex ] = new TARGETBOARD();
			m_TargetBoards[ iBoardIndex ].m_BoardRoot = (GameObject)Instantiate( m_KnifeBoardObject );
			m_TargetBoards[ iBoardIndex ].m_SwingArmTransform = m_TargetBoards[ iBoardIndex ].m_BoardRoot.transform.FindChild( "prop_TargetBoard_SwingArm" );
			m_TargetBoards[ iBoardIndex ].m_WheelTransform = m_TargetBoards[ iBoardIndex ].m_SwingArmTransform.transform.FindChild( "prop_TargetBoard_Wheel" );
			
			
			for( int iBonus=0; iBonus < 3; ++iBonus )
			{
				// Lollipops are found by path under the swing arm, so they swing with it but not
				// with the wheel; a missing child makes FindChild return null and .gameObject
				// throw.
				m_TargetBoards[ iBoardIndex ].m_Lollipop[ iBonus ] = m_TargetBoards[ iBoardIndex ].m_SwingArmTransform.transform.FindChild( "dum_Bonus/prop_TargetBoard_BonusB" + ( iBonus + 1 ) ).gameObject;
				m_TargetBoards[ iBoardIndex ].m_LollipopScript[ iBonus ] = m_TargetBoards[ iBoardIndex ].m_Lollipop[ iBonus ].GetComponent< LOLLIPOP >();
				
				m_TargetBoards[ iBoardIndex ].m_LollipopScript[ iBonus ].m_bAutomated = false;
				m_TargetBoards[ iBoardIndex ].m_LollipopScript[ iBonus ].SetScale( m_fBoardScale );
			}
			
			// Captured right after instantiation, before any animation has rotated these
			// transforms.
			m_TargetBoards[ iBoardIndex ].m_qSwingArmBaseRotation = m_TargetBoards[ iBoardIndex ].m_SwingArmTransform.localRotation; 
			m_TargetBoards[ iBoardIndex ].m_qWheelBaseRotation  = m_TargetBoards[ iBoardIndex ].m_WheelTransform.localRotation;
			
			// Place
			float BoardX = BoardOffset - ( m_BoardGapSize * iBoardIndex * m_fBoardScale ) + m_BoardXOff;
			m_TargetBoards[ iBoardIndex ].m_BoardRoot.transform.localScale = new Vector3( m_fBoardScale, m_fBoardScale, m_fBoardScale );
			m_TargetBoards[ iBoardIndex ].m_BoardRoot.transform.position = new Vector3( BoardX, 0.0f, -1.3f + m_BoardZOff );			
		}
		
		// Squared scaled radii; scale 0.6 gives 0.57 squared, 0.3249, for hits.
		m_fRadius2 = ( m_fBoardScale * m_fRadius ) *  ( m_fBoardScale * m_fRadius );
		m_fAimRadius2 = ( m_fBoardScale * m_fAimRadius ) *  ( m_fBoardScale * m_fAimRadius );
	
		// Controls
		m_Reticule = GameObject.Find( "HUD_Reticule" );
		m_Performer = GameObject.Find( "KnifeThrower_M" );

		m_GUIControllerScript = GetComponent< GUICONTROLLER >();
			
		// Character specific
		//  ' Hand Hold' Keep track of hand positions
		GameObject RightHand = GameObject.Find( "Bip01 R Hand" );
		GameObject LeftHand = GameObject.Find( "Bip01 L Hand" );


		m_RightHandHold = (GameObject)Instantiate( m_EmptyGameObject );
		m_LeftHandHold = (GameObject)Instantiate( m_EmptyGameObject );
		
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
	
		// AMEND SPAWNING POSITIONS
		Vector3 v;
		Quaternion q = new Quaternion( 0.0f, 0.0f, 0.0f, 0.0f );
		
		// Right
		m_RightHandHold.transform.localRotation = q;
		// These local offsets are relative to whichever parent was chosen above, so they land
		// differently in the camera fallback case.
		v.x = -0.145f;
		v.y = 0.077f;
		v.z = 0.082f;
		m_RightHandHold.transform.localPosition = v;

		// Left
		q.x = 0.0f;
		q.y = 180.0f;
		q.z = 0.0f;
		m_LeftHandHold.transform.localRotation = q;
		v.x = -0.108f;
		v.y = 0.071f;
		v.z = -0.08f;
		m_LeftHandHold.transform.localPosition = v;
		
		// THROW KNIFE HOLD OBJECT
		m_HoldingKnifeR = (GameObject)Instantiate( m_HoldingKnifeObject );
		m_HoldingKnifeR.SetActiveRecursively( false );
		
		m_HoldingKnifeL = (GameObject)Instantiate( m_HoldingKnifeObject );
		m_HoldingKnifeL.SetActiveRecursively( false );


		if( m_Performer )
		{
			// Looping keeps these idle poses playing after the queued crossfades reach them.
			m_Performer.animation[ "Low Arm Idle" ].wrapMode = WrapMode.Loop;
			m_Performer.animation[ "High Arm Raise" ].wrapMode = WrapMode.Loop;
		}

		Reset();		

		// Difficulty influences camera wobble effect
		m_OffsetAngle = 2.5f * (int)m_iDifficulty;	
		AUDIOPLAYER.PlayMusic( AUDIOPLAYER.MUSICTYPE.KNIFETHROW_MUSIC );
		
		SetupTutorial();
	}
	void LateUpdate()
	{
	}
	void Update()
	{
		// Copies the anchor poses each frame so the props follow the animated bones without being
		// parented to them.
		m_HoldingKnifeR.transform.position = m_RightHandHold.transform.position;
		m_HoldingKnifeR.transform.rotation = m_RightHandHold.transform.rotation;
		
		m_HoldingKnifeL.transform.position = m_LeftHandHold.transform.position;
		m_HoldingKnifeL.transform.rotation = m_LeftHandHold.transform.rotation;

		if( !bAllowDebug )
		{
			m_fGlobalTime += Time.deltaTime;
		}
		
		// Runs before the completion check, so the stage that sets m_bLevelComplete takes effect
		// in the same frame.
		UpdateTutorialStage();
		
		if( m_bLevelComplete )
		{
			if( m_Performer && !m_Performer.animation.IsPlaying( "Low Arm Idle" ) )
			{
				m_Performer.animation.CrossFadeQueued( "Low Arm Idle", 1.0f, QueueMode.PlayNow );
			}
			
			// Counts down the end delay, then cancels the game once; m_bFinishedGame stops a
			// repeat call.
			m_fEndGameDelay -= Time.deltaTime;
			if( m_fEndGameDelay <= 0f && !m_bFinishedGame )
			{
				PERSISTANTCONTROL.CancelGame();
				m_bFinishedGame = true;
			}
		}
		else
		{
			// Rounds to the nearest second: 600 minus 12.3 is 587.7, plus 0.5 is 588.2, truncated
			// to 588; negatives clamp to 0.
			m_result.NumSecondsRemaining = (int)( m_fTimerSeconds - m_fGlobalTime + 0.5f );
			if( m_result.NumSecondsRemaining < 0 )
			{
				m_result.NumSecondsRemaining = 0;
			}
			m_GUIControllerScript.SetTimer( m_result.NumSecondsRemaining );
		}

		UpdateReticule();
		UpdateAnimationTimers();
		
		Vector3 ScreenCenter;
		ScreenCenter.x = 0.5f * Screen.width;
		ScreenCenter.y = 0.5f * Screen.height;
		ScreenCenter.z = 0.0f;
		
		// Aiming ignores the pointer: the screen-centre ray is intersected with the plane through
		// board 0's wheel, normal to its up axis. Raycast's return value is ignored and the
		// distance it writes is used either way.
		Ray ScreenRay = FRONTENDCONTROLLER.SceneCamera.ScreenPointToRay( ScreenCenter );		
		
		Plane WheelPlane = new Plane( m_TargetBoards[ 0 ].m_WheelTransform.up, m_TargetBoards[ 0 ].m_WheelTransform.position );	
		
		float ProjectorDepth = 1.0f;
		WheelPlane.Raycast( ScreenRay, out ProjectorDepth );

		Vector3 WheelPos = ScreenRay.origin + ProjectorDepth * ScreenRay.direction;
		m_vAimPosition = WheelPos;
			
		bool bTargetWithinRangeOfWheel = true;	
		
		// A knife is available only when no throw is in flight, time remains, the level is not
		// complete and the tutorial has enabled throwing; the range flag is fixed true.
		m_bKnifeAvailable = true;
		m_bKnifeAvailable = m_bKnifeAvailable && !m_bThrowing;
		m_bKnifeAvailable = m_bKnifeAvailable && bTargetWithinRangeOfWheel;
		m_bKnifeAvailable = m_bKnifeAvailable && ( m_fTimerSeconds - m_fGlobalTime ) > 0.0f;
		m_bKnifeAvailable = m_bKnifeAvailable && !m_bLevelComplete;
		m_bKnifeAvailable = m_bKnifeAvailable && m_bThrowActivated;
		
		// After a throw the wobble magnitude eases toward 1 with smooth time 0.1; once it reaches
		// 0.99 it eases back to 0 with smooth time 0.5.
		if( m_OffsetMagnetude >= 0.99f ) 
			m_Rising = false;
		
		// Automatic addition of offsets
		float Target;	
		float ApproachRate;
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
		
		// Taps count only at a time scale of exactly 1. ThrowTestComplete reads the same frame tap
		// earlier in Update, so one tap can advance the tutorial and throw a knife.
		if( m_bKnifeAvailable && Time.timeScale == 1.0f )
		{
			bool bThrow = false;
			bThrow = TOUCHINPUT.HasFrameTap();
			
			if( bThrow )
			{
				m_Rising = true;
				
				m_bThrowing = true;
				// The aim point is snapshotted here so the knife flies to where the player aimed
				// at the moment of the tap.
				m_vThrownPosition = m_vAimPosition;
				
				m_GUIControllerScript.SetKnives( m_iNumKnivesRemaining );
				
				// Kick off a knife
				PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_THROWNKNIFE);
	
				if( m_Performer )
				{
					m_Performer.animation.CrossFadeQueued( "Throw", 0.1f, QueueMode.PlayNow );
				
					if( m_iNumKnivesRemaining > 0 )
					{
						m_Performer.animation.CrossFadeQueued( "Raise Arm", 0.5f, QueueMode.CompleteOthers );
						m_Performer.animation.CrossFadeQueued( "High Arm Raise", 0.5f, QueueMode.CompleteOthers );
					}
				}
				// UpdateAnimationTimers already ran this frame, so the throw timer starts
				// accumulating next frame.
				m_fAnimationThrowTime = 0;
				GetComponent< AudioSource>().Play();
				m_HoldingKnifeR.SetActiveRecursively( true );
			}
		}
		
		// Once the timer passes the release time, one knife spawns at the right-hand anchor toward
		// the snapshotted aim, and m_bThrowing is cleared so it spawns only once per throw.
		if( m_fAnimationThrowTime >= m_fReleaseKnifeAt && m_bThrowing )
		{
			m_bThrowing = false;
			
			
			GameObject _KnifeObject = (GameObject)Instantiate( m_KnifeObject );
			KNIFE _KnifeScript = _KnifeObject.GetComponent< KNIFE >();		
								
			// Put at hand
			Vector3 CurrentPosition = m_RightHandHold.transform.position;
			_KnifeObject.transform.position = CurrentPosition;
			
			_KnifeScript.Init( CurrentPosition, m_vThrownPosition );
			
			// Garbage collection
			KnifeInstantiations.Enqueue( _KnifeObject );
			// Keeps at most 50 knives alive, destroying the oldest first.
			while( KnifeInstantiations.Count > 50 )
			{
				Destroy( KnifeInstantiations.Dequeue() );
			}
			
			m_HoldingKnifeR.SetActiveRecursively( false );	
		}
		
	}
	
	void OnApplicationQuit()
	{
		Destroy ( m_LeftHandHold );
		Destroy ( m_RightHandHold );
		Destroy ( m_HoldingKnifeR );
		Destroy ( m_HoldingKnifeL );
	}
	
	/// <summary>
	/// With a performer the throw timer runs while "Throw" plays; without one it runs off
	/// m_bThrowing alone, so knives still release. When it stops, m_bThrowing is cleared and the
	/// timer reset.
	/// </summary>
	void UpdateAnimationTimers()
	{
		if( ( m_Performer && m_Performer.animation.IsPlaying( "Throw" ) ) 
			|| ( !m_Performer && m_bThrowing ) )
		{
			m_fAnimationThrowTime += Time.deltaTime;
		}
		else
		{
			m_bThrowing = false;
			m_fAnimationThrowTime = 0;
		}	
		
		if( m_Performer && m_Performer.animation.IsPlaying( "Raise Arm" ) )
		{
			m_fAnimationRaiseTime += Time.deltaTime;
		}
		else
		{
			m_fAnimationRaiseTime = 0;
		}
		
		if( m_Performer && m_Performer.animation.IsPlaying( "High Arm Raise" ) )
		{
			m_HoldingKnifeR.SetActiveRecursively( true );	
		}
		
		// Level completion hides both props; otherwise the swap-hands time beats the get-knife
		// time. A raise time of 0.3 shows the left knife; 0.8 shows the right and hides the left.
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
	/// Every board gets the same angle, amplitude times sin(time), applied about local forward on
	/// top of its base rotation; time advances by deltaTime times fTimeDelta.
	/// </summary>
	void UpdateSwingArm()
	{
		BOARDPATTERN BoardPattern = m_BoardPatterns[ m_iPatternNumber ];
	
		Vector3 Axis = Vector3.forward;
		float Angle = BoardPattern.m_SwingArm.fAmplitude * Mathf.Sin( BoardPattern.m_SwingArm.Time );
		foreach( TARGETBOARD CurTargetBoard in m_TargetBoards )
		{			
			CurTargetBoard.m_SwingArmTransform.localRotation = CurTargetBoard.m_qSwingArmBaseRotation * Quaternion.AngleAxis( Angle, Axis );
		}
		BoardPattern.m_SwingArm.Time += Time.deltaTime * BoardPattern.m_SwingArm.fTimeDelta;
	}
	
	/// <summary>
	/// Bidirectional wheels oscillate with a sine; the directional types turn linearly, e.g. fAngle
	/// 30 at time 2 gives -60 for clockwise and 60 for counterclockwise, about local up.
	/// </summary>
	void UpdateWheel()
	{
		BOARDPATTERN BoardPattern = m_BoardPatterns[ m_iPatternNumber ];
		
		float Angle = 0.0f;
		switch( BoardPattern.m_Wheel.Type )
		{
		case WHEEL.TYPE.BIDIRECTIONAL:
			{
				Angle = BoardPattern.m_Wheel.fAngle * Mathf.Sin( BoardPattern.m_Wheel.Time );	
				break;
			}
		case WHEEL.TYPE.CLOCKWISE:
			{
				Angle = -BoardPattern.m_Wheel.fAngle * BoardPattern.m_Wheel.Time;
				break;
			}
		case WHEEL.TYPE.COUNTERCLOCKWISE:
			{
				Angle = BoardPattern.m_Wheel.fAngle * BoardPattern.m_Wheel.Time;
				break;
			}
		}
		
		foreach( TARGETBOARD CurTargetBoard in m_TargetBoards )
		{			
			CurTargetBoard.m_WheelTransform.localRotation = CurTargetBoard.m_qWheelBaseRotation * Quaternion.AngleAxis( Angle, Vector3.up );
		}
				
		BoardPattern.m_Wheel.Time += Time.deltaTime * BoardPattern.m_Wheel.fTimeDelta;
	}

	/// <summary>
	/// Zeroes throw and level flags and the clock, reads the knife count for this level and
	/// difficulty, and adds two lollipop patterns to board 0 before every lollipop is reset.
	/// </summary>
	void Reset()
	{
		m_bThrowing = false;
		m_bLevelComplete = false;
		m_bNoMoreBalloons = false;
		m_fAnimationThrowTime = 0.0f;
		
		m_fGlobalTime = 0.0f;

		m_iNumKnives = LevelLookUp[ m_iLevel ].m_LevelNumKnives[ (int)m_iDifficulty ];
		ResetKnives();
		
		{
			LOLLIPOPPATTERN tempBalloonPattern = new LOLLIPOPPATTERN();
			tempBalloonPattern.fAngle = 175.0f;
			tempBalloonPattern.eLollyType = LOLLYTYPE.LOLLY_YELLOW;
			tempBalloonPattern.fWhenOut = 0.0f;
			tempBalloonPattern.fTimeOut = 99999.0f;
			tempBalloonPattern.iWhichBoard = 0;
			m_TargetBoards[ 0 ].m_LollipopScript[ 1 ].AddPattern( tempBalloonPattern );							

			LOLLIPOPPATTERN tempBonusPattern = new LOLLIPOPPATTERN();
			tempBonusPattern.fAngle = 0.0f;
			tempBonusPattern.eLollyType = LOLLYTYPE.LOLLY_GREEN;
			tempBonusPattern.fWhenOut = 0.0f;
			tempBonusPattern.fTimeOut = 99999.0f;
			tempBonusPattern.iWhichBoard = 0;
			m_TargetBoards[ 0 ].m_LollipopScript[ 0 ].AddPattern( tempBonusPattern );							
		}
	
		
		foreach( TARGETBOARD CurBoard in m_TargetBoards )		
		{
			foreach( LOLLIPOP CurLollipop in CurBoard.m_LollipopScript )
			{
				CurLollipop.Reset();
			}			
		}
		// Restarting pattern time puts the swing arm and wheel back at angle zero.
		BOARDPATTERN BoardPattern = m_BoardPatterns[ m_iPatternNumber ];
		BoardPattern.m_Wheel.Time = 0.0f;
		BoardPattern.m_SwingArm.Time = 0.0f;
		
		m_result.TotalScore = 0;	
		m_result.Game = GAMETYPE.GAME_KNIFETHROW;	
		m_result.Rating = RATING.RATING_NOSTARS;	
		m_result.NumBalloonsPopped = 0;		
		m_result.NumBonusHits = 0;
		m_iNumKnivesRemaining = 99;	
		m_result.NumSecondsRemaining = (int)( m_fTimerSeconds - m_fGlobalTime + 0.5f );
		
		// Knife out of list
		foreach( GameObject KnifeObject in KnifeInstantiations )
		{
			Destroy( KnifeObject );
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
	
	/// <summary>
	/// Finds knives by tag; Destroy removes them only at the end of the frame.
	/// </summary>
	void ResetKnives()
	{
		GameObject[] Knives = GameObject.FindGameObjectsWithTag( "KnifeInstance" );
		
		foreach( GameObject CurKnife in Knives )
		{
			Destroy( CurKnife );
		}
	}
	
	/// <summary>
	/// Clears tagged balloons, then spawns per board around its "BalloonAnchor", tying each to the
	/// anchor's rigidbody with a SpringJoint. Any count below 2, including 0, still spawns one
	/// centred balloon per board.
	/// </summary>
	void CreateBalloons( int iNumBalloons )
	{
		GameObject[] Balloons = GameObject.FindGameObjectsWithTag( "BalloonInstance" );	
		
		foreach( GameObject CurBalloon in Balloons )
		{
			Destroy( CurBalloon );
		}
		m_iBalloonsLeft = 0;
		
		foreach( TARGETBOARD CurTargetBoard in m_TargetBoards )
		{
			// Anchor to dictate spawning position of wobbling knifey balloons
			GameObject AnchorWheelCenter = CurTargetBoard.m_WheelTransform.transform.FindChild( "BalloonAnchor" ).gameObject;
	
			if( iNumBalloons < 2 )
			{
				GameObject Balloon = (GameObject)Instantiate( m_BalloonGameObject );
				m_iBalloonsLeft++;
				
				Balloon.renderer.material.SetFloat( "_Shininess", 0.04f );
				
				Balloon.transform.position = AnchorWheelCenter.transform.position;
				Balloon.transform.localScale *= m_fBoardScale;
		
				SpringJoint SpringJoint = Balloon.GetComponent< SpringJoint >();
				SpringJoint.connectedBody = AnchorWheelCenter.rigidbody;
			}
			else
			{
	
			for( int iBalloon = 0; iBalloon < iNumBalloons; iBalloon++ )
			{
				GameObject Balloon = (GameObject)Instantiate( m_BalloonGameObject );
				m_iBalloonsLeft++;
				
				// Default for 10 balloons
				float Radius;
				float BalloonIndex;
				float TotalBalloons;
				
				// The first ten balloons spread evenly over min(count, 10) on the outer ring, the
				// rest over count - 10 on the inner ring. Three balloons sit at 0, 120 and 240
				// degrees; fourteen give ten at 36-degree steps and four inner at 90-degree steps.
				if( iBalloon < 10 )
				{
					Radius = m_fOuterRadius;
					BalloonIndex = iBalloon;
					TotalBalloons = iNumBalloons < 10 ? iNumBalloons : 10;
				}
				else
				{
					Radius = m_fInnerRadius;
					BalloonIndex = iBalloon - 10;
					TotalBalloons = iNumBalloons - 10;
					
					// Inner balloons have their scale replaced by the inner scale, which the next
					// line multiplies by the board scale.
					Balloon.transform.localScale = new Vector3( m_fInnerScale, m_fInnerScale, m_fInnerScale );
				}
				Balloon.transform.localScale *= m_fBoardScale;
				
				float Alpha = BalloonIndex / TotalBalloons;
				float Theta = 2.0f * Mathf.PI * Alpha;
				
				float x = Radius * Mathf.Cos( Theta );
				float y = Radius * Mathf.Sin( Theta );
				float z = 0.0f;
				
				// Set optimised shader value
				if( iBalloon < 10 )
				{
					Balloon.renderer.material.SetFloat( "_Shininess", 0.04f );
				}
				else
				{
					Balloon.renderer.material.SetFloat( "_Shininess", 0.029f );
				}
	
				Balloon.transform.position = AnchorWheelCenter.transform.position;	
				Balloon.transform.position += new Vector3( x, y, z );
	
				SpringJoint SpringJoint = Balloon.GetComponent< SpringJoint >();
				SpringJoint.connectedBody = AnchorWheelCenter.rigidbody;
			}
	
			}
		}
		
		// A count of 0 leaves m_bNoMoreBalloons as it was.
		if( iNumBalloons > 0 )
		{
			m_bNoMoreBalloons = false;
		}
	}
	
	void UpdateReticule()
	{
		// Green when a throw is possible this frame, red otherwise, using the flag computed in
		// Update.
		m_Reticule.renderer.material.color = m_bKnifeAvailable ? m_colGoodAim : m_colBadAim;
	}
	
	
	
	
	////////////////////////////////
	//// TUTORIAL
	enum TUTORIAL_STAGE
	{
		START = 0,
		TILT,
		TILTSETUP,
		THROW,
		BALLOON,
		BONUS,
		FREERUN,
		NUM,
	};
	TUTORIAL_HELPER m_HelperScript;
	TUTORIAL_STAGE m_eTutorialStage;
	/// <summary>
	/// Stage countdown; START completion sets it to 4 for TILT, and TILT completion sets 4 again
	/// for TILTSETUP.
	/// </summary>
	float m_fStageTimer = 5.0f;
	void SetupHelpers()
	{
		GameObject HelperObject = GameObject.Find( "Tutorial_Helpers" );
		if( HelperObject )
		{
			m_HelperScript = HelperObject.GetComponent< TUTORIAL_HELPER >();
		}
	}
	/// <summary>
	/// Gates knife availability in Update; only the TILTSETUP stage sets it.
	/// </summary>
	bool m_bThrowActivated = false;
	int m_iThrownCount = 0;
	/// <summary>
	/// Number of taps the THROW stage waits for.
	/// </summary>
	int m_iThrownCountThreshold = 5;
	void SetupTutorial()
	{
		SetupHelpers();
		
		m_fStageTimer = 2.0f;
		
		m_bThrowActivated = false;
		m_iThrownCount = 0;
		m_iThrownCountThreshold = 5;
	}
	
	// Evaluation
	Vector3 m_StartAcc = Vector3.zero;
	bool m_bAccelerometerTestSetup = false;
	float m_AccelerometerTestThreshold = 0.5f;
	/// <summary>
	/// The first call only records a baseline reading and returns false; later calls return true
	/// once the filtered accelerometer has moved at least 0.5 from it. The baseline is never
	/// recaptured.
	/// </summary>
	bool TiltTestComplete()
	{
		// Check for similar acceleration values over time
		if( !m_bAccelerometerTestSetup )
		{
			m_StartAcc = PERSISTANTCONTROL.AccelerometerFiltered;
			m_bAccelerometerTestSetup = true;
			
			return false;
		}
			
		float Magnitude = ( m_StartAcc - PERSISTANTCONTROL.AccelerometerFiltered ).magnitude;
		return m_AccelerometerTestThreshold <= Magnitude;
	}
	/// <summary>
	/// Counts taps at time scale 1 and reports whether the threshold has been reached.
	/// </summary>
	bool ThrowTestComplete()
	{
		if( Time.timeScale == 1.0f )
		{
			if( TOUCHINPUT.HasFrameTap() )
			{
				m_iThrownCount++;
			}
		}

		return m_iThrownCount >= m_iThrownCountThreshold;
	}

	bool stageComplete = false;
	bool conditionsMet = false;
	/// <summary>
	/// Each case tests its condition, shows the next helper or text, and sets stageComplete; the
	/// stage then advances at the end. TILT ORs its test, so an early tilt stays counted while the
	/// 4-second timer runs out: tilting after 1 second still waits until 4.
	/// </summary>
	void UpdateTutorialStage()
	{
		switch( m_eTutorialStage )
		{ 
		case TUTORIAL_STAGE.START:
			// Timer
			m_fStageTimer -= Time.deltaTime;
			conditionsMet = m_fStageTimer <= 0.0f;
			
			// Message
			if( conditionsMet )
			{
				m_HelperScript.SetHelper( TUTORIAL_HELPER.HELPER.Tilt, 0.5f );
				m_HelperScript.SetText( "TILT SCREEN to look around", 0.5f );
								
				stageComplete = true;
				m_fStageTimer = 4.0f;
			}			
			break;
		case TUTORIAL_STAGE.TILT:
			conditionsMet |= TiltTestComplete();
			// Timer
			m_fStageTimer -= Time.deltaTime;
			
			// Message
			if( conditionsMet && m_fStageTimer <= 0.0f )
			{
				m_HelperScript.ClearHelper( 0.5f );
				m_HelperScript.SetText( "You can PRESS MENU to pause\nand adjust tilt settings", 0.5f );
				
				stageComplete = true;
				m_fStageTimer = 4.0f;
			}
			break;
		case TUTORIAL_STAGE.TILTSETUP:
			// Timer
			m_fStageTimer -= Time.deltaTime;
			conditionsMet = m_fStageTimer <= 0.0f;
			
			// Message
			if( conditionsMet )
			{
				m_HelperScript.SetHelper( TUTORIAL_HELPER.HELPER.Tap, 0.5f );
				m_HelperScript.SetText( "TAP SCREEN to throw knives", 0.5f );
				m_bThrowActivated = true;
				
				stageComplete = true;
			}
			break;
		case TUTORIAL_STAGE.THROW:
			conditionsMet = ThrowTestComplete();
			if( conditionsMet )
			{
				m_HelperScript.ClearHelper( 0.5f );
				m_HelperScript.SetText( "Try and pop the balloon", 0.5f );
				// DestroyImmediate in ClearKnives removes stray knives before the balloon spawns
				// in this same frame.
				ClearKnives();
				CreateBalloons( 1 );
				
				stageComplete = true;
			}
			break;
		case TUTORIAL_STAGE.BALLOON:
			conditionsMet = m_bNoMoreBalloons;
			if( conditionsMet )
			{
				m_HelperScript.SetText( "Try and hit the bonus board", 0.5f );
				
				// Forces lollipop slot 0 on board 0 into its override state for the bonus step,
				// whose m_bHit the next stage polls.
				m_TargetBoards[ 0 ].m_LollipopScript[ 0 ].OverrideState( true );
				
				stageComplete = true;
			}
			break;
		case TUTORIAL_STAGE.BONUS:
			conditionsMet = m_TargetBoards[ 0 ].m_LollipopScript[ 0 ].m_bHit;
			if( conditionsMet )
			{
				m_HelperScript.SetText( "Hit all the targets", 0.5f );
				
				// The final stage also forces slot 1 and spawns three balloons per board; both
				// must be hit to finish.
				m_TargetBoards[ 0 ].m_LollipopScript[ 1 ].OverrideState( true );
				
				ClearKnives();
				CreateBalloons( 3 );
				
				stageComplete = true;
			}
			break;
		case TUTORIAL_STAGE.FREERUN:
			conditionsMet = m_bNoMoreBalloons && m_TargetBoards[ 0 ].m_LollipopScript[ 1 ].m_bHit;
			if( conditionsMet )
			{
				m_HelperScript.SetText( "Tutorial Complete", 0.5f );
				
				stageComplete = true;
			}
			break;

		default:
			m_bLevelComplete = true;
			break;
		}
		
		if( stageComplete )
		{
			m_eTutorialStage++;
			
			conditionsMet = false;
			stageComplete = false;
		}
		
	}
	
	/// <summary>
	/// Unlike ResetKnives this destroys immediately, so the knives are gone before later code in
	/// the frame runs.
	/// </summary>
	void ClearKnives()
	{
		GameObject[] Knives = GameObject.FindGameObjectsWithTag( "KnifeInstance" );
		foreach( GameObject Knife in Knives )
		{
			DestroyImmediate( Knife );
		}
	}
	
	
	
	/////////////
	/// Minigame Knife Throw
	public int m_iLevel = 1;
	private DIFFICULTY m_iDifficulty;
	
	public bool bAllowDebug = false;
	
	public int m_iPatternNumber;

	// Loading
	GameObject LevelsPrefab;
	
	public const int m_MaxNumberOfLollipopKeyframes = 16;
	public const int m_iMaxNumberOfPatterns = 4;

	/// <summary>
	/// Indexed by m_iPatternNumber; Reset, UpdateSwingArm and UpdateWheel read the slot it selects.
	/// </summary>
	public BOARDPATTERN[] m_BoardPatterns = new BOARDPATTERN[ m_iMaxNumberOfPatterns ];
	
	/// <summary>
	/// Spawned knives in creation order; Update caps it at 50 and Reset empties it.
	/// </summary>
	Queue< GameObject > KnifeInstantiations = new Queue< GameObject >();
}
