/*
 * Menu state that closes the application: Begin starts the loading screen with Application.Quit as
 * its completion action, and Update keeps returning APPLICATIONEXIT so no other state is entered.
 */
using UnityEngine;

public class APPLICATIONEXITMENUSTATE : MENUSTATE
{
	public override string GetName()
	{
		return "QUIT";	
	}

	public override void Begin()
	{
		LOADINGSCREEN.StartLoadingGame(Application.Quit, "Come back soon!");
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		
		return FRONTENDCONTROLLER.MenuState.APPLICATIONEXIT;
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
