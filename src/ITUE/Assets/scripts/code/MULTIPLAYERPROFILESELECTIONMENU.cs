/*
 * Lets players choose two or more profiles for multiplayer. SetupProfileEntries builds one row per
 * profile, the main profile first and then every other profile from the LADATABASE iterator,
 * followed by a create-profile button. Each row carries three button IDs, and all presses go to
 * OnButtonPress. Selections live in m_ProfileSelectedList, keyed by profile ID, so they survive
 * rebuilds. Accepting stores the list and turns multiplayer mode on. Creating a profile goes to
 * keyboard entry, and the next AnimateIn reads the entered name. Deleting takes two presses, and
 * OnTap cancels a pending delete when another press follows.
 */
using System.Collections.Generic;
using UnityEngine;

public class MULTIPLAYERPROFILESELECTIONMENU : MonoBehaviour {
    public GameObject ProfileObjectPrefab;
    public GameObject ProfileListRoot;

    public GameObject CreateProfileBtn;
    private List<GameObject> m_ProfileObjList = new List<GameObject>();
    /// <summary>
    /// Once a profile ID is added it stays until its profile is deleted. The main profile starts
    /// selected and the others start unselected.
    /// </summary>
    private Dictionary<string, bool> m_ProfileSelectedList = new Dictionary<string, bool>();
    public GameObject LastItemMarker;
    /// <summary>
    /// Row n sits at z = n times this value; for example, the third row (n = 2) is at -0.16.
    /// </summary>
    public float DistanceBetweenItems = -0.08f;

    private static ANIMATIONWRAPPER AnimWrapper = null;
    private STATE m_State = STATE.PROFILE_SELECT;

    /// <summary>
    /// Start replaces this with the mask's render queue plus one.
    /// </summary>
    int MaskQueue = 3001;

    enum STATE {
        PROFILE_SELECT=0,
        PROFILE_CREATE=1,
    }

    FRONTENDCONTROLLER.MenuState m_NextState;

    bool m_bEnable;
    float tDisabled;
    bool bRendering = true;
    bool m_bAccepted; //did we accept a group of profiles or did we exit early?
	// Use this for initialization
	void Start () {
        // Setting these elements one render queue above the mask draws them after it; for example,
        // a mask at 3000 puts them at 3001.
        MaskQueue = transform.FindChild("GUI_PlayerSelect/MASK").renderer.material.renderQueue + 1;
        transform.FindChild("GUI_PlayerSelect/GUI_PlayerSelect_Bottom").renderer.material.renderQueue = MaskQueue;
        transform.FindChild("GUI_PlayerSelect/GUI_PlayerSelect_Title").renderer.material.renderQueue = MaskQueue;
        transform.FindChild("slider_accept").renderer.material.renderQueue = MaskQueue;

        DoMasking();

        AnimWrapper = GetComponent<ANIMATIONWRAPPER>();

        m_NextState = FRONTENDCONTROLLER.MenuState.SELECT_PROFILES;
        AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);
        AnimWrapper.Pause();

        m_bEnable = false;

