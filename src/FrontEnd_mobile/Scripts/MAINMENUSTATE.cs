/*
 * Adapter that passes the main menu's lifecycle to the MAINMENU component found in the scene. It
 * animates the menu in and out, forwards taps, and returns the component's requested next state;
 * it is the root screen, so it offers no back step.
 */
using UnityEngine;

public class MAINMENUSTATE : MENUSTATE
{	
	private GameObject m_MainMenuRoot;
	private MAINMENU m_MainMenu;
	
	public override string GetName()
	{
		return "MAIN MENU";	
	}
	
	public override void Start()
	{
		m_MainMenuRoot = GameObject.Find("Pref_MainMenu_mobile");
		m_MainMenu = m_MainMenuRoot.GetComponent<MAINMENU>();
	}
	
	public override void Begin()
	{
		m_MainMenu.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return m_MainMenu.GetNextState();
	}
	
	public override void End()
	{
		m_MainMenu.AnimateOut();
	}
	
	public override void OnTap(Vector2 position)
	{
		m_MainMenu.OnTap(position);
	}
	
	

	public override PERFORMERTYPE GetPerformerType()
	{
		return PERFORMERTYPE.RINGMASTER;
	}	
	
	/// <summary>
	/// False slides the back button out of view, and the controller ignores back presses on this
	/// screen.
	/// </summary>
	public override bool HasPrevious()
	{
		return false;	
	}
}
