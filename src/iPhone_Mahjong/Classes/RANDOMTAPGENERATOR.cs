/*
 * Generates on-screen tap targets the player must hit in time, and reports each one as a hit or a
 * miss through static callbacks. Static SpawnTap picks a point inside one of the display areas and
 * queues it. The component's Update then turns queued taps into active ones, each with an optional
 * spinning marker, while taps older than 1.25 × m_LifeTime are failed every frame. A touch
 * received through TOUCHINPUT resolves as a success every active tap close enough to it. Resolved
 * taps move to an inactive list, where their marker fades out and is destroyed a second later; the
 * lists, areas, mode and callbacks are static and shared by all instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RANDOMTAPGENERATOR : MonoBehaviour
{
	public GameObject 	m_TargetPrefab;				//Prefab for displaying taps in simulator
	public GameObject 	m_SuccessPFXPrefab;
	public GameObject 	m_FailedPFXPrefab;
	
	public bool			m_Display;					//Should a visual representation (gameobject) of the tap position be displayed or not

	/// <summary>
	/// Measured as a fraction of screen height, since the offset is divided by Screen.height: 0.1
	/// on a 480-pixel-high screen allows 48 pixels.
	/// </summary>
	public float		m_RequiredPositionAccuracy = 0.1f;		//The tap must be within this amount of the position
	/// <summary>
	/// A tap counts as missed once 1.25 × this has passed since it spawned. It also scales the
	/// marker animation and the reported accuracy.
	/// </summary>
	public float		m_LifeTime				   = 1.0f;	 	//The tap must be within the required position within this time
	/// <summary>
	/// Angle passed to RotateAround every frame, so the spin speed follows the frame rate.
	/// </summary>
	public float		m_SpinRate				   = -0.05f; 	//How quickly the tap spins while waiting for response
	
	/// <summary>
	/// Sequence ids registered on each marker's ANIMATIONCONTROLLER in SpawnPFX.
	/// </summary>
	enum ANIMATION_IDS
	{
		FADE_IN = 0,
		FADE_OUT_FAIL,
		FADE_OUT_WIN,
		NUM_IDS,
	}
	
	public delegate void ON_SUCCESSFUL_TAP(Vector2 Position, float accuracy);
	public delegate void ON_FAILED_TAP(Vector2 Position, float accuracy);
	
	public enum POSITION_MODE
	{
		RANDOM		= 0,
		SIQUENTIAL,
		PROVIDED,
		NUM_MODES,
	}
	
	public static float m_AnimationSpeed = 1.0f;
	public static int m_MaxSimultaniousTaps = 3;

	/// <summary>
	/// One pending target. SpawnTime is reset when the tap is resolved, so on the inactive list it
	/// measures the time since the hit or miss.
	/// </summary>
	class Tap_Target
	{
		public Tap_Target(Vector2 position)
		{
			Position = position;
			SpawnTime = Time.time;
			PFX = null;
			AnimCtrl = null;
		}
		
		public Vector2 Position { get; set; }
		public float SpawnTime { get; set; }
		public GameObject PFX { get; set; }
		public ANIMATIONCONTROLLER AnimCtrl { get; set; }
	}
	
	/// <summary>
	/// Taps still waiting for a touch; ValidateQueue and OnTap move them to m_InActiveTaps.
	/// </summary>
	static List<Tap_Target> m_ActiveTaps	 							= new List<Tap_Target>();
	/// <summary>
	/// Resolved taps whose marker is still fading out; Update destroys them after one second.
	/// </summary>
	static List<Tap_Target> m_InActiveTaps								= new List<Tap_Target>();
	
	static List<Rect> 		m_DisplayAreas								= new List<Rect>();
	/// <summary>
	/// Filled by the static SpawnTap, which needs no instance, and drained by Update, which creates
	/// the markers.
	/// </summary>
	static Queue<Tap_Target> m_NewTaps									= new Queue<Tap_Target>();
	
	/// <summary>
	/// Index of the last chosen area; SEQUENTIAL mode continues from it.
	/// </summary>
	static int				m_PreviousArea 								= 0;
	static POSITION_MODE 	m_CurrentMode 								= POSITION_MODE.RANDOM;
	
	static ON_SUCCESSFUL_TAP		d_Success;
	static ON_FAILED_TAP			d_Failed;
	
	/// <summary>
	/// Only Start turns these bounds into a display area; SetSafeZone stores new bounds without
	/// changing m_DisplayAreas.
	/// </summary>
	static float		m_MinX, m_MaxX;		//Is must be within this area on screen
	static float		m_MinY, m_MaxY;		//	"
	static float		m_LengthX, m_LengthY;			

	//Here on in is necessary for invoking pfx in the game
	Vector2			m_LastTapPosition 									= new Vector2(0,0);

	/// <summary>
	/// Taken lazily from FRONTENDCONTROLLER.GUICamera by SetupCamPlane; placing a marker needs it
	/// set.
	/// </summary>
	Camera 			m_Cam;
	Vector3 		m_CamZ;
	Plane			m_CamPlane;

	
	void Start()
	{
		TOUCHINPUT.RegisterFingerDownCallback(OnTap);
		
		// Display is switched off when no target prefab is assigned, so SpawnPFX then returns null
		// instead of instantiating.
		if(m_Display)
		{
			SetupCamPlane();
			if(m_TargetPrefab == null)
			{
				m_Display = false;
			}
		}

		//Set up default parameters...
		m_MinX = Screen.width * 0.1f;
		m_MaxX = Screen.width * 0.9f;
		m_MinY = Screen.height * 0.1f;
		m_MaxY = Screen.height * 0.9f;
		m_LengthX = m_MaxX - m_MinX;
		m_LengthY = m_MaxY - m_MinY;
		m_PreviousArea = 0;
		// The default area is the central 80% of the screen: on a 480 × 320 screen this adds the
		// rect (48, 32, 384, 256).
		m_DisplayAreas.Add( new Rect(m_MinX, m_MinY, m_LengthX, m_LengthY) );
	}

	/// <summary>
	/// Failures are checked before queued taps become active. The camera plane is rebuilt every
	/// frame so markers follow a moving GUI camera.
	/// </summary>
	void Update()
	{
		ValidateQueue();

		SetupCamPlane();

		//spawn new taps
		while(m_NewTaps.Count > 0)
		{
			Tap_Target b = m_NewTaps.Dequeue();
			
			//Create...
			b.PFX = SpawnPFX(b.Position);
			// AnimCtrl stays null when display is off; d_RotatePFX only touches it when a marker
			// exists.
			b.AnimCtrl = (b.PFX != null) ? b.PFX.GetComponentInChildren<ANIMATIONCONTROLLER>() : null;
			
			//All sorted! Insert it into the correct list
			m_ActiveTaps.Add(b);	
		}
		
		//expire old taps
		m_InActiveTaps.RemoveAll(d_RemoveDestroy);
		
		m_InActiveTaps.ForEach(d_RotatePFX);
		m_ActiveTaps.ForEach(d_RotatePFX);
	}
	
	/// <summary>
	/// RemoveAll predicate for inactive taps: one second after resolution, the marker is destroyed
	/// and the tap is dropped.
	/// </summary>
	bool d_RemoveDestroy(Tap_Target x)
	{
		if(Time.time - x.SpawnTime > 1.0f)
		{
			Object.DestroyImmediate( x.PFX );
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Always returns true, so a RemoveAll with it empties the list and destroys every marker.
	/// </summary>
	static bool d_DestroyAll(Tap_Target x)
	{
		if( x.PFX != null )
		{
			Object.DestroyImmediate( x.PFX );
		}
		return true;
	}
	
	/// <summary>
	/// Marker animations run at speed 0 and are scrubbed here to position = elapsed / (2 ×
	/// m_LifeTime). With m_LifeTime 1, an active tap reaches 0.625 at the 1.25 s miss point.
	/// </summary>
	void d_RotatePFX(Tap_Target x)
	{
		if(x.PFX != null)
		{
			x.PFX.transform.RotateAround(FRONTENDCONTROLLER.GUICamera.transform.forward, m_SpinRate);	
			x.AnimCtrl.SetAnimationPosition(0, (Time.time - x.SpawnTime) *  (1.0f / (m_LifeTime*2.0f))) ;
		}
	}
	
	/// <summary>
	/// Accuracy here is elapsed / m_LifeTime, so a miss always reports at least 1.25. The tap is
	/// kept for its fade-out, its marker switches to the fail sequence, and a fail effect is
	/// spawned.
	/// </summary>
	bool d_ActiveToInactiveFAILED(Tap_Target x)
	{
		if(Time.time - x.SpawnTime > m_LifeTime*1.25f)
		{
			float accuracy = (Time.time - x.SpawnTime) / m_LifeTime;
			
			if(d_Failed != null)
			{
				d_Failed( x.Position, accuracy );
			}
			
			//setup for destruction...
			x.SpawnTime = Time.time;
			m_InActiveTaps.Add(x);	
			
			if(x.PFX != null)
			{
				ANIMATIONCONTROLLER AC = x.PFX.transform.GetChild(0).GetComponent<ANIMATIONCONTROLLER>();
				AC.PlayNow_EmptyQueue( 0, (int) ANIMATION_IDS.FADE_OUT_FAIL ); 
				AC.SetAnimationSpeed(0, 0.0f);
			}

			
			SpawnPFX2( x.Position, true, 1.0f );
						
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Any active tap within the required distance of the latest touch succeeds, so one touch can
	/// resolve several taps. A hit at 0.5 s with m_LifeTime 1 reports accuracy 0.5 and spawns the
	/// effect with 0.25.
	/// </summary>
	bool d_ActiveToInactiveSUCCESS(Tap_Target x)
	{
		Vector2 dst = x.Position - m_LastTapPosition; 
		dst /= Screen.height;
		
		//We have atleast some accuracy...
		if(dst.magnitude < m_RequiredPositionAccuracy)
		{
			float accuracy = (Time.time - x.SpawnTime) / m_LifeTime;
						
			if(d_Success != null)
			{
				d_Success( x.Position, accuracy );
			}
			
			//setup for destruction...			
			x.SpawnTime = Time.time;
			m_InActiveTaps.Add(x);	//only coz it is convinient
		
			if(x.PFX != null)
			{
				ANIMATIONCONTROLLER AC = x.PFX.transform.GetChild(0).GetComponent<ANIMATIONCONTROLLER>();
				AC.PlayNow_EmptyQueue( 0, (int) ANIMATION_IDS.FADE_OUT_WIN ); 
				AC.SetAnimationSpeed(0, 0.0f);
			}
			
			SpawnPFX2( x.Position, false, accuracy * accuracy );

			return true;
		}

		//rubbish location
		return false;
	}
	
	/// <summary>
	/// Markers are kept across loads with DontDestroyOnLoad, so they are destroyed here and the
	/// callbacks are dropped.
	/// </summary>
	void OnLevelWasLoaded( int level )
	{
		Purge();
	}
	
	void ValidateQueue()
	{
		//Manage old taps (the proccess could be more intillegent if it could procces the while list each frame, but it doesnt)
		m_ActiveTaps.RemoveAll(d_ActiveToInactiveFAILED);
	}
	
	public void OnTap(Vector2 position)
	{
		// Touches are ignored while time is scaled, for example during a pause.
		if(Time.timeScale == 1.0f)
		{
			m_LastTapPosition = position; //safety mesure in case someone wants to call OnTap manually
	
			m_ActiveTaps.RemoveAll(d_ActiveToInactiveSUCCESS);
		}
	}
	
	/// <summary>
	/// A tCreated of 0 means now; any other value replaces the spawn time and so shifts when the
	/// tap fails. m_DisplayAreas needs at least one rect: with none, RANDOM indexes an empty list
	/// and SEQUENTIAL divides by zero.
	/// </summary>
	public static void SpawnTap(float tCreated = 0.0f, int providedArea = -1)
	{
		int m_SelectedArea = 0;
		switch(m_CurrentMode)
		{
			case POSITION_MODE.RANDOM:
				m_SelectedArea = Random.Range(0, m_DisplayAreas.Count);
			break;
			
			case POSITION_MODE.SIQUENTIAL:
				// Wraps around: with 3 areas and a previous index of 2, the next is 0.
				m_SelectedArea = (m_PreviousArea+1) % m_DisplayAreas.Count;
			break;
			
			case POSITION_MODE.PROVIDED:
				if(providedArea >= 0 && providedArea < m_DisplayAreas.Count)
				{
					m_SelectedArea = providedArea;
				}
				else
				{
					// An out-of-range area is logged and falls back to area 0.
					Debug.LogError("Tap Generator ERROR: Provided area is not in range!");
				}
			break;
		}
		
		Rect r = m_DisplayAreas[m_SelectedArea];
		Vector2 p;
		p.x = r.x + r.width * Random.Range(0.0f, 1.0f);
		p.y = r.y + r.height * Random.Range(0.0f, 1.0f);
		
		Tap_Target t = new Tap_Target(p);
		
		if(tCreated != 0.0f)
		{
			t.SpawnTime = tCreated;
		}
		
		m_NewTaps.Enqueue(t);

		m_PreviousArea = m_SelectedArea;
	}
	
	/// <summary>
	/// Spawns the one-shot hit or miss effect. For hits, emission is fixed at Lerp(min, max,
	/// accuracy): min 10, max 50 and accuracy 0.25 give 20.
	/// </summary>
	void SpawnPFX2( Vector2 position, bool failed, float accuracy = 1.0f )
	{
		if(m_Display)
		{
			Vector3 pos;
			Quaternion rot;
			GetWorldPosRot(position, out pos, out rot);
			
			GameObject pfx;

			if(failed == false)
			{
				pfx = (GameObject) Object.Instantiate(m_SuccessPFXPrefab, pos, rot );
				//scale the intensitiy with the accuracy
				ParticleEmitter pe = pfx.GetComponent<ParticleEmitter>();
				if(pe != null)
				{
					pe.maxEmission = Mathf.Lerp(pe.minEmission, pe.maxEmission, accuracy);
					pe.minEmission = pe.maxEmission;
				}
			}
			else
			{
				pfx = (GameObject) Object.Instantiate(m_FailedPFXPrefab, pos, rot );
			}
			
			if(pfx != null)
			{
				// These effects outlive scene loads and sit in no tap list, so Purge and ClearTaps
				// do not remove them.
				Object.DontDestroyOnLoad(pfx);
			}
		}
	}
	
	/// <summary>
	/// Creates the spinning target marker and registers its three sequences; returns null when
	/// display is off.
	/// </summary>
	GameObject SpawnPFX( Vector2 position )
	{
		if(m_Display)
		{
			Vector3 pos;
			Quaternion rot;
			GetWorldPosRot(position, out pos, out rot);
		
			GameObject pfx = (GameObject) Object.Instantiate(m_TargetPrefab, pos, rot);
		
			 if(pfx != null)
				{
					Object.DontDestroyOnLoad(pfx);
					
					//it as spawned, but was the prefab bad or something?
					ANIMATIONCONTROLLER AC = pfx.transform.GetChild(0).GetComponent<ANIMATIONCONTROLLER>();
					
					if(AC != null)
					{
						AC.AddAnimationSequence(	(int)ANIMATION_IDS.FADE_IN, 		 	new string[] {"UI_TapLocation_on_anim"});
						AC.AddAnimationSequence(	(int)ANIMATION_IDS.FADE_OUT_FAIL,	 	new string[] {"UI_TapLocation_fail_end_anim"});
						AC.AddAnimationSequence(	(int)ANIMATION_IDS.FADE_OUT_WIN, 		new string[] {"UI_TapLocation_win_end_anim"});
					}
					else
					{
						Debug.LogError("FAILED TO FIND TAPLOCATIONS ANIMATION CONTROLLER");
					}
				
					// Speed 0, so the fade-in advances only as d_RotatePFX scrubs it.
					AC.PlayNow_EmptyQueue( 0, (int) ANIMATION_IDS.FADE_IN );
					AC.SetAnimationSpeed(0, 0.0f);
					
					return pfx;
				}
		}

		return null;
	}
	
	//== STATIC HELPER/INITERFACE FUNCTIONS
	
	public static void SetAnimationSpeed( float speed )
	{
		m_AnimationSpeed = speed;
	}
	
	public static void SetMode( POSITION_MODE newMode )
	{
		m_CurrentMode = newMode;
	}
	
	public static void SetMaximumSimultaniousTaps( int maxTap )
	{
		m_MaxSimultaniousTaps = maxTap;
	}
	
	public static void SetCallbacks(ON_SUCCESSFUL_TAP success, ON_FAILED_TAP failed)
	{
		d_Success = success;
		d_Failed  = failed;
	}
		
	public static void SetRenderAreas(params Rect[] areas)
	{
		m_PreviousArea = 0;
		m_DisplayAreas.Clear();
		m_DisplayAreas.AddRange(areas);
	}
	
	public static void SetSafeZone(float minX, float maxX, float minY, float maxY)
	{
		m_MinX = Mathf.Min(minX, maxX);
		m_MaxX = Mathf.Max(minX, maxX);
		m_MinY = Mathf.Min(minY, maxY);
		m_MaxY = Mathf.Max(minY, maxY);
		
		m_LengthX = m_MaxX - m_MinX;
		m_LengthY = m_MaxY - m_MinY;
	}
	
	/// <summary>
	/// Removes all taps and markers but keeps the callbacks, unlike Purge.
	/// </summary>
	public static void ClearTaps()
	{
	
		m_ActiveTaps.RemoveAll(d_DestroyAll);	
		m_InActiveTaps.RemoveAll(d_DestroyAll);
		m_NewTaps.Clear();
		
	}
	
	public static void Purge()
	{
		d_Success = null;
		d_Failed = null;
		m_ActiveTaps.RemoveAll(d_DestroyAll);	
		m_InActiveTaps.RemoveAll(d_DestroyAll);
		m_NewTaps.Clear();
	}
	
	/// <summary>
	/// Unity objects test false when missing, so the camera is fetched again until GUICamera
	/// exists. The plane faces the camera 0.1 past its near clip plane, so markers sit just in
	/// front of it.
	/// </summary>
	void SetupCamPlane()
	{
		if(m_Cam || (m_Cam = FRONTENDCONTROLLER.GUICamera))
		{
			m_CamZ 		= m_Cam.transform.forward.normalized;
			m_CamPlane 	= new Plane(-m_CamZ, m_Cam.transform.position + m_CamZ*(m_Cam.nearClipPlane+0.1f));
		}
	}
	
	/// <summary>
	/// Projects a screen point onto the camera plane and gives the marker the camera's rotation, so
	/// it faces the viewer.
	/// </summary>
	void GetWorldPosRot(Vector2 screenPos, out Vector3 pos, out Quaternion rot)
	{
		Ray r = m_Cam.ScreenPointToRay(screenPos);
		
		float depth;
		m_CamPlane.Raycast(r, out depth);
		
		pos = r.origin + r.direction * depth;
		rot = m_Cam.transform.rotation;
	}
}
