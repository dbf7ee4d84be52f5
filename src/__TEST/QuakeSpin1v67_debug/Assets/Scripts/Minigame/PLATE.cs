/*
 * Drives one spinning plate, using either the main or the tutorial manager, whichever component
 * the base object has. While spinning, each frame turns and tilts the plate from a normalized
 * speed. That speed drains over the manager's plate spin time and rises while the performer stands
 * at this plate's position and spins. Time spent spinning becomes growing bonus scores, which the
 * manager drains through ScoreCollect and SecondsCollect. At zero speed the plate is handed to
 * physics and shatters on its first hit with anything not tagged as a plate.
 */
using UnityEngine;


public class PLATE : MonoBehaviour 
{
	private GameObject 			m_Manager;
	private PSPINMANAGER 		m_ManagerScript;
	private PSPINMANAGER_TUTORIAL 		m_TutorialManagerScript;
	private GameObject 			m_Performer;
	private PERFORMER			m_PeformerScript;


	public int	m_iPositionID;

	[System.Serializable]
	public enum ACTION { THROW=0, REST=1, SPIN=2, FALL=3, SMASH=4 };
	/// <summary>
	/// Update handles only SPIN and REST, so once FALL is set the rigidbody alone moves the plate.
	/// </summary>
	private ACTION m_Action;
	private int m_iAccumulatedScore;
	private float m_fAccumulatedTime;
	
	
	public float m_fSpinSpeed;
	public float m_fSpinBase =0.5f;
	/// <summary>
	/// Shared by all plates: wobble orbit rate, maximum tilt in degrees, and spin animation rate at
	/// full and zero speed.
	/// </summary>
	public static float m_fAnimMaxKilterSpin = 1700.0f;
	public static float m_fAnimMaxKilterAngle = 30.0f;
	public static float m_fAnimMaxSpinSpeed = 3000.0f;
	public static float m_fAnimMinSpinSpeed = 1500.0f;
	private float m_fSpinSpeedBump = 4.0f;
	private float m_fSpinSpeedMax = 3.0f;


	public GameObject m_MaxPrefab;
	private GameObject m_MaxPFX;
	
	
	private float m_fSpin;
	private float m_fKilterSpin;
	private float m_fKilterLength = 5.0f;
	
	
	public GameObject m_BonusPrefab;
	public Material[] m_ScoreMaterials= new Material[8];
	private int m_iScoreBonus;
	private float m_fAge;
	private float m_fRegisteredAge;
	public float m_fAgePerBonus = 5.0f;
	/// <summary>
	/// Points per bonus index; indices past 7 keep reusing the last entry.
	/// </summary>
	private int[] m_iBonusScores = {5,25,50,100,200,500,1000,5000};

	public GameObject m_BrokenPlate;
	
	public float TimeLeft = 0.0f;
	
	public GameObject m_Pole;
	
	/// <summary>
	/// False while spinning, so collisions can shatter the plate only after InitFall or InitDrop.
	/// </summary>
	private bool m_bSmashable;
	private bool m_bScorable = true;
	private bool m_bFell;
	
	void Start() 
	{
		m_MaxPFX = null;
		
		m_Manager = GameObject.Find( "go_PlateSpinningBase" );
		m_ManagerScript = m_Manager.GetComponent<PSPINMANAGER>();
		// Without a PSPINMANAGER the tutorial manager is used, and every later call chooses
		// between the two the same way.
		if ( !m_ManagerScript )
		{
			m_TutorialManagerScript = m_Manager.GetComponent<PSPINMANAGER_TUTORIAL>();
		}
			
		m_Performer = GameObject.Find( "PlateSpinner" );
		m_PeformerScript = m_Performer.GetComponent<PERFORMER>();
		// InitSpin reads the plate spin time, so the manager must be found first.
		InitSpin();
	
	}
	
	public int ScoreCollect
	{
		get
		{
			// Read-and-clear: each read returns points earned since the previous read, so a second
			// read in the same frame gets 0.
			int iTemp = m_iAccumulatedScore;
			m_iAccumulatedScore =0;
			return iTemp;
		}
	}
	
	public float SecondsCollect
	{
		get
		{
			float fTemp = m_fAccumulatedTime;
			m_fAccumulatedTime =0;
			return fTemp;
		}
	}
	
	public ACTION Action
	{
		get { return m_Action; }
		set { m_Action = value; }
	}

	void  Update()
	{
		if (!enabled)
			  return;

		// The manager components are looked up again every frame.
		m_ManagerScript = m_Manager.GetComponent<PSPINMANAGER>();
		if ( !m_ManagerScript )
		{
			m_TutorialManagerScript = m_Manager.GetComponent<PSPINMANAGER_TUTORIAL>();
		}

		
		switch ( m_Action )
		{
			case ACTION.SPIN:
				UpdateSpin();
				break;

			case ACTION.REST:
				UpdateRest();
				break;

		}
	}
	
