/*
 * Adapter that passes the extras screen's lifecycle to the EXTRASMENU component found in the
 * scene. It animates the screen in and out, forwards taps, and returns the component's requested
 * next state, with back leading to the main menu.
 */
using UnityEngine;

public class EXTRASMENUSTATE : MENUSTATE
{	
	private GameObject m_ExtrasRoot;
	private EXTRASMENU m_Extras;
	
	public override string GetName()
	{
		return "EXTRAS";	
	}
	
	public override void Start()
	{
		m_ExtrasRoot = GameObject.Find("Pref_Extras_mobile");
		m_Extras = m_ExtrasRoot.GetComponent<EXTRASMENU>();
	}
	
	public override void Begin()
	{
		m_Extras.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return m_Extras.GetNextState();
	}
	
	public override void End()
	{
		m_Extras.AnimateOut();
	}
	
	/// <summary>
	/// Only taps are forwarded; hold and drag events fall through to the empty base handlers.
	/// </summary>
	public override void OnTap(Vector2 position)
	{
		m_Extras.OnTap(position);
	}
	
	public override PERFORMERTYPE GetPerformerType()
	{
		return PERFORMERTYPE.RINGMASTER;
	}
	
	public override bool HasPrevious()
	{
		return true;
	}
	
	public override FRONTENDCONTROLLER.MenuState GetPrevious()
	{
		return FRONTENDCONTROLLER.MenuState.MAINMENU;
	}
}
