/*
 * Profile-creation state that detours through keyboard entry and comes back. The first Begin
 * points the controller at KEYBOARDENTRY and arms a flag. The second Begin, reached when the
 * keyboard state returns here, creates the main profile from the typed value and moves on to the
 * main menu.
 */
using UnityEngine;

public class CREATEMAINPROFILEMENUSTATE : MENUSTATE
{	
	private bool m_bWaitingForNameEntry;
	
	private FRONTENDCONTROLLER.MenuState m_NextState = FRONTENDCONTROLLER.MenuState.MAINPROFILECREATE;
	
	
	public override string GetName()
	{
		return "ENTER YOUR NAME";	
	}
	
	public override void Start()
	{
		m_bWaitingForNameEntry = false;
	}
	
	public override void Begin()
	{
		// True only between the first and second visit; on the return visit
		// KEYBOARDMENUSTATE.EnteredValue holds the typed name.
		if (m_bWaitingForNameEntry)
		{
			PERSISTANTCONTROL.CreateMainProfile(KEYBOARDMENUSTATE.EnteredValue);
	
			m_NextState = FRONTENDCONTROLLER.MenuState.MAINMENU;
			m_bWaitingForNameEntry = false;
		}
		else
		{
			// Makes the keyboard state come back to this state when it finishes, which triggers
			// the second Begin branch above.
			KEYBOARDMENUSTATE.m_FollowingState = FRONTENDCONTROLLER.MenuState.MAINPROFILECREATE;
			KEYBOARDMENUSTATE.DefaultValue = "Enter Your Name";
		
			m_NextState = FRONTENDCONTROLLER.MenuState.KEYBOARDENTRY;
			
			m_bWaitingForNameEntry = true;
		}
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return m_NextState;
	}
	
	public override void End()
	{
	}
	
	public override PERFORMERTYPE GetPerformerType()
	{
		return PERFORMERTYPE.RINGMASTER;
	}
	
	public override bool HasPrevious()
	{
		return false;	
	}
}