        m_State = STATE.PROFILE_SELECT;
    }

    /// <summary>
    /// New rows come from the prefab with their own render queue, so this runs again after each
    /// rebuild.
    /// </summary>
    void DoMasking() {
        Renderer[] mystuff = transform.FindChild("GUI_ProfileListRoot").GetComponentsInChildren<Renderer>();

        foreach(Renderer r in mystuff) {
            r.material.renderQueue = MaskQueue;
        }
    }
	
	// Update is called once per frame
	void Update () {
        if(!m_bEnable) { //if disabled
            if (tDisabled < 1.0f) {
                tDisabled += Time.deltaTime;
            }
            else if (bRendering) {
                bRendering = false;
                gameObject.SetActiveRecursively(false);
            }

            return;
        }
    }

    public void AnimateIn() {
        m_bEnable = true;

        tDisabled = 0.0f;
        if(!bRendering) {
            bRendering = true;
            gameObject.SetActiveRecursively(true);
        }

        switch(m_State) {
            case STATE.PROFILE_SELECT:
                break;
            // PROFILE_CREATE means the menu is returning from keyboard entry. A guest profile is
            // created only when the entered value is not string.Empty.
            case STATE.PROFILE_CREATE:
                string strName = KEYBOARDMENUSTATE.EnteredValue;
                if(strName != string.Empty) {
                    PERSISTANTCONTROL.CreateGuestProfile(strName);
                }
                

                m_State = STATE.PROFILE_SELECT;

                break;
        }

        m_NextState = FRONTENDCONTROLLER.MenuState.SELECT_PROFILES;

        PERFORMERSELECTION.SelectPerformer(PERFORMERTYPE.RINGMASTER);

        AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);

        // The rebuild puts any newly created profile in the list.
        SetupProfileEntries();

        m_bEnable = true;
        m_bAccepted = false;

        List<string> names = new List<string>();
        foreach(KeyValuePair<string, bool> entry in m_ProfileSelectedList) {
            if(entry.Value) {
                names.Add(entry.Key);
            }
        }
        // The accept slider appears only when two or more profiles are selected.
        transform.FindChild("slider_accept").gameObject.active = (names.Count > 1);
    }

    public void AnimateOut() {
        m_bEnable = false;

        AnimWrapper.PlayNow("MenuItem_Transition_out", WrapMode.Once);

        // Leaving without accepting turns multiplayer mode off.
        if(!m_bAccepted) {
            PERSISTANTCONTROL.m_IsMultiplayerMode = false;
        }
    }

    public void OnTap(Vector2 pos) {
        if(m_bEnable) {
            // The pending delete row is captured before dispatch. If one was pending and a delete
            // row is still set after the press, the earlier row goes back to its selected look. If
            // it was the same row, the pending delete is cleared. A confirmed delete sets the
            // field to null, so it skips this step. For example, tapping GUI_X on a row and then
            // tapping anywhere that doesn't confirm cancels the warning.
            PROFILEMENUOBJECT prevState = m_CurrentDeleteState;

            GetComponent<BUTTONCONTROLLER>().OnTouchTap(pos);

            if(prevState != null) {
                if(m_CurrentDeleteState != null) {
                    prevState.SetState(m_ProfileSelectedList[prevState.m_ProfileID] ? PROFILEMENUOBJECT.STATE.SELECTED : PROFILEMENUOBJECT.STATE.UNSELECTED);

                    if(prevState == m_CurrentDeleteState) {
                        m_CurrentDeleteState = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// ID 1 is accept and ID 50 is create-profile. IDs 100 and up belong to profile rows.
    /// </summary>
    void OnButtonPress(int ID) {
        if(ID == 1) {
            List<string> selectedProfs = new List<string>();
            foreach(KeyValuePair<string, bool> entry in m_ProfileSelectedList) {
                if(entry.Value) {
                    selectedProfs.Add(entry.Key);
                }
            }

            // Accepting needs at least two selected profiles; otherwise the press does nothing.
            if(selectedProfs.Count > 1) {
                PERSISTANTCONTROL.SetupMultiplayerList(selectedProfs.ToArray());

                //load the info for the first player, in order to get the auto setting
                PERSISTANTCONTROL.SetupForFirstMultiplayerProfile();

                PERSISTANTCONTROL.m_IsMultiplayerMode = true;

                m_NextState = FRONTENDCONTROLLER.MenuState.DISCIPLINESELECT;
                m_bAccepted = true;
            }
        }
        else if(ID == 50) {
            // The keyboard returns to this menu, and PROFILE_CREATE tells AnimateIn to process the
            // entered name.
            KEYBOARDMENUSTATE.m_FollowingState = FRONTENDCONTROLLER.MenuState.SELECT_PROFILES;
            KEYBOARDMENUSTATE.DefaultValue = "Enter Player Name";
            m_NextState = FRONTENDCONTROLLER.MenuState.KEYBOARDENTRY;
            m_State = STATE.PROFILE_CREATE;
        }
        else if(ID >= 100) {
            // buttonid / 3 gives the row and buttonid % 3 gives the part: 0 is the row, 1 is GUI_X
            // and 2 is GUI_Delete. For example, ID 107 gives 7, which is row 2 with remainder 1,
            // the first delete warning.
            int buttonid = ID - 100;

            if(buttonid%3 == 2) { //this is delete second warning
                PROFILEMENUOBJECT obj = m_ProfileObjList[(buttonid / 3)].GetComponent<PROFILEMENUOBJECT>();

                obj.SetState(PROFILEMENUOBJECT.STATE.DELETE);

                // The profile is removed from storage and from the selection map before the
                // rebuild, so it is not recreated.
                PERSISTANTCONTROL.DeleteProfile(obj.m_ProfileID);
                m_ProfileSelectedList.Remove(obj.m_ProfileID);

                SetupProfileEntries();

                m_CurrentDeleteState = null;
            }
            else if(buttonid % 3 == 1) { //this is the delete first warning
                PROFILEMENUOBJECT obj = m_ProfileObjList[(buttonid / 3)].GetComponent<PROFILEMENUOBJECT>();
                obj.SetState(PROFILEMENUOBJECT.STATE.DELETE);

                m_CurrentDeleteState = obj;
            }
            else if(buttonid % 3 == 0) {
                PROFILEMENUOBJECT obj = m_ProfileObjList[(buttonid / 3)].GetComponent<PROFILEMENUOBJECT>();

                // Tapping the body of a row with a pending delete doesn't toggle it; OnTap then
                // clears the warning.
                if(m_CurrentDeleteState != obj) {

                    m_ProfileSelectedList[obj.m_ProfileID] = !m_ProfileSelectedList[obj.m_ProfileID];
                }

                
                obj.SetState(m_ProfileSelectedList[obj.m_ProfileID] ? PROFILEMENUOBJECT.STATE.SELECTED : PROFILEMENUOBJECT.STATE.UNSELECTED);

                //check to see if we should have the accept button active
                List<string> selectedProfs = new List<string>();
                foreach(KeyValuePair<string, bool> entry in m_ProfileSelectedList) {
                    if(entry.Value) {
                        selectedProfs.Add(entry.Key);
                    }
                }

                transform.FindChild("slider_accept").gameObject.active = (selectedProfs.Count > 1);

            }
        }
    }

    PROFILEMENUOBJECT m_CurrentDeleteState;

    public FRONTENDCONTROLLER.MenuState GetNextState()
    {
        return m_NextState;
    }

    /// <summary>
    /// Counts consecutive rebuild retries after the caught exception. It is reset to 0 when a
    /// rebuild finishes, and after 100 retries it gives up with an error.
    /// </summary>
    static int RecursionChecker = 0;
    void SetupProfileEntries() { 

        // CreateProfileBtn is reused and never destroyed. The rows are unparented first because
        // Destroy is deferred to the end of the frame, and unparenting takes them off
        // ProfileListRoot at once.
        foreach(GameObject o in m_ProfileObjList) {
            if(o != CreateProfileBtn) {
                o.transform.parent = null;
                Destroy(o);
            }
        }

        m_ProfileObjList.Clear();

        float zDist = 0.0f;

        // The main profile is always row 0 and can't be deleted. It starts selected the first time
        // it is seen.
        GameObject theprofile = Instantiate(ProfileObjectPrefab) as GameObject;

        theprofile.transform.parent = ProfileListRoot.transform;
        theprofile.transform.localPosition = new Vector3(0.0f, 0.0f, zDist);
        theprofile.transform.localScale = Vector3.one;

        theprofile.GetComponent<PROFILEMENUOBJECT>().m_ProfileName = PERSISTANTCONTROL.GetMainPlayerName();
        theprofile.GetComponent<PROFILEMENUOBJECT>().m_ProfileID = PERSISTANTCONTROL.GetMainProfileID();
        theprofile.GetComponent<PROFILEMENUOBJECT>().SetNonDeletable();

        theprofile.GetComponentInChildren<TextMesh>().text = PERSISTANTCONTROL.GetMainPlayerName();
        // Row n gets IDs 100+3n, 101+3n and 102+3n; for example, row 0 gets 100, 101 and 102,
        // which OnButtonPress decodes.
        theprofile.GetComponent<BUTTON3D>().m_ID = 100 + m_ProfileObjList.Count * 3;
        theprofile.transform.FindChild("GUI_X").GetComponent<BUTTON3D>().m_ID = 101 + m_ProfileObjList.Count * 3;
        theprofile.transform.FindChild("GUI_Delete").GetComponent<BUTTON3D>().m_ID = 102 + m_ProfileObjList.Count * 3;

        if(!m_ProfileSelectedList.ContainsKey(PERSISTANTCONTROL.GetMainProfileID())) {
            m_ProfileSelectedList[PERSISTANTCONTROL.GetMainProfileID()] = true;
        }

        theprofile.GetComponent<PROFILEMENUOBJECT>().SetState(m_ProfileSelectedList[PERSISTANTCONTROL.GetMainProfileID()] ? PROFILEMENUOBJECT.STATE.SELECTED : PROFILEMENUOBJECT.STATE.UNSELECTED);


        m_ProfileObjList.Add(theprofile);

        zDist += DistanceBetweenItems;


        for(bool more = LADATABASE.ProfileIteratorSetFirst(); more == true; more = LADATABASE.ProfileIteratorSetNext()) {
            // The main profile is skipped here because it is already row 0.
            if(LADATABASE.ProfileIteratorGetID() != PERSISTANTCONTROL.GetMainProfileID()) {
                theprofile = Instantiate(ProfileObjectPrefab) as GameObject;
                theprofile.transform.parent = ProfileListRoot.transform;
                theprofile.transform.localPosition = new Vector3(0.0f, 0.0f, zDist);
                theprofile.transform.localScale = Vector3.one;

                theprofile.GetComponent<PROFILEMENUOBJECT>().m_ProfileName = LADATABASE.ProfileIteratorGetName();
                theprofile.GetComponent<PROFILEMENUOBJECT>().m_ProfileID = LADATABASE.ProfileIteratorGetID();

                theprofile.GetComponentInChildren<TextMesh>().text = LADATABASE.ProfileIteratorGetName();
                theprofile.GetComponent<BUTTON3D>().m_ID = 100 + m_ProfileObjList.Count * 3;
                theprofile.transform.FindChild("GUI_X").GetComponent<BUTTON3D>().m_ID = 101 + m_ProfileObjList.Count * 3;
                theprofile.transform.FindChild("GUI_Delete").GetComponent<BUTTON3D>().m_ID = 102 + m_ProfileObjList.Count * 3;

                if(!m_ProfileSelectedList.ContainsKey(LADATABASE.ProfileIteratorGetID())) {
                    m_ProfileSelectedList[LADATABASE.ProfileIteratorGetID()] = false;
                }

                theprofile.GetComponent<PROFILEMENUOBJECT>().SetState(m_ProfileSelectedList[LADATABASE.ProfileIteratorGetID()] ? PROFILEMENUOBJECT.STATE.SELECTED : PROFILEMENUOBJECT.STATE.UNSELECTED);

                try { 
                    m_ProfileObjList.Add(theprofile);

                }
                catch(System.ArrayTypeMismatchException e) { //something went wrong, reinit the list
                    Debug.LogWarning("Caught ArrayTypeMismatchException!! " + e.Message);
                    Debug.LogWarning("Was currently making object for profile " + LADATABASE.ProfileIteratorGetName());

                    // DestroyImmediate removes the rows at once so the recursive rebuild starts
                    // from an empty list root.
                    PROFILEMENUOBJECT[] childobjs = ProfileListRoot.transform.GetComponentsInChildren<PROFILEMENUOBJECT>();

                    foreach(PROFILEMENUOBJECT o in childobjs) {
                        DestroyImmediate(o.gameObject);
                    }

                    m_ProfileObjList = new List<GameObject>();
                    m_ProfileObjList.Clear();

                    ++RecursionChecker;

                    if(RecursionChecker < 100) {
                        SetupProfileEntries();
                    }
                    else {
                        Debug.LogError("ArrayTypeMismatchException Recursed too many times!");
                    }

                    return;
                }

                zDist += DistanceBetweenItems;
            }
        }

        //this is for the button to make a new profile
        CreateProfileBtn.transform.parent = ProfileListRoot.transform;
        // The create button and LastItemMarker go at the position after the last profile row.
        CreateProfileBtn.transform.localPosition = new Vector3(0.0f, 0.0f, zDist);
        CreateProfileBtn.transform.localScale = Vector3.one;
        CreateProfileBtn.GetComponent<BUTTON3D>().m_ID = 50;
        CreateProfileBtn.GetComponent<BUTTON3D>().Reset();
        m_ProfileObjList.Add(CreateProfileBtn);

        LastItemMarker.transform.parent = ProfileListRoot.transform;
        LastItemMarker.transform.localPosition = new Vector3(0.0f, 0.0f, zDist);
        LastItemMarker.transform.localScale = Vector3.one;

        // The button list is refreshed after all rows exist so the callback reaches every new
        // button.
        GetComponent<BUTTONCONTROLLER>().UpdateButtonList();

        GetComponent<BUTTONCONTROLLER>().AddHitCallbackToAllButtons(OnButtonPress);

        // The new rows are masked too.
        DoMasking();

        RecursionChecker = 0;
    }
}
