/*
 * Yes/No quit menu built on MAINMENU, with QUIT as its default next state.
 */
using UnityEngine;

public class QUITMENU : MAINMENU
{
	protected override void FillMenuItems()
	{
		// Index 0 is Yes and index 1 is No.
		m_MenuItems = new GameObject[ 2 ];
		m_MenuItems[ 0 ] = transform.FindChild("title_main_Yes").gameObject;
		m_MenuItems[ 1 ] = transform.FindChild("title_main_No").gameObject;
	}

	protected override void SetDefaultNextState()
	{
		m_NextState = FRONTENDCONTROLLER.MenuState.QUIT;
	}

}
