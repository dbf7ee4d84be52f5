/*
 * A pause overlay kept as one instance across scene loads. Pause freezes time, shows the menu and
 * plays its entry animation. UnPause plays the exit animation, and Update deactivates the object a
 * second of real time later. While active, the object follows the GUI camera and takes taps for
 * resume, restart, main menu or the tilt setup panel. The tilt panel's sliders and buttons write
 * their settings into PERSISTANTCONTROL.
 */
using UnityEngine;

using System;
using System.Collections;
	
public class PAUSE_GAME : MonoBehaviour
{
	private static PAUSE_GAME sInstance = null;
	#region -Unity Functions
	private void Awake()
	{
		// A second copy, for example one placed in a later scene, destroys itself, so only the
		// first instance survives and keeps receiving static Pause and UnPause calls.
		if (sInstance)
		{
			DestroyImmediate(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		sInstance = this;
	}
	
	private void Start()
	{
		m_bEnabled = false;
		bRendering = true;
		// Disabled with its timer at the limit, so the first Update deactivates the object at
		// once.
		tDisabled = 1f;
		
		AnimCtrlPause = GetComponentInChildren<ANIMATIONCONTROLLER>();
		AnimCtrlPause.m_bAnimateIgnoringTimescale = true;
		AnimCtrlPause.AddAnimationSequence( (int) PauseAnimID.IN, new string[] { "MenuItem_Transition_in" } );
		AnimCtrlPause.AddAnimationSequence( (int) PauseAnimID.OUT, new string[] { "MenuItem_Transition_out" } );
		// A default of -1 presumably leaves each controller idle until a sequence is requested.
		AnimCtrlPause.DefaultSequence = -1;
		
		m_MenuItems = new GameObject[4];
		m_MenuItems[0] = transform.FindChild("CameraOffset/AnimationRoot/title_main_Resume").gameObject;
		m_MenuItems[1] = transform.FindChild("CameraOffset/AnimationRoot/title_main_Restart").gameObject;
		m_MenuItems[2] = transform.FindChild("CameraOffset/AnimationRoot/title_main_MainMenu").gameObject;
		m_MenuItems[3] = transform.FindChild("CameraOffset/AnimationRoot/title_main_Calibrate").gameObject;
		// Every item starts tappable; Pause later swaps the calibrate item to the inactive
		// material in multiplayer.
		foreach(GameObject i in m_MenuItems)
		{
			i.renderer.material = m_ActiveMaterial;
		}
		TOUCHINPUT.RegisterTapCallback(OnTap);
		TOUCHINPUT.RegisterTapCallback(transform.FindChild("CameraOffset/TiltSetup/GUIDummy/slider_sensitivity").GetComponent<SEGMENTEDBAR>().OnTap);
		TOUCHINPUT.RegisterTapCallback(transform.FindChild("CameraOffset/TiltSetup/GUIDummy/slider_smoothing").GetComponent<SEGMENTEDBAR>().OnTap);
		TOUCHINPUT.RegisterTapCallback(transform.FindChild("CameraOffset/TiltSetup/GUIDummy/Buttons").GetComponent<BUTTONCONTROLLER>().OnTouchTapReg);
		transform.FindChild("CameraOffset/TiltSetup/GUIDummy/Buttons").GetComponent<BUTTONCONTROLLER>().AddHitCallbackToAllButtons(OnChangeInvert);
		InvertX_No = transform.FindChild("CameraOffset/TiltSetup/GUIDummy/Buttons/InvertX/No").renderer;
		InvertX_Yes = transform.FindChild("CameraOffset/TiltSetup/GUIDummy/Buttons/InvertX/Yes").renderer;
		InvertY_No = transform.FindChild("CameraOffset/TiltSetup/GUIDummy/Buttons/InvertY/No").renderer;
		InvertY_Yes = transform.FindChild("CameraOffset/TiltSetup/GUIDummy/Buttons/InvertY/Yes").renderer;
		transform.FindChild("CameraOffset/TiltSetup/GUIDummy/slider_sensitivity").GetComponent<SEGMENTEDBAR>().AddChangeCallback(OnChangeSensitivity);
		transform.FindChild("CameraOffset/TiltSetup/GUIDummy/slider_smoothing").GetComponent<SEGMENTEDBAR>().AddChangeCallback(OnChangeSmoothing);

		AnimCtrlTilt = transform.FindChild("CameraOffset/TiltSetup").GetComponent<ANIMATIONCONTROLLER>();
		AnimCtrlTilt.m_bAnimateIgnoringTimescale = true;
		AnimCtrlTilt.AddAnimationSequence( (int) PauseAnimID.IN, new string[] { "Tilt_Popup_in" } );
		AnimCtrlTilt.AddAnimationSequence( (int) PauseAnimID.OUT, new string[] { "Tilt_Popup_out" } );
		AnimCtrlTilt.DefaultSequence = -1;
		
		m_bTiltMode = false;
	}
	
	private void Update()
	{
		if( !m_bEnabled )
		{
			// Restores normal speed on every disabled frame, undoing the zero timescale set by
			// Pause.
			Time.timeScale = 1f;
			if( tDisabled < 1f )
			{
				// Time.deltaTime is zero while timeScale is 0, so the one-second exit delay is
				// counted with PERSISTANTCONTROL.realDelta.
				tDisabled += PERSISTANTCONTROL.realDelta;
			}
			else if( bRendering )
			{
				bRendering = false;
				gameObject.SetActiveRecursively(false);
			}
			return;
		}
		else
		{
			if( !sInstance.bRendering )
			{
				sInstance.bRendering = true;
				sInstance.gameObject.SetActiveRecursively(true);
			}
		}
		
		// The camera is fetched from FRONTENDCONTROLLER the first time and cached; the assignment
		// inside the condition also tests the result.
		if( GUICamera || (GUICamera = FRONTENDCONTROLLER.GUICamera) )
		{
			transform.position = GUICamera.transform.position;
			transform.rotation = GUICamera.transform.rotation;
		}
		
		// Re-applied every frame, so the Yes/No renderers always match the stored inversion flags,
		// including after OnChangeInvert toggles them.
		InvertX_Yes.enabled = PERSISTANTCONTROL.TiltInvertX;
		InvertY_Yes.enabled = PERSISTANTCONTROL.TiltInvertY;
		InvertX_No.enabled = !PERSISTANTCONTROL.TiltInvertX;
		InvertY_No.enabled = !PERSISTANTCONTROL.TiltInvertY;
	}	
	#endregion
	
	#region -Static_Controls
	private static bool m_bLoadingHasAnimated = false;
	private static bool m_bLevelWasLoaded = false;
	
	private void OnLevelWasLoaded(int level)
	{
		// Lets a pending RestartLevel continue; any scene load also closes the menu.
		m_bLevelWasLoaded = true;
		UnPause();
	}
	
	public static void Pause()
	{
		if( sInstance )
		{
			PERSISTANTCONTROL.AndroidDebugLog("PAUSED!");
			Time.timeScale = 0f;
			sInstance.gameObject.active = true;
			sInstance.m_bTiltMode = false;
			sInstance.m_bEnabled = true;
			sInstance.tDisabled = 0f;
			sInstance.AnimCtrlPause.PlayNow_EmptyQueue(0, (int) PauseAnimID.IN);
			// Calibrate is greyed out outside single player; OnTap ignores items whose material is
			// not the active one, so it cannot be chosen then.
			sInstance.m_MenuItems[3].renderer.sharedMaterial = PERSISTANTCONTROL.IsSinglePlayer() ?
				sInstance.m_ActiveMaterial : sInstance.m_InactiveMaterial;
		}
	}
	
	public static void UnPause()
	{
		if( sInstance )
		{
			PERSISTANTCONTROL.AndroidDebugLog("UN-PAUSED!");
			// Whichever panel is showing plays its exit animation.
			if( sInstance.m_bTiltMode )
				sInstance.AnimCtrlTilt.PlayNow_EmptyQueue(0, (int) PauseAnimID.OUT);
			else
				sInstance.AnimCtrlPause.PlayNow_EmptyQueue(0, (int) PauseAnimID.OUT);
			sInstance.m_bTiltMode = false;
			sInstance.m_bEnabled = false;
			sInstance.tDisabled = 0f;
		}
	}
	
	private void OnChangeSensitivity(int ID)
	{
		PERSISTANTCONTROL.TiltSensitivity = transform.FindChild("CameraOffset/TiltSetup/GUIDummy/slider_sensitivity").GetComponent<SEGMENTEDBAR>().GetBarLevel();
	}
	
	private void OnChangeSmoothing(int ID)
	{
		PERSISTANTCONTROL.TiltSmoothing = transform.FindChild("CameraOffset/TiltSetup/GUIDummy/slider_smoothing").GetComponent<SEGMENTEDBAR>().GetBarLevel();
	}
	
	private void OnChangeInvert(int ID)
	{
		// Button IDs: 666 flips X inversion, 667 flips Y inversion, 668 stores the current
		// filtered accelerometer reading as calibration, and 669 returns from the tilt panel to
		// the pause menu.
		if(ID==666)
		{
			PERSISTANTCONTROL.TiltInvertX = !PERSISTANTCONTROL.TiltInvertX;
		}
		
		if(ID==667)
		{
			PERSISTANTCONTROL.TiltInvertY = !PERSISTANTCONTROL.TiltInvertY;
		}
		
		if(ID==668)
		{
			// Spawns the tap effect as a child, 0.6 units in front at 0.075 scale, to show that
			// calibration was taken.
			GameObject go = Instantiate(GameObject.FindGameObjectWithTag("PersistantControl").GetComponent<TOUCHVISUALISER>().TapPFXPrefab) as GameObject;
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(0f, 0f, 0.6f);
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one * 0.075f;
			
			PERSISTANTCONTROL.TiltCalibration = PERSISTANTCONTROL.AccelerometerFiltered;
		}
		
		if(ID==669)
		{
			AnimCtrlPause.PlayNow_EmptyQueue(0, (int) PauseAnimID.IN);
			AnimCtrlTilt.PlayNow_EmptyQueue(0, (int) PauseAnimID.OUT);
			m_bTiltMode = false;
		}
	}
	
	#endregion
	
	#region -On_Tap
	private RaycastHit hitInfo = new RaycastHit();
	private void OnTap(Vector2 pos)
	{
		// Taps are ignored while the menu is closed or before the GUI camera is found, and in tilt
		// mode, where the panel's own tap callbacks do the work.
		if( !m_bEnabled || ! GUICamera)
			return;

		if( !m_bTiltMode )
		{
			Ray ray = GUICamera.camera.ScreenPointToRay(pos);
			for( int i = 0; i < m_MenuItems.Length; ++i )
			{
				// A name check is used because reading renderer.material returns an instanced copy
				// whose name differs from the asset's name.
				if(m_MenuItems[i].renderer
				&& m_MenuItems[i].collider
				&& m_MenuItems[i].renderer.material.name.Contains(m_ActiveMaterial.name)
				&& m_MenuItems[i].collider.Raycast(ray, out hitInfo, 10.0f))
				{
					AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.FE_SELECT);
					switch(i)
					{
					case 0:
						UnPause();
						break;
					case 1:
						StartCoroutine(RestartLevel());
						break;
					case 2:
						PERSISTANTCONTROL.CancelGame();
						break;
					case 3:
						
						// The sliders are loaded with the stored values before the tilt panel
						// opens.
						transform.FindChild("CameraOffset/TiltSetup/GUIDummy/slider_sensitivity").GetComponent<SEGMENTEDBAR>().SetBarLevel(PERSISTANTCONTROL.TiltSensitivity, true);
						transform.FindChild("CameraOffset/TiltSetup/GUIDummy/slider_smoothing").GetComponent<SEGMENTEDBAR>().SetBarLevel(PERSISTANTCONTROL.TiltSmoothing, true);
						
						AnimCtrlPause.PlayNow_EmptyQueue(0, (int) PauseAnimID.OUT);
						AnimCtrlTilt.PlayNow_EmptyQueue(0, (int) PauseAnimID.IN);
						m_bTiltMode = true;
						break;
					}
					// Only the first item hit is acted on.
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Runs on the persistent instance, so it survives the scene load. It waits for the loading
	/// screen's callback, loads the current game scene, then waits for OnLevelWasLoaded before
	/// hiding the loading screen.
	/// </summary>
	private static IEnumerator RestartLevel()
	{
		// Both flags are cleared first, so an earlier load cannot end either wait too soon.
		m_bLoadingHasAnimated = false;
		m_bLevelWasLoaded = false;
		
		LOADINGSCREEN.StartLoadingGame(LoadingAnimated, "Restarting Level");
		
		while( ! m_bLoadingHasAnimated )
			yield return null;
		
		Application.LoadLevel(PERSISTANTCONTROL.GetCurrentGameSceneName());
		
		while( ! m_bLevelWasLoaded )
			yield return null;
		
		LOADINGSCREEN.StopLoading();
	}
	
	/// <summary>
	/// Callback passed to LOADINGSCREEN; it releases the first wait in RestartLevel.
	/// </summary>
	private static void LoadingAnimated()
	{
		m_bLoadingHasAnimated = true;
	}
	#endregion
	
	
	#region -Members
	
	public Material m_ActiveMaterial;
	public Material m_InactiveMaterial;
	
	private ANIMATIONCONTROLLER	AnimCtrlPause;
	private ANIMATIONCONTROLLER AnimCtrlTilt;
	
	private GameObject[]	m_MenuItems;
	/// <summary>
	/// Real seconds since the menu was last opened or closed. While disabled, Update counts it up
	/// to 1 before deactivating the object.
	/// </summary>
	private float			tDisabled = 1f;
	
	private bool			m_bEnabled;
	/// <summary>
	/// Tracks whether the object hierarchy is active, so SetActiveRecursively is only called on a
	/// change.
	/// </summary>
	private bool			bRendering;
	
	private Renderer		InvertX_Yes;
	private Renderer		InvertX_No;
	private Renderer		InvertY_Yes;
	private Renderer		InvertY_No;
	
	/// <summary>
	/// True while the tilt setup panel replaces the pause menu.
	/// </summary>
	private bool			m_bTiltMode;
	private enum PauseAnimID
	{
		IN = 0,
		OUT = 1
	}
	
	private Camera			GUICamera;

	#endregion
}