	private void InitSpin()
	{
		m_bFell = false;
		m_Action = ACTION.SPIN;
		// Starting speed is 3 over the spin time, e.g. 0.6 for a 5-second spin time; anything
		// above 1 is capped on the first spin update. The start angle is random, from -360 to 360
		// degrees.
		m_fSpinSpeed = 3.0f/ ( m_ManagerScript ? m_ManagerScript.GetPlateSpinTime() : m_TutorialManagerScript.GetPlateSpinTime() );
		m_fSpin = 360.0f*Random.insideUnitCircle.x;
		m_fKilterSpin = 0.0f;
		m_iScoreBonus = -1;
	}
	private void UpdateSpin()
	{
		float fSpinScaling = ( m_ManagerScript ? m_ManagerScript.GetPlateSpinTime() : m_TutorialManagerScript.GetPlateSpinTime() )/5.0f;
		// Wobble amount: with spin time 5 and speed 0.4, t = 1 - 0.4 = 0.6, an 18-degree tilt; a
		// fast plate has t near 0 and sits flat.
		float t = ( 1.0f-Mathf.Clamp01( m_fSpinSpeed*fSpinScaling ) );
		// Visual rate runs from 1500 degrees per second at speed 0 to 3000 at speed 1.
		float fStabilitySpinSpeed = m_fAnimMinSpinSpeed + (m_fAnimMaxSpinSpeed-m_fAnimMinSpinSpeed)*m_fSpinSpeed;
		m_fSpin +=  fStabilitySpinSpeed * Time.deltaTime;
		
		m_fKilterSpin += m_fAnimMaxKilterSpin * t * Time.deltaTime;
		Quaternion SpinRot = Quaternion.AngleAxis( m_fSpin, Vector3.forward );
		Quaternion KilterAngleRot = Quaternion.Euler( m_fAnimMaxKilterAngle*t, 0, 0 );
		Quaternion KilterSpinRot = Quaternion.AngleAxis( m_fKilterSpin, Vector3.up );
		// Applied right to left: spin about the plate's axis, lay it flat, tilt by the wobble
		// angle, then orbit the tilt around world up.
		transform.rotation = KilterSpinRot * KilterAngleRot * Quaternion.AngleAxis(-90, Vector3.right) * SpinRot;
		// Only the plate whose position ID matches the performer's position gets the player's
		// boost.
		if ( m_iPositionID == m_PeformerScript.PerformerPosition &&
			 (m_ManagerScript ? m_ManagerScript.IsPlayerSpinning() : m_TutorialManagerScript.IsPlayerSpinning()) )
		{
			m_fSpinSpeed += (m_ManagerScript ? m_ManagerScript.SpinSpeed : m_TutorialManagerScript.SpinSpeed)*Time.deltaTime*PSPINMANAGER.SpinPower;
		}
		else
		{
			// Left alone, speed drains linearly, so a plate at 1 reaches 0 after exactly one spin
			// time.
			m_fSpinSpeed -= Time.deltaTime/( m_ManagerScript ? m_ManagerScript.GetPlateSpinTime() : m_TutorialManagerScript.GetPlateSpinTime() );
		}
		
		if ( m_fSpinSpeed > 1.0f)
		{
			m_fSpinSpeed = 1.0f;
		}
		
		// In the tutorial the speed never falls below 0.2, so tutorial plates cannot fall.
		if ( m_TutorialManagerScript && m_fSpinSpeed < 0.2f )
		{
			m_fSpinSpeed = 0.2f;
		}
		
		// Crossing 0.75 spawns the effect at the plate's pose, detaches it so it stays put, and
		// snaps speed to 1.
		if ( m_MaxPFX == null && m_fSpinSpeed > 0.75f )
		{
			m_MaxPFX = Instantiate( m_MaxPrefab ) as GameObject;
			m_MaxPFX.transform.parent = transform;
			m_MaxPFX.transform.localRotation = Quaternion.identity;
			m_MaxPFX.transform.localPosition = Vector3.zero;
			m_MaxPFX.transform.parent = null;
			m_fSpinSpeed = 1.0f;
			if ( m_TutorialManagerScript )
			{
				m_TutorialManagerScript.CurrentPlateIsGoingFast = true;
			}
		}
		// Falling back under 0.75 leaves the effect to decay on its own and allows it to spawn
		// again.
		if ( m_MaxPFX != null && m_fSpinSpeed < 0.75f )
		{
			m_MaxPFX.GetComponent<PFXMAXSPINANIMATOR>().Decay();
			m_MaxPFX = null;
		}
		
		m_fAge += Time.deltaTime;
		// The index grows every m_fAgePerBonus seconds; with 5, age 12 gives index 2, worth 50
		// points. Since m_iScoreBonus starts at -1, the first scoring frame awards index 0.
		int iParticleID = (int)(m_fAge / m_fAgePerBonus );
		if ( ( m_ManagerScript ? m_ManagerScript.m_fTimer : m_TutorialManagerScript.m_fTimer ) > 0.0f && m_bScorable && iParticleID != m_iScoreBonus )
		{
			m_iScoreBonus = iParticleID ;
			GameObject TheBonus = Instantiate( m_BonusPrefab ) as GameObject;
			TheBonus.transform.parent = transform;
			TheBonus.transform.localRotation = Quaternion.identity;
			TheBonus.transform.localPosition = Vector3.zero;
			TheBonus.transform.parent = null;
			TheBonus.GetComponent<ParticleRenderer>().material = m_ScoreMaterials[ Mathf.Clamp( m_iScoreBonus,0,7 ) ];
			m_iAccumulatedScore +=  m_iBonusScores[ Mathf.Clamp( m_iScoreBonus,0,7 ) ];
			// Seconds since the last bonus are added to the collected time and reported through
			// the timer event, then the mark moves up.
			m_fAccumulatedTime += (m_fAge - m_fRegisteredAge);
			PERSISTANTCONTROL.ExecuteEvent( LAEVENTTYPE.EVNT_PLATESPINTIMER, new object[] { m_fAge - m_fRegisteredAge } );	
			m_fRegisteredAge = m_fAge;
		}

		if ( m_fSpinSpeed <= 0.0f )
		{
			InitFall();
		}
		TimeLeft = m_fSpinSpeed * ( m_ManagerScript ? m_ManagerScript.GetPlateSpinTime() : m_TutorialManagerScript.GetPlateSpinTime() );
	}
	
