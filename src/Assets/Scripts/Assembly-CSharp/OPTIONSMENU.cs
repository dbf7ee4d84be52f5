/*
 * A MAINMENU variant for the options screen: it lists three option children as its menu items and
 * uses OPTIONSMENU as its default next state.
 */
using UnityEngine;

public class OPTIONSMENU : MAINMENU
{
	#region -Overrides
	protected override void FillMenuItems ()
	{
        m_MenuItems = new GameObject[3];
        m_MenuItems[0] = transform.FindChild("title_option_AudioVolumes").gameObject;
        m_MenuItems[1] = transform.FindChild("title_option_Calibrate").gameObject;
        m_MenuItems[2] = transform.FindChild("title_option_AimingSetup").gameObject;
	}

    protected override void SetDefaultNextState()
    {
        m_NextState = FRONTENDCONTROLLER.MenuState.OPTIONSMENU;
    }
	#endregion
}
