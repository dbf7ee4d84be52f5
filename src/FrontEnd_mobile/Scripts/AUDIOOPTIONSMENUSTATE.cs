/*
 * Adapter that passes the audio options screen's lifecycle to the AUDIOOPTIONS component found in
 * the scene. Begin and End animate it in and out, taps are forwarded to it, and Update returns
 * whatever next state the component requests.
 */
using UnityEngine;

public class AUDIOOPTIONSMENUSTATE : MENUSTATE
{	
	private GameObject m_OptionsRoot;
	private AUDIOOPTIONS m_Options;
	
	public override string GetName()
	{
		return "OPTIONS";	
	}
	
	public override void Start()
	{
		// Start runs once from the controller's Start, so this object must exist in the scene by
		// then or GetComponent below is called on null and throws.
		m_OptionsRoot = GameObject.Find("Pref_AudioOptions");
		m_Options = m_OptionsRoot.GetComponent<AUDIOOPTIONS>();
	}
	
	public override void Begin()
	{
		m_Options.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return m_Options.GetNextState();
	}
	
	public override void End()
	{
		m_Options.AnimateOut();
	}
	
	public override void OnTap(Vector2 pos)
	{
		m_Options.OnTap(pos);
	}
	
	public override PERFORMERTYPE GetPerformerType()
	{
		return PERFORMERTYPE.RINGMASTER;
	}
	
	public override bool HasPrevious()
	{
		return true;
	}
}
