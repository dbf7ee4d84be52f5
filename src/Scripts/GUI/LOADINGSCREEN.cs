/*
 * Drives a full-screen wipe that hides scene changes, with static entry points any code can call.
 * A StartLoading* call records the kind of load, fades audio out and flags a FADE_ON change. The
 * instance's Update then plays "Screen_to_Black" and shows the wipe, and the animation callback
 * runs the caller's delegate. StopLoading fades audio in and flags FADE_OFF, and the wipe's
 * renderers switch off when "Reveal_Screen" reaches its callback.
 */
using UnityEngine;
using System.Collections.Generic;
public class LOADINGSCREEN : MonoBehaviour
{
	public enum STATE
	{
		FADE_ON=0,
        FADE_OFF,
        NUM_STATES
	};
	
	public delegate void ON_FINISH_ANIMATION();
	public GameObject m_ScreenWipePref;
	public float m_DistanceFromCamera = 1.0f;
	public static bool IsLoading
	{
		get{ return m_bIsLoading;}	
	}

	void Start()
	{
	    if( m_LoadingScreen==null)
	    {	    	
	        // The wipe is marked DontDestroyOnLoad below so it survives the scene changes it
	        // covers.
	        m_LoadingScreen = (GameObject)Instantiate( m_ScreenWipePref);
	    }
	    if( m_LoadingScreen!=null)
	    {
	    	DontDestroyOnLoad( m_LoadingScreen);
	        m_AnimCtrl = m_LoadingScreen.transform.GetChild(0).GetComponent<ANIMATIONCONTROLLER>();
	        m_AnimCtrl.AddAnimationSequence( (int)STATE.FADE_ON, new string[] {
		    													"Screen_to_Black"
																});
	         m_AnimCtrl.AddAnimationSequence( (int)STATE.FADE_OFF, new string[] {
				         										 	"Reveal_Screen"
				         										   });
	
	         // Fade_On_End hands control to the caller once the screen is dark, and Fade_Off_End
	         // hides the wipe after the reveal.
	         m_AnimCtrl.AddCallback( "Screen_to_Black", 38f/30f, Fade_On_End);
	         m_AnimCtrl.AddCallback( "Reveal_Screen", 20f/30f, Fade_Off_End);
	    	
	    	m_RenderComponents = new List<Renderer>();
	    	m_RenderComponents.AddRange( m_LoadingScreen.GetComponentsInChildren<Renderer>());
	    	
	    	m_OpenFeintIcon = m_LoadingScreen.transform.FindChild("GUI_ScreenWipe/GUI_wipe_Block02/GUI_OpenFeint_logo").gameObject;
	    	                                                       
	    	m_IAPIcon = m_LoadingScreen.transform.FindChild("GUI_ScreenWipe/GUI_wipe_Block02/GUI_MarketPlace_logo").gameObject;
	    	
	    	m_TextField = m_LoadingScreen.transform.FindChild("GUI_ScreenWipe/GUI_wipe_Block02/GUI_LoadingText").GetComponent<TextMesh>();
	    	
	    	m_VidIcon = m_LoadingScreen.transform.FindChild("GUI_ScreenWipe/GUI_wipe_Block02/GUI_VideoPlay_logo").gameObject;
	    	
	    	// The static state starts at its default FADE_ON (value 0), which would make every
	    	// StartLoading* guard reject calls, so StopLoading first moves it to FADE_OFF.
	    	StopLoading();
            SetRender( false);
		}
	    else
		{
        	Debug.LogWarning( "No loading screen prefab assigned, loading screen now disabled");
	    	m_Enabled = false;
		}
	}
	
	public static void StartLoadingOF( ON_FINISH_ANIMATION cb)
	{
		// A call made while a fade-on is already active is ignored, and the first caller's
		// delegate and text are kept.
		if( m_State != STATE.FADE_ON)
		{
			m_bIsLoading = true;
			AUDIOPLAYER.FadeOutVolumes( 37f/30f);
			d_OnEndFadeIn = cb;
			m_State = STATE.FADE_ON;
			m_StateChange = true;
			m_LoadingText = string.Empty;
			m_LoadingGame = false;
			m_LoadingIAP = false;
			m_LoadingOF = true;
			m_LoadingVid = false;
		}
	}
	
	public static void StartLoadingVid( ON_FINISH_ANIMATION cb)
	{
		if( m_State != STATE.FADE_ON)
		{
			m_bIsLoading = true;
			AUDIOPLAYER.FadeOutVolumes( 37f/30f);
			d_OnEndFadeIn = cb;
			m_State = STATE.FADE_ON;
			m_StateChange = true;
			m_LoadingText = "\n\n\nLoading Video";
			m_LoadingGame = false;
			m_LoadingIAP = false;
			m_LoadingOF = false;
			m_LoadingVid= true;
		}
	}
	
