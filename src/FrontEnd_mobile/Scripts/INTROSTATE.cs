/*
 * Intro splash sequence that cross-fades three named title images in turn, scales in two GUI
 * objects, and lifts a black fade plane. Start finds the objects and sets their render queues and
 * colors, and chooses whether the intro plays or is skipped. Update derives every alpha and scale
 * from a single timer, selects the initial performer once the fade has cleared, and on finishing
 * requests either PERSISTANTCONTROL.m_MenuStartState or MAINMENU. The faders share materials, so
 * colors are written through sharedMaterial and a single reused Color.
 */
using UnityEngine;

public class INTROSTATE : MENUSTATE
{
	public float m_FadeTime = 0.5f;
	public float m_CrossTime = 0.25f;
	/// <summary>
	/// With the defaults, each item lasts 2s, fades in and out over 0.5s each, and overlaps the
	/// next by 0.25s.
	/// </summary>
	public float m_SecondsPerItem = 2.0f;
	
	/// <summary>
	/// Transparent white, reused as a scratch color whose alpha is rewritten for every fader.
	/// </summary>
	private Color m_White = new Color(1,1,1,0);
	
	private GameObject[] m_IntroFaders;
  private GameObject[] m_ScaleIn;
	private float m_fTimer;
	
	private bool m_bPerformerSelected;
  private GameObject PlaneFade;
  

	public override string GetName()
	{
		return string.Empty;	
	}
	
	public override void Start()
	{
		string[] FaderNames = new string[]{
      "ident_SelteRel",
      "ident_QUAROVIO",
      "ident_Title"
		};
		
    m_bPerformerSelected = false;
    
		m_IntroFaders = new GameObject[FaderNames.Length];
    m_ScaleIn = new GameObject[2];
    

    m_ScaleIn[0] = GameObject.Find("gui_ScaleIn");
    m_ScaleIn[1] = GameObject.Find("gui_ScaleIn2");
    
    PlaneFade = GameObject.Find("PlaneFade");
    PlaneFade.renderer.enabled = true;  //this one manages your fade down to black.. this is what is fading us to black.

		// The splash images and the fade plane draw one queue step above the frame's current
		// queue.
		int ActiveRenderQueue = GameObject.Find("gui_frame01").renderer.sharedMaterial.renderQueue +1;

    PlaneFade.renderer.sharedMaterial.renderQueue = ActiveRenderQueue;
    
		int index = 0;
		
		foreach (string Name in FaderNames)
		{
			m_IntroFaders[index] = GameObject.Find(Name);
			if (m_IntroFaders[index] != null)
			{
				m_IntroFaders[index].renderer.enabled = true;
				m_IntroFaders[index].renderer.sharedMaterial.color = m_White;
				m_IntroFaders[index].renderer.sharedMaterial.renderQueue = ActiveRenderQueue;
			}
			else
			{
				Debug.LogWarning("start splash screen not found: "+Name);
			}
			
			index ++;
		}
		
		if (PERSISTANTCONTROL.m_MenuStartState != FRONTENDCONTROLLER.MenuState.INTRO)
		{
			
			// Skipping the intro sets the timer straight to the end time, 3*2 - 2*0.25 = 5.5s with
			// the defaults, so the first Update finishes at once with the faders hidden.
			m_fTimer = m_IntroFaders.Length * m_SecondsPerItem - (m_IntroFaders.Length - 1) * m_CrossTime;
			foreach (GameObject fader in m_IntroFaders)
			{
				fader.renderer.enabled = false;
			}
		}
		else
		{
			m_fTimer = 0;
		}
	}
	
	private Vector3 scale = new Vector3(1f, 1f, 1f);
	
