/*
 * Runs the level-select menu. Start binds ten level cards and a tutorial button to a single hit
 * callback, and the ID of the tapped button decides what gets loaded. A caller shows and hides the
 * menu with AnimateIn and AnimateOut, polls GetNextState, and forwards taps through OnTap to the
 * BUTTONCONTROLLER. After AnimateOut, Update keeps the object alive for one second so the out
 * transition can play, then deactivates the whole hierarchy. AnimateIn reactivates it and
 * refreshes ratings, unlock state and the performer.
 */
using UnityEngine;

public class LEVELSELECT : MonoBehaviour {
    public BUTTON3D[] m_LevelBtns;
    public LEVELCARD[] m_LevelCards;

    private FRONTENDCONTROLLER.MenuState m_NextState = FRONTENDCONTROLLER.MenuState.LEVELSELECT;

    private ANIMATIONWRAPPER AnimWrapper;
    private bool m_bEnable;
    private bool bRendering = true;
    private float tDisabled;
    private bool m_bskip;

    private BUTTONCONTROLLER m_ButtonController;

    public static bool bStart_AI_Looping = false;
    /// <summary>
    /// Starts at -85. Picking a level (never the tutorial) overwrites it with that level's ID and
    /// sets bStart_AI_Looping.
    /// </summary>
    public static int iAI_LevelCounter = -85;

    void Start () {
        m_LevelBtns = new BUTTON3D[10];
        m_LevelCards = new LEVELCARD[10];

        GameObject it;
        string s = "cont_LevelCard";

        // Cards 1 to 9 are named with a leading zero ("cont_LevelCard01" to "09"), so card 10 is
        // looked up separately below. Button ID i lands in slot i-1; for example,
        // "cont_LevelCard03" gets ID 3 in slot 2.
        for(int i = 1; i < 10; ++i) {
            it = transform.FindChild(s + "0" + i).gameObject;

            m_LevelCards[i-1] = it.GetComponent<LEVELCARD>();
            m_LevelBtns[i-1] = it.GetComponent<BUTTON3D>();
            m_LevelBtns[i-1].m_ID = i;
            m_LevelBtns[i-1].AddHitCallback(OnButtonDown);
        }

        it = transform.FindChild(s + "10").gameObject;

        m_LevelCards[9] = it.GetComponent<LEVELCARD>();
        m_LevelBtns[9] = it.GetComponent<BUTTON3D>();
        m_LevelBtns[9].m_ID = 10;
        m_LevelBtns[9].AddHitCallback(OnButtonDown);

        it = transform.FindChild("cont_Tutorial").gameObject;
        // 10000 lies outside the level IDs 1 to 10, so OnButtonDown can tell the tutorial apart by
        // this value.
        it.GetComponent<BUTTON3D>().m_ID = 10000; //tutorial
        it.GetComponent<BUTTON3D>().AddHitCallback(OnButtonDown);

        m_ButtonController = transform.GetComponent<BUTTONCONTROLLER>();

        AnimWrapper = GetComponent<ANIMATIONWRAPPER>();
        m_bEnable = false;

        // Playing and then pausing holds the menu on the in transition's first frame until
        // AnimateIn plays it.
        AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);
        AnimWrapper.Pause();

        m_NextState = FRONTENDCONTROLLER.MenuState.LEVELSELECT;
    }
	
	void Update () {
        // tDisabled only grows while disabled and is reset by AnimateIn, so deactivation comes
        // about one second after AnimateOut.
        if (!m_bEnable) { //if disabled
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

    void OnButtonDown(int ID) {
        AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.FE_SELECT);
        string strLoading = string.Empty;

        //if profile mode data isn't loaded then set it up for the first profile
        if(!PERSISTANTCONTROL.IsSinglePlayer()) {
            PERSISTANTCONTROL.SetupForFirstMultiplayerProfile();
        }
        
        if(ID == 10000)//this is the tutorial ID
        {
            strLoading = "Loading Tutorial";
            PERSISTANTCONTROL.SetSeenInstructions(true);
        }
        else {
            // The non-tutorial path also sets up the static AI fields. The tutorial path gets a
            // loading caption, while levels load with strLoading left as string.Empty.
            iAI_LevelCounter = ID;
            bStart_AI_Looping = true;
        }
        // The raw ID is stored as the game level, so the tutorial is set as level 10000.
        PERSISTANTCONTROL.SetGameLevel(ID);
        PERSISTANTCONTROL.LoadGameStartScene(strLoading);
    }

    public void AnimateIn() {
        m_bskip = false;
        m_bEnable = true;
        tDisabled = 0.0f;
        // The object must be active again before SetupLevelRatings and the unlock pass touch its
        // children.
        if(!bRendering) {
            bRendering = true;
            gameObject.SetActiveRecursively(true);
        }

        SetupLevelRatings();

        LOCKABLEITEMROOT lockableRoot;

        // Checks children first and then this object. Unlock state is applied only if a
        // LOCKABLEITEMROOT is found.
        if((lockableRoot = GetComponentInChildren<LOCKABLEITEMROOT>()) != null
         || (lockableRoot = GetComponent<LOCKABLEITEMROOT>()) != null) {
            lockableRoot.ApplyUnlockState();
        }

        m_NextState = FRONTENDCONTROLLER.MenuState.LEVELSELECT;
        AnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.Once);

        // The performer shown follows the currently selected game.
        PERFORMERSELECTION.SelectPerformer(PERSISTANTCONTROL.GetGame());
        PERFORMERSELECTION.QueuePerformerIdle(false);
    }

    public void AnimateOut() {
        m_bEnable = false;
        AnimWrapper.PlayNow("MenuItem_Transition_out", WrapMode.Once);

        StopAllCoroutines();
    }

    public void OnTap(Vector2 pos) {
        m_ButtonController.OnTouchTap(pos);
    }

    public FRONTENDCONTROLLER.MenuState GetNextState() {
        return m_NextState;
    }

    void SetupLevelRatings() {
        // Card slot i-1 gets the highest rating stored for level i, for levels 1 to 10.
        for(int i = 1; i < 11; ++i) {
            m_LevelCards[i-1].SetRating(PERSISTANTCONTROL.GetHighestCurrentGameRating(i));
        }
    }
}