	public static void StartLoadingIAP( ON_FINISH_ANIMATION cb)
	{
		if( m_State != STATE.FADE_ON)
		{
			m_bIsLoading = true;
			AUDIOPLAYER.FadeOutVolumes( 37f/30f);
			d_OnEndFadeIn = cb;
			m_State = STATE.FADE_ON;
			m_StateChange = true;
			m_LoadingText = string.Empty;
			m_LoadingGame = false;
			m_LoadingOF = false;
			m_LoadingIAP = true;
			m_LoadingVid = false;
		}
	}

	public static void StartLoadingGame(ON_FINISH_ANIMATION cb, string loadingText="")
	{
		if( m_State != STATE.FADE_ON)
		{
			m_bIsLoading = true;
			AUDIOPLAYER.FadeOutVolumes( 37f/30f);
			d_OnEndFadeIn = cb;
			m_State = STATE.FADE_ON;
			m_StateChange = true;
			m_LoadingText = loadingText;
			m_LoadingGame = true;
			m_LoadingOF = false;
			m_LoadingIAP = false;
			m_LoadingVid = false;
		}
	}
	
	public static void StopLoading()
	{
		if( m_State != STATE.FADE_OFF)
		{
			m_bIsLoading = false;
			PERSISTANTCONTROL.AndroidDebugLog("Stop Loading");
			AUDIOPLAYER.FadeInVolumes( 20f/30f);
			m_State = STATE.FADE_OFF;
			m_StateChange = true;
			// Only video loads clear their text here. Game-load text stays set, and the text field
			// keeps rendering until Fade_Off_End.
			if( m_LoadingVid)
				m_LoadingText = string.Empty;
		}
	}
	
	public void Fade_On_End()
	{
		// Raised by the animation callback on "Screen_to_Black", and it runs the delegate stored
		// by the last accepted StartLoading* call.
		d_OnEndFadeIn();
	}
	
	private void Fade_Off_End()
	{
		SetRender( false);
	}
	
	/// <summary>
	/// Every renderer under the wipe follows enabled. Then the text field shows only for game or
	/// video loads, and each icon shows only for its own m_LoadingOF, m_LoadingIAP or m_LoadingVid
	/// flag.
	/// </summary>
	private void SetRender( bool enabled)
	{
	    foreach( Renderer render in m_RenderComponents)
	    {
	        render.enabled = enabled;
	    }
		
		if( m_TextField!=null)
		{
			m_TextField.renderer.enabled = enabled && (m_LoadingGame||m_LoadingVid);
		}
		
		if( m_OpenFeintIcon!=null)
 		{
			m_OpenFeintIcon.renderer.enabled = enabled && m_LoadingOF;
		}
		
		if( m_IAPIcon!=null)
		{
			m_IAPIcon.renderer.enabled = enabled && m_LoadingIAP;
		}
		
        if( m_VidIcon!=null)
		{
			m_VidIcon.renderer.enabled = enabled && m_LoadingVid;
		}
	}
	
	void Update()
	{
		if( m_Enabled)
		{
            // Unity's bool check fails for a missing or destroyed camera, so the camera is fetched
            // again. The wipe is then kept a fixed distance in front of it and faces the same way.
            if( GUICam || (GUICam=FRONTENDCONTROLLER.HighestLayerCamera))
            {        
		    	m_LoadingScreen.transform.position = GUICam.transform.position + GUICam.transform.forward * m_DistanceFromCamera;
				m_LoadingScreen.transform.rotation = GUICam.transform.rotation;
            }
	
		    if( m_StateChange)
		    {
		        // Only FADE_ON switches rendering on here. Switching off waits for Fade_Off_End so
		        // the reveal animation stays visible.
		        m_AnimCtrl.PlayNow_EmptyQueue( 0, (int)m_State);
				if( m_State==STATE.FADE_ON)
					SetRender( true);
		        m_TextField.text = m_LoadingText;
			    m_StateChange = false;
		    }
		}
	}
	
    Camera GUICam;
	GameObject m_LoadingScreen;
	GameObject m_OpenFeintIcon;
	GameObject m_IAPIcon;
	GameObject m_VidIcon;
	TextMesh m_TextField;
	ANIMATIONCONTROLLER m_AnimCtrl;
	
	List<Renderer> m_RenderComponents;
	
	static bool m_bIsLoading=false;
	static STATE m_State;
	static bool m_StateChange = false;
	static bool m_LoadingGame = false;
	static bool m_LoadingOF = false;
	static bool m_LoadingIAP = false;
	static bool m_LoadingVid = false;
	static ON_FINISH_ANIMATION d_OnEndFadeIn;
	static string m_LoadingText;
	static bool m_Enabled=true;
}