	public override FRONTENDCONTROLLER.MenuState Update ()
	{
		float FirstFadeInStart = 0;
		float FirstFadeInTime = 0;
		// With the defaults this is 1/(2 - |0.5 - 1.5|) = 1, which turns the triangle expression
		// below into a 0-to-1 ramp lasting FadeTime.
		float OneOverTransitionTime = 1.0f / (m_SecondsPerItem-Mathf.Abs(m_FadeTime - (m_SecondsPerItem-m_FadeTime)));
		
		for (int i = 0; i < m_IntroFaders.Length; ++i)
		{
			// Each item starts SecondsPerItem minus CrossTime after the previous one: 0, 1.75 and
			// 3.5s with the defaults.
			FirstFadeInStart = i * m_SecondsPerItem - (i * m_CrossTime);
			FirstFadeInTime = Mathf.Clamp(m_fTimer - FirstFadeInStart, 0, m_SecondsPerItem);
			
			// Triangle shape over the item's local time t: 2 - |2t - 2| gives 0 at t=0, 1 at
			// t=0.5, more than 1 in the middle (clamped), and 0 again at t=2, so each item fades
			// in, holds, and fades out.
			m_White.a = Mathf.Clamp01((m_SecondsPerItem-Mathf.Abs(FirstFadeInTime - (m_SecondsPerItem-FirstFadeInTime))) * OneOverTransitionTime);
			// Squaring eases the fade, for example 0.5 becomes 0.25.
			m_White.a = m_White.a*m_White.a;
			m_IntroFaders[i].renderer.sharedMaterial.color = m_White;
		}
		
		FirstFadeInStart = (m_IntroFaders.Length - 1) * m_SecondsPerItem - ((m_IntroFaders.Length - 1) * m_CrossTime);
		// Uses the last item's start time (3.5s), but clamps to half an item, so this ramp reaches
		// 1 at 4.0s and never comes back down.
		FirstFadeInTime = Mathf.Clamp(m_fTimer - FirstFadeInStart, 0, m_SecondsPerItem*0.5f);
		
		float WhiteAlpha = Mathf.Clamp01((m_SecondsPerItem-Mathf.Abs(FirstFadeInTime - (m_SecondsPerItem-FirstFadeInTime))) * OneOverTransitionTime);
		// The scale runs from 1.5 down to 1 as WhiteAlpha goes from 0 to 1.
		scale.x = scale.y = 1 + 0.5f * (1 - WhiteAlpha);
		m_ScaleIn[0].transform.localScale = scale;
		m_ScaleIn[1].transform.localScale = scale;

    WhiteAlpha = WhiteAlpha*WhiteAlpha;
    Color FadeToBlack = Color.black;//this one sets the color of the transition going INTO the menu system.
    FadeToBlack.a = 1 - WhiteAlpha;
    PlaneFade.renderer.sharedMaterial.color = FadeToBlack;
		
		// increment timer
		m_fTimer += Time.deltaTime;
		
		// Done only once: the initial performer is chosen when the fade plane is fully clear, at
		// 4.0s with the defaults.
		if (m_bPerformerSelected == false)
		{
			if (WhiteAlpha >= 1.0f)
			{
				m_bPerformerSelected = true;
				PERFORMERSELECTION.SelectPerformer(PERFORMERTYPE.INITIAL_PERFORMER);
        PERFORMERSELECTION.QueuePerformerIdle(false);
				
			}
		}
		
		// finished?
		if (m_fTimer >= m_IntroFaders.Length * m_SecondsPerItem - ((m_IntroFaders.Length - 1) * m_CrossTime))
		{
			// Reached once the timer hits the total length (5.5s by default); the shared materials
			// are reset to transparent and hidden so later screens do not show them.
			foreach (GameObject fader in m_IntroFaders)
			{
				m_White.a = 0;
				fader.renderer.enabled = false;
				fader.renderer.sharedMaterial.color = m_White;
			}
      
      PlaneFade.renderer.enabled = false;
			
			// A non-INTRO start state set elsewhere takes priority over the main menu.
			if (PERSISTANTCONTROL.m_MenuStartState != FRONTENDCONTROLLER.MenuState.INTRO)
			{
				return PERSISTANTCONTROL.m_MenuStartState;	
			}
			return FRONTENDCONTROLLER.MenuState.MAINMENU;
		}
		
		return FRONTENDCONTROLLER.MenuState.INTRO;
	}
	
	public override PERFORMERTYPE GetPerformerType()
	{
		return PERFORMERTYPE.NONE;	
	}
	
	public override bool HasReticule()
	{
		return false;	
	}
}
