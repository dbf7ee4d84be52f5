/*
 * MonoBehaviour that drives the front-end menus as a state machine. Start builds one MENUSTATE
 * object per supported MenuState in a static dictionary, calls Start on each, wires the back and
 * dashboard buttons, and registers touch callbacks. Each frame Update compares m_State with
 * m_NextState: on a change it ends the old state (except when going to APPLICATIONEXIT) and begins
 * the new one, then stores the current state's Update result as the next request. Taps go first to
 * ambient callbacks, then to popups, then to buttons, and finally to the current state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FRONTENDCONTROLLER : MonoBehaviour
{
	/// <summary>
	/// Only values registered in Start have a state object; requesting any other makes the
	/// dictionary lookup in Update throw, and GetState returns null for them.
	/// </summary>
	public enum MenuState
	{
		INTRO, 
		MAINMENU,
		DISCIPLINESELECT, 	
		DIFFICULTYSELECT,
		LEVELSELECT,
		AUDIOOPTIONS, 
		EXTRAS, 
		MAINPROFILECREATE,
		KEYBOARDENTRY,
		QUIT, 
		APPLICATIONEXIT,
		HIGHSCORES,
		INSTRUCTIONS,
		RESULTS,
		MULTIPLAYER_RESULTS,
		EDIT_PROFILE_NAME,
		CREATE_PROFILE,
		SELECT_PROFILES,
		DELETE_PROFILE,
		ACHIEVEMENTS,
		DEVKIT_SAFETY,
		DEVKIT_SETUPCONTROLLERS,
		CALIBRATION,
		DEVKIT_SETUPBASEUNIT,
		DEVKIT_SETUPHEMISPHERE,
		DEXTERITYINSTRUCTIONS,
		OPTIONSMENU,
		AIMINGOPTIONS,
		HYDRA_SAFETY,
		HYDRA_SETUPCONTROLLERS,
		HYDRA_SETUPBASEUNIT,
		HYDRA_SETUPHEMISPHERE,
		DOWNLOAD_PROGRESS,
		MULTIPLAYER_TOTALS,
		CREDITS,
		FORCE_RESTORE_PURCHASES,
	}
	
	public enum FrontEndButtons
	{
		GO_BACK,
		OF_DASHBOARD,
	}
	
	/// <summary>
	/// Units per second for MoveTowards; the back button travels one unit, so at 1.0 it takes one
	/// second to slide fully in or out.
	/// </summary>
	public float m_fBackButtonSpeed = 1.0f;
	private GameObject m_BackButtonRoot;
	private BUTTON3D m_BackButton;
	private BUTTON3D m_OpenFeintButton;
	private BUTTONCONTROLLER m_ButtonController;
	
	/// <summary>
	/// m_State is the state whose Begin has run; m_NextState is the requested one, and any
	/// difference between them triggers a switch in Update.
	/// </summary>
	public MenuState m_State;
	public MenuState m_NextState;
	public MENUSTATE m_CurrentState;
	
	public enum MenuSequences
	{
		MENU_IN,
		MENU_OUT,
	}
	
	public enum PerformerSequences
	{
		INTROJUMP,
	}
	
	public bool bDebugStartState = false;
	public MenuState StartState = MenuState.MAINMENU;
	
	/// <summary>
	/// Scratch slot shared by the camera getters below; it only holds the result of the latest tag
	/// search.
	/// </summary>
	private static GameObject sTempSearch = null;
	
	private static Camera sHighestCam = null;
	private static Camera sOverlayCam = null;
	private static Camera sGUICamera = null;
	private static Camera sSceneCamera = null;
	
	/// <summary>
	/// Each getter caches lazily; while no object with the tag exists, it returns null and searches
	/// again on the next access.
	/// </summary>
	public static  Camera OverlayCamera { get { if (sOverlayCam == null) {if ((sTempSearch = GameObject.FindGameObjectWithTag("OverlayCamera")) != null) {sOverlayCam = sTempSearch.camera;}} return sOverlayCam;}}
	public static  Camera GUICamera 	{ get { if (sGUICamera == null)    {if ((sTempSearch = GameObject.FindGameObjectWithTag("GUICamera")) != null) {sGUICamera = sTempSearch.camera;}}    return sGUICamera;} }
	public static  Camera SceneCamera 	{ get { if (sSceneCamera == null)  {if ((sTempSearch = GameObject.FindGameObjectWithTag("MainCamera")) != null) {sSceneCamera = sTempSearch.camera;}}   return sSceneCamera; }}
	public static  Camera HighestLayerCamera { 
		// Prefers the overlay camera, then the GUI camera, then the scene camera, and caches the
		// first one found. Unity's object-to-bool conversion treats a destroyed camera as missing,
		// so a new search runs after that.
		get { if (sHighestCam || (sHighestCam = OverlayCamera) || (sHighestCam = GUICamera) || (sHighestCam = SceneCamera)) {return sHighestCam;} return null;} 
	}
	
	public delegate bool FE_TAP_CALLBACK(Vector2 pos);
	/// <summary>
	/// Static so GetState works without a controller reference; Start clears and refills it, so a
	/// second controller would replace the first one's states.
	/// </summary>
	public static Dictionary<MenuState, MENUSTATE> m_MenuStates = new Dictionary<MenuState, MENUSTATE>();
	/// <summary>
	/// Queried before all other tap handling in FrontendTapCallback.
	/// </summary>
	private static List<FE_TAP_CALLBACK> m_AmbientObjectTapCallbacks = new List<FE_TAP_CALLBACK>();
	
	// Use this for initialization
	void Start ()	
	{
		// Raises the frame's render queue by 50 on its own material instance, which leaves the
		// shared material's queue as it was.
		int ZoomedFrameQueue = GameObject.Find("gui_frame01").renderer.sharedMaterial.renderQueue + 50;
		GameObject.Find("gui_frame01").renderer.material.renderQueue = ZoomedFrameQueue;
		
		GameObject performer = PERFORMERSELECTION.GetPerformerObject(PERFORMERTYPE.RINGMASTER);
		// Unity's implicit bool conversion makes this true for both a null and a destroyed object,
		// falling back to the named scene object.
		if (performer == false)
		{
			performer = GameObject.Find("RingMaster_M");
		}
		
		ANIMATIONCONTROLLER Animator = performer.GetComponent<ANIMATIONCONTROLLER>();
		Animator.AddAnimationSequence((int)PerformerSequences.INTROJUMP, new string[]{"Intro Jump", "Base Idle"});
		
		// -1 is not a defined member, so the first Update always sees a change and begins INTRO.
		m_State = (MenuState)(-1);
		m_NextState = MenuState.INTRO;
		
		m_MenuStates.Clear();
		
		m_MenuStates.Add(MenuState.INTRO, new INTROSTATE());
		m_MenuStates.Add(MenuState.MAINMENU, new MAINMENUSTATE());
		m_MenuStates.Add(MenuState.MAINPROFILECREATE, new CREATEMAINPROFILEMENUSTATE());
		m_MenuStates.Add(MenuState.DIFFICULTYSELECT, new DIFFICULTYMENUSTATE());
		m_MenuStates.Add(MenuState.DISCIPLINESELECT, new DISCIPLINEMENUSTATE());
		m_MenuStates.Add(MenuState.RESULTS, new RESULTSMENUSTATE());
		m_MenuStates.Add(MenuState.MULTIPLAYER_RESULTS, new MULTIPLAYERCURRENTRESULTSMENUSTATE());
		m_MenuStates.Add(MenuState.MULTIPLAYER_TOTALS, new MULTIPLAYERCUMULATIVERESULTSMENUSTATE());
		m_MenuStates.Add(MenuState.LEVELSELECT, new LEVELSELECTMENUSTATE());
		m_MenuStates.Add(MenuState.AUDIOOPTIONS, new AUDIOOPTIONSMENUSTATE());
		m_MenuStates.Add(MenuState.EXTRAS, new EXTRASMENUSTATE());
		m_MenuStates.Add(MenuState.ACHIEVEMENTS, new ACHIEVEMENTMENUSTATE());
		m_MenuStates.Add(MenuState.HIGHSCORES, new HIGHSCORESMENUSTATE());
		m_MenuStates.Add(MenuState.SELECT_PROFILES, new SELECTPROFILEMENUSTATE());
		m_MenuStates.Add(MenuState.KEYBOARDENTRY, new KEYBOARDMENUSTATE());
		m_MenuStates.Add(MenuState.QUIT, new QUITMENUSTATE());
		m_MenuStates.Add(MenuState.APPLICATIONEXIT, new APPLICATIONEXITMENUSTATE());
		m_MenuStates.Add(MenuState.DOWNLOAD_PROGRESS, new DOWNLOADGAMEMENUSTATE());
		m_MenuStates.Add(MenuState.CREDITS, new CREDITSMENUSTATE());
		m_MenuStates.Add(MenuState.FORCE_RESTORE_PURCHASES, new DORESTOREPURCHASES());

		// Start runs on every state once, before any Begin, so their scene lookups happen while
		// the front-end scene is loaded.
		foreach (KeyValuePair<MenuState, MENUSTATE> State in m_MenuStates)
		{
			State.Value.Start();
		}
		
		// get the button controller
		m_ButtonController = GetComponent<BUTTONCONTROLLER>();
		
		// back button
		m_BackButtonRoot = GameObject.Find("dummy_Back");
		m_BackButton = GameObject.Find("cont_BackButton").GetComponent<BUTTON3D>();
		m_BackButton.m_ID = (int)FrontEndButtons.GO_BACK;
		// Both buttons share OnButtonDown and are told apart by m_ID.
		m_BackButton.AddHitCallback(OnButtonDown);
		m_ButtonController.AddButton(m_BackButton);
		
		m_OpenFeintButton = GameObject.Find("OF_Button").GetComponent<BUTTON3D>();
		m_OpenFeintButton.m_ID = (int)FrontEndButtons.OF_DASHBOARD;
		m_OpenFeintButton.AddHitCallback(OnButtonDown);
		m_ButtonController.AddButton(m_OpenFeintButton);
		
		// Buttons are hit-tested through the overlay camera, which may be null if no object
		// carries that tag.
		m_ButtonController.GUIcam = OverlayCamera;
		
		AUDIOPLAYER.PlayMusic(AUDIOPLAYER.MUSICTYPE.MENU_MUSIC);
		
		// register for tap callback
		TOUCHINPUT.RegisterTapCallback(FrontendTapCallback);
		TOUCHINPUT.RegisterHoldCallbacks(FrontendHoldStart, FrontendHoldEnd);
		TOUCHINPUT.RegisterDragCallbacks(FrontendDragStart, FrontendDragContinue, FrontendDragEnd);
	}
	
	void OnDestroy()
	{
		TOUCHINPUT.UnRegisterTapCallback(FrontendTapCallback);
		TOUCHINPUT.UnRegisterHoldCallbacks(FrontendHoldStart, FrontendHoldEnd);
		TOUCHINPUT.UnRegisterDragCallbacks(FrontendDragStart, FrontendDragContinue, FrontendDragEnd);
	}
	
	public static MENUSTATE GetState(MenuState state)
	{
		if (m_MenuStates.ContainsKey(state))
		{
			return m_MenuStates[state];
		}
		return null;
	}
	
	private void OnButtonDown(int ID)
	{
		switch ((FrontEndButtons)ID)
		{
		case FrontEndButtons.GO_BACK:
			// Ignored when there is no current state or it has no previous state. Otherwise the
			// request is picked up by the next state-change check in Update; Escape calls this
			// before that check, so it switches in the same frame.
			if (m_CurrentState != null && m_CurrentState.HasPrevious())
			{
				AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.FE_BACKBUTTON);
				m_NextState = m_CurrentState.GetPrevious();
			}
			break;
		case FrontEndButtons.OF_DASHBOARD:
			PERSISTANTCONTROL.LaunchOpenFeintDashboard();
			break;
		}
	}
	
	private bool AI_TapRepeaterRunning = false;
	
	private IEnumerator AI_TapRepeater()
	{
		AI_TapRepeaterRunning = true;
		while (!LOADINGSCREEN.IsLoading)
		{
			FrontendTapCallback(-Vector2.one);
			yield return new WaitForSeconds(1.0f);
		}
		AI_TapRepeaterRunning = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// check for some 'back' keys!
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (!LOADINGSCREEN.IsLoading)
			{
				OnButtonDown((int)FrontEndButtons.GO_BACK);
			}
		}
			
		
			
		// At most one switch happens per frame, even if the new state's Update immediately
		// requests another.
		if (m_State != m_NextState)
		{
			PERSISTANTCONTROL.AndroidDebugLog2("State Change: " + m_State + " -> " + m_NextState);
			// When heading to APPLICATIONEXIT the outgoing state's End is skipped, so the old
			// screen stays as it is while the quit runs.
			if (m_CurrentState != null && m_NextState != MenuState.APPLICATIONEXIT)
			{
				m_CurrentState.End();
			}
			
			m_State = m_NextState;	
			// Throws KeyNotFoundException for a state not registered in Start.
			m_CurrentState = m_MenuStates[m_State];
			m_CurrentState.Begin();
			
			ACTIVITYCHECKER.SetMenuStateChange();
			
		}
		
		bool hasPrev = false;
		if (m_CurrentState != null)
		{
			// Whatever the state returns becomes the request for the next frame; a state that
			// returns its own enum value stays active.
			m_NextState = m_CurrentState.Update();
			hasPrev = m_CurrentState.HasPrevious();
		}
	
		// animate the back button
		m_BackButtonRoot.transform.localPosition = Vector3.MoveTowards(m_BackButtonRoot.transform.localPosition, hasPrev ? Vector3.zero : Vector3.down, 
			Time.deltaTime * m_fBackButtonSpeed);
	}
	
	/// <summary>
	/// Duplicate registrations are ignored, so each callback is called at most once per tap.
	/// </summary>
	public static void RegesterTouchCallback(FE_TAP_CALLBACK cb)
	{
		if (!m_AmbientObjectTapCallbacks.Contains(cb))
		{
			m_AmbientObjectTapCallbacks.Add(cb);
		}
	}
	
	public static void UnRegesterTouchCallback(FE_TAP_CALLBACK cb)
	{
		m_AmbientObjectTapCallbacks.Remove(cb);
	}
	
	/// <summary>
	/// The first handler that reports the tap as handled ends the chain; for example, a tap that
	/// hits the back button never reaches the current state.
	/// </summary>
	private void FrontendTapCallback(Vector2 pos)
	{
		// first priority!
		foreach (FE_TAP_CALLBACK tap_cb in m_AmbientObjectTapCallbacks)
		{
			if (tap_cb(pos))
			{
				return;
			}
		}
		
		if (POPUPMESSAGE.OnTap())
		{
			return;
		}
		if (m_ButtonController.OnTouchTap(pos))
		{
			return;
		}
		
		if (m_CurrentState != null)
		{
			m_CurrentState.OnTap(pos);
		}
	}
	
	private bool FrontendHoldStart(int ID, Vector2 pos) 
	{
		if (m_CurrentState != null)
		{
			m_CurrentState.OnHoldStart(ID, pos);
		}
		return true; // prevent dragging on a hold!
	}
	
	private void FrontendHoldEnd(int ID, Vector2 pos)
	{
		if (m_CurrentState != null)
		{
			m_CurrentState.OnHoldEnd(ID, pos);
		}
	}
	
	private bool FrontendDragStart(int ID, Vector2 pos)
	{
		if (m_CurrentState != null)
		{
			m_CurrentState.OnDragStart(ID, pos);
		}
		// Drag callbacks always return true, whatever the current state does with the event.
		return true;
	}
	
	private bool FrontendDragContinue(int ID, Vector2 pos)
	{
		if (m_CurrentState != null)
		{
			m_CurrentState.OnDragContinue(ID, pos);
		}
		return true;
	}
	
	private void FrontendDragEnd(int ID, Vector2 pos)
	{
		if (m_CurrentState != null)
		{
			m_CurrentState.OnDragEnd(ID, pos);
		}
	}
}
