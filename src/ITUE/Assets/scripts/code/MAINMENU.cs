/*
 * Base class for the main menu; subclasses can override the virtual hooks for item lists,
 * materials, the default state, per-frame work and taps. OnTap raycasts from the GUI camera
 * against each menu item. The first hit item whose material is the active one sets m_NextState
 * from its STATECHANGE component, and the front-end controller reads that through GetNextState.
 * AnimateIn sends the menu to profile creation when the main profile data is not ready, without
 * showing itself. Once disabled, the menu keeps rendering for one second and then deactivates its
 * hierarchy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MAINMENU : MonoBehaviour {
    public float SliderSpeed = 3.0f;

    public Material m_ActiveMaterial;
    public Material m_InactiveMaterial;

    protected GameObject[] m_MenuItems;

    protected ANIMATIONWRAPPER AnimWrapper;

    protected FRONTENDCONTROLLER.MenuState m_NextState;

    public bool m_bEnabled;
    /// <summary>
    /// When true, AnimateIn rebuilds m_MenuItems every time it runs instead of relying only on
    /// Start.
    /// </summary>
    protected bool m_bDynamicMenuItemList = false;
    protected GameObject m_Highlighted;

    float tDisabled;
    bool bRendering = true;

    /// <summary>
    /// Set when AnimateIn redirected instead of showing the menu, so AnimateOut skips an out
    /// animation for a menu that never came in.
    /// </summary>
    bool m_bSkippingMenuState;

    private bool AI_Running = false;

    void Start () {
        FillMenuItems();
        SetMenuItemMaterials();

        AnimWrapper = GetComponent<ANIMATIONWRAPPER>();

        // Init uses AnimWrapper, so it has to run after the lookup above.
        Init();
    }

	// Update is called once per frame
	void Update () {
        // tDisabled is reset only when AnimateIn shows the menu, giving a one-second window for
        // the out transition before deactivation.
        if(!m_bEnabled) { //if disabled
            if(tDisabled < 1.0f) {
                tDisabled += Time.deltaTime;
            }
            else if (bRendering) {
                bRendering = false;
                gameObject.SetActiveRecursively(false);
            }

            return;
        }

        // Subclass per-frame work runs only while the menu is enabled.
        OnUpdate();
    }

    protected virtual void OnUpdate() {
    }

    public virtual void Init()
    {
        m_bEnabled = false;

        AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);
        AnimWrapper.Pause();

        SetDefaultNextState();
    }

    public virtual void AnimateIn()
    {
        m_bEnabled = true;

        SetDefaultNextState();//this will be overwriden below if the game isnt ready to proceed to main

        // Only the base MAINMENU default is redirected; a subclass default state passes through
        // unchanged.
        if(m_NextState == FRONTENDCONTROLLER.MenuState.MAINMENU && !PERSISTANTCONTROL.IsMainProfileDataReady()) {
            m_NextState = FRONTENDCONTROLLER.MenuState.MAINPROFILECREATE;
            m_bSkippingMenuState = true;
            return;
        }

        m_bSkippingMenuState = false;

        tDisabled = 0.0f;
        if(!bRendering) {
            bRendering = true;
            gameObject.SetActiveRecursively(true);
        }

        AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);

        if (m_bDynamicMenuItemList) {
            FillMenuItems();
        }

        SetMenuItemMaterials();

        SetDefaultNextState();

        PERFORMERSELECTION.SelectPerformer(PERFORMERTYPE.RINGMASTER);
    }

    public virtual void AnimateOut()
    {
        m_bEnabled = false;

        if(m_bSkippingMenuState) {
            return;
        }

        AnimWrapper.PlayNow("MenuItem_Transition_out", WrapMode.Once);
    }

    protected virtual void SetDefaultNextState() {
        m_NextState = FRONTENDCONTROLLER.MenuState.MAINMENU;
    }

    /// <summary>
    /// Waits two seconds and then requests discipline select through m_NextState, which
    /// GetNextState reports.
    /// </summary>
    private IEnumerator AI_SelectPlayGame() {
        AI_Running = true;

        yield return new WaitForSeconds(2.0f);

        m_NextState = FRONTENDCONTROLLER.MenuState.DISCIPLINESELECT;
    }

    /// <summary>
    /// The order sets the tap priority, because OnTap returns on the first item hit.
    /// </summary>
    protected virtual void FillMenuItems() {
        m_MenuItems = new GameObject[5];

        m_MenuItems[0] = transform.FindChild("title_main_PlayGame").gameObject;
        m_MenuItems[1] = transform.FindChild("title_main_Multiplayer").gameObject;
        m_MenuItems[2] = transform.FindChild("title_main_Options").gameObject;
        m_MenuItems[3] = transform.FindChild("title_main_Extras").gameObject;
        m_MenuItems[4] = transform.FindChild("title_main_Quit").gameObject;
    }

    protected virtual void SetMenuItemMaterials() {
        foreach(GameObject obj in m_MenuItems) {
            // Every item is made active here. OnTap accepts only items whose material name
            // contains the active material's name, so an override assigning m_InactiveMaterial
            // makes that item untappable.
            obj.renderer.material = m_ActiveMaterial;
        }
    }

    public FRONTENDCONTROLLER.MenuState GetNextState() {
        return m_NextState;
    }

    public virtual void OnTap(Vector2 pos) {
        RaycastHit hitInfo;
        hitInfo = new RaycastHit();
        Ray ray = FRONTENDCONTROLLER.GUICamera.ScreenPointToRay(pos);

        for(int i = 0; i < m_MenuItems.Length; ++i) {
            // The renderer and collider checks come first so items without them are skipped. The
            // ray reaches only 10 units.
            if(m_MenuItems[i].renderer && m_MenuItems[i].collider && m_MenuItems[i].renderer.material.name.Contains(m_ActiveMaterial.name)
                && m_MenuItems[i].collider.Raycast(ray, out hitInfo, 10.0f)) {
                AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.FE_SELECT);
                m_NextState = m_MenuItems[i].GetComponent<STATECHANGE>().m_StateChange;
                return;
            }
        }

        // If no menu item was hit, the tap goes to the back-button controller, if that child
        // exists.
        Transform t = null;
        if((t = transform.FindChild("GUI_MenuBack_main")) != null) {
           t.GetComponent<BUTTONCONTROLLER>().OnTouchTap(pos);
        }
    }
}
