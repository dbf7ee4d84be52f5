/*
 * Fills an extras menu with four fixed child items and greys out restore purchases, achievements
 * and high scores until the main profile data is ready, while credits always uses the active
 * material; its default next state is EXTRAS.
 */
using UnityEngine;

public class EXTRASMENU : MAINMENU
{
    protected override void FillMenuItems()
    {
        m_MenuItems = new GameObject[4];
		m_MenuItems[0] = transform.FindChild("title_extra_RestorePurchases").gameObject;
		m_MenuItems[1] = transform.FindChild("title_extra_Achievements").gameObject;
		m_MenuItems[2] = transform.FindChild("title_extra_HighScores").gameObject;
        m_MenuItems[3] = transform.FindChild("title_extra_Credits").gameObject;
    }

    protected override void SetMenuItemMaterials()
    {
        // Items 0 to 2 need profile data, so they switch between active and inactive materials
        // each time this runs.
        if (PERSISTANTCONTROL.IsMainProfileDataReady() == true)
        {
			m_MenuItems[0].renderer.material = m_ActiveMaterial;
			m_MenuItems[1].renderer.material = m_ActiveMaterial;
			m_MenuItems[2].renderer.material = m_ActiveMaterial;
        }
        else
        {
			m_MenuItems[0].renderer.material = m_InactiveMaterial;
			m_MenuItems[1].renderer.material = m_InactiveMaterial;
			m_MenuItems[2].renderer.material = m_InactiveMaterial;
        }
		// Credits need no profile data and are always shown as active.
		m_MenuItems[3].renderer.material = m_ActiveMaterial;
    }

    protected override void SetDefaultNextState()
    {
        m_NextState = FRONTENDCONTROLLER.MenuState.EXTRAS;
    }
}
