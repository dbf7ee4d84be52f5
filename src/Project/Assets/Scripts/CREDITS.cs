/*
 * Credits menu: it offers no selectable items and its next state defaults to CREDITS.
 */
using UnityEngine;

public class CREDITS : MAINMENU
{
	protected override void FillMenuItems()
	{
		m_MenuItems = new GameObject[0];
	}

	protected override void SetDefaultNextState()
	{
		m_NextState = FRONTENDCONTROLLER.MenuState.CREDITS;
	}
}
