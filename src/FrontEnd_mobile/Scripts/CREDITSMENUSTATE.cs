/*
 * Adapter that passes the credits screen's lifecycle to the CREDITS component found in the scene:
 * it animates in and out, and Update returns the component's requested state. Back leads to the
 * extras menu, not the main menu.
 */
using UnityEngine;

public class CREDITSMENUSTATE: MENUSTATE
{	
	private GameObject m_CreditsRoot;
	private CREDITS m_Credit;
	
	public override string GetName()
	{
		return "Credits";	
	}
	
	public override void Start()
	{
		m_CreditsRoot = GameObject.Find("Pref_Credits_mobile");
		m_Credit = m_CreditsRoot.GetComponent<CREDITS>();
	}
	
	public override void Begin()
	{
		m_Credit.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return m_Credit.GetNextState();
	}
	
	public override void End()
	{
		m_Credit.AnimateOut();
	}

	public override PERFORMERTYPE GetPerformerType()
	{
		return PERFORMERTYPE.RINGMASTER;
	}
	
	public override bool HasPrevious()
	{
		return true;
	}
	
	/// <summary>
	/// Overrides the base default of MAINMENU, so the back button or Escape returns to EXTRAS.
	/// </summary>
	public override FRONTENDCONTROLLER.MenuState GetPrevious()
	{
		return FRONTENDCONTROLLER.MenuState.EXTRAS;
	}
}
