/*
 * One-shot state that asks PERSISTANTCONTROL to restore purchases when entered, then immediately
 * requests MAINMENU on its first Update.
 */
using UnityEngine;

public class DORESTOREPURCHASES : MENUSTATE
{
	public override string GetName ()
	{
		return "Restore Purchases";	
	}
	
	public override void Begin ()
	{
		PERSISTANTCONTROL.RestorePurchaseDatabase();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update ()
	{
		// Returned on the very first Update, so the controller leaves this state the frame after
		// Begin.
		return FRONTENDCONTROLLER.MenuState.MAINMENU;
	}
	
	public override void End ()
	{
	}
	
	public override PERFORMERTYPE GetPerformerType ()
	{
		return PERFORMERTYPE.RINGMASTER;	
	}
	
	public override bool HasPrevious ()
	{
		return true; // we never will show this state anyway
	}
	
	public override FRONTENDCONTROLLER.MenuState GetPrevious ()
	{
		return FRONTENDCONTROLLER.MenuState.MAINMENU;
	}
}
