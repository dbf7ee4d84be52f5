/*
 * Achievements menu with no regular items; on each AnimateIn every LOCKABLEITEM found below it
 * reapplies its unlock state.
 */
using UnityEngine;

public class ACHIEVEMENTSMENU : MAINMENU
{
	protected override void FillMenuItems()
	{
		m_MenuItems = new GameObject[0];
	}

	protected override void SetDefaultNextState()
	{
		m_NextState = FRONTENDCONTROLLER.MenuState.ACHIEVEMENTS;
	}

	public override void AnimateIn()
	{
		base.AnimateIn();
		foreach(LOCKABLEITEM item in GetComponentsInChildren<LOCKABLEITEM>())
		{
			item.ApplyUnlockState();
		}
	}
}
