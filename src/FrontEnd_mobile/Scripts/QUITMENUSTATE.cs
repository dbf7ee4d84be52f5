/*
 * Adapter that passes the quit confirmation screen's lifecycle to the QUITMENU component found in
 * the scene. It animates the screen in and out, forwards taps, and returns the component's
 * requested next state, with back leading to the main menu.
 */
using UnityEngine;

public class QUITMENUSTATE : MENUSTATE
{	
	private GameObject m_QuitRoot;
	private QUITMENU m_Quit;
	
	public override string GetName()
	{
		return "QUIT";	
	}
	
	public override void Start()
	{
		m_QuitRoot = GameObject.Find("Pref_Quit_mobile");
		m_Quit = m_QuitRoot.GetComponent<QUITMENU>();
	}
	
	public override void Begin()
	{
		m_Quit.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return m_Quit.GetNextState();
	}
	
	public override void End()
	{
		m_Quit.AnimateOut();
	}
	
	public override void OnTap(Vector2 position)
	{
		m_Quit.OnTap(position);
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
	/// Same target as the base default; it is stated here explicitly alongside HasPrevious
	/// returning true.
	/// </summary>
	public override FRONTENDCONTROLLER.MenuState GetPrevious()
	{
		return FRONTENDCONTROLLER.MenuState.MAINMENU;
	}
}