	private void UpdateRest()
	{
	}
	private void InitFall()
	{
		m_bFell = true;
		m_Action = ACTION.FALL;
		m_bScorable = false;
		if ( m_ManagerScript )
		{
			// The manager frees this position's pole before physics takes over.
			m_ManagerScript.ResetPolePlateState( m_iPositionID );
		}
		else
		{
			m_TutorialManagerScript.ResetPolePlateState( m_iPositionID );
		}
		rigidbody.isKinematic = false;
		// Pushed sideways and down and spun about x so it tumbles off the pole.
		rigidbody.velocity = transform.right  * 1.5f - Vector3.up * 2.0f;
		rigidbody.angularVelocity = new Vector3( 12.0f, 0.0f, 0.0f );
		m_bSmashable = true;
		if ( m_fAge < m_fRegisteredAge )
		{
			PERSISTANTCONTROL.ExecuteEvent( LAEVENTTYPE.EVNT_PLATESPINTIMER, new object[] { m_fAge - m_fRegisteredAge } );	
			m_fRegisteredAge = m_fAge;
		}
	}

	public void InitDrop()
	{
		// Puts the plate into free fall without telling the manager, with unit scale once
		// detached.
		m_bScorable = false;
		transform.parent = null;
		rigidbody.isKinematic = false;
		m_bSmashable = true;
		transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		m_Action = ACTION.FALL;
	}
	private void InitSmash()
	{
		m_bScorable = false;
		m_bSmashable = false;
		GameObject TheBrokenPlate = Instantiate( m_BrokenPlate ) as GameObject;
		TheBrokenPlate.transform.position = transform.position;
		TheBrokenPlate.transform.rotation = transform.rotation;
		TheBrokenPlate.audio.Play();
		// Destroy takes effect at frame end, so the events below still fire.
		Destroy( gameObject );
		if ( m_fAge < m_fRegisteredAge )
		{
			PERSISTANTCONTROL.ExecuteEvent( LAEVENTTYPE.EVNT_PLATESPINTIMER, new object[] { m_fAge - m_fRegisteredAge } );	
			m_fRegisteredAge = m_fAge;
		}
		PERSISTANTCONTROL.ExecuteEvent( LAEVENTTYPE.EVNT_PLATESMASH, new object[] { } );	
		
	}
	void OnCollisionEnter( Collision TheCollision )
	{
		// Plates tagged PlateInstance never shatter it, and InitSmash clears the flag so a plate
		// smashes only once.
		if ( !m_bSmashable )
			return;
		
		if ( TheCollision.gameObject.tag != "PlateInstance" )
		{
			InitSmash();
		}
	}
}
