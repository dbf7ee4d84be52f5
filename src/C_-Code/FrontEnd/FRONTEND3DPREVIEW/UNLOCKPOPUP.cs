/*
 * Runs an unlock or achievement popup built from a backdrop, one poster per game, one star per
 * difficulty, ten level cards and two text lines. Start caches these children and gives them
 * render queues 3010 to 3013: backdrop, then posters, then stars and cards, then text. It also
 * hides every renderer. SetupMessage stores what to show and sets the text. Update waits for the
 * ANIMATIONWRAPPER to be ready, enables the matching pieces once it is syncable, and turns
 * AnimateIn and AnimateOut requests into the in or out clip. After the out clip it destroys the
 * object.
 */
using UnityEngine;

public class UNLOCKPOPUP : MonoBehaviour
{
    private GameObject[] m_Posters = new GameObject[(int)GAMETYPE.GAME_NUMGAMES];
    private GameObject[] m_DiffStars = new GameObject[(int)DIFFICULTY.NUM_DIFFICULTIES];
    private GameObject[] m_LevelCards = new GameObject[10];

    private TextMesh m_TextMesh1;
    private TextMesh m_TextMesh2;
    private GameObject m_BackDrop;

    private ANIMATIONWRAPPER AnimWrapperINOUT;

    private bool m_bDestroy;
    private bool m_bNeedDisplay;
    private bool m_bInGame;

    private bool m_bAnimateIn, m_bAnimateOut;

    private GAMETYPE m_Game;
    private DIFFICULTY m_Diff;
    private int m_Level;
    private bool m_bInited;

	// Use this for initialization
	void Start () 
    {
        // Guards against running twice, because SetupMessage calls Start itself when the popup is
        // not yet initialised.
        if (m_bInited)
            return;

        m_Posters[0] = transform.FindChild("Posters/Achievement_Poster_KnifeThrow").gameObject;
        m_Posters[1] = transform.FindChild("Posters/Achievement_Poster_PlateSpinner").gameObject;
        m_Posters[2] = transform.FindChild("Posters/Achievement_Poster_StuntHighDive").gameObject;
        m_Posters[3] = transform.FindChild("Posters/Achievement_Poster_Juggling").gameObject;
        m_Posters[4] = transform.FindChild("Posters/Achievement_Poster_TeeterBoard").gameObject;
        m_Posters[5] = transform.FindChild("Posters/Achievement_Poster_Trapeze").gameObject;
        m_Posters[6] = transform.FindChild("Posters/Achievement_Poster_ClowningAround").gameObject;
        m_Posters[7] = transform.FindChild("Posters/Achievement_Poster_BalloonAnimals").gameObject;
        m_Posters[8] = transform.FindChild("Posters/Achievement_Poster_TigerTraining").gameObject;
        m_Posters[9] = transform.FindChild("Posters/Achievement_Poster_RollingGlobe").gameObject;

        m_DiffStars[0] = transform.FindChild("Stars/Achievement_Bronze").gameObject;
        m_DiffStars[1] = transform.FindChild("Stars/Achievement_Silver").gameObject;
        m_DiffStars[2] = transform.FindChild("Stars/Achievement_Gold").gameObject;

        string temp = "Levels/Achievement_Level";

		// Child names carry a two-digit suffix, so i = 1 finds Achievement_Level01, and card i - 1
		// stands for level i.
		for (int i = 1;i < 11; ++i)
		{
			m_LevelCards[i - 1] = transform.FindChild(temp + i.ToString("00")).gameObject;
		}

        m_TextMesh1 = transform.FindChild("Text/Achievement_Text1").GetComponent<TextMesh>();
        m_TextMesh2 = transform.FindChild("Text/Achievement_Text2").GetComponent<TextMesh>();
        m_BackDrop = transform.FindChild("Achievement_Popup").gameObject;

        m_BackDrop.renderer.material.renderQueue = 3010;

        foreach(GameObject g in m_Posters)
        {
            g.renderer.material.renderQueue = 3011;
        }

        foreach (GameObject g in m_DiffStars)
        {
            g.renderer.material.renderQueue = 3012;
        }

        foreach (GameObject g in m_LevelCards)
        {
            g.renderer.material.renderQueue = 3012;
        }

        m_TextMesh1.renderer.material.renderQueue = 3013;
        m_TextMesh2.renderer.material.renderQueue = 3013;

        AnimWrapperINOUT = GetComponent<ANIMATIONWRAPPER>();
        m_bDestroy = false;
        m_bInited = true;

        // Everything starts hidden; renderers come back on only in SetupDisplay.
        Renderer[] renders = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renders)
        {
            r.enabled = false;
        }
	}

	// Update is called once per frame
	void Update ()
    {
        if (!IsReady())
            return;

        if (m_bDestroy)
        {   
            // Once the out clip has been requested, destruction waits until the wrapper reports it
            // is no longer syncable.
            if(!AnimWrapperINOUT.IsSyncable())
            {
                Destroy(gameObject);
            }
        }

        if (m_bNeedDisplay)
        {
            if (AnimWrapperINOUT.IsSyncable())
            {
                SetupDisplay();
            }
        }

        if(m_bAnimateIn)
        {
            m_bAnimateIn = false;
            // The in-game flag is sampled when animating in and reused for the out clip, so both
            // clips use the same style.
            m_bInGame = PERSISTANTCONTROL.m_InGameNow;
            AnimWrapperINOUT.PlayNow(m_bInGame ? 
                "Achievements_Popup_in" : "Achievements_Popup_Slide_in", WrapMode.Once);
        }

        if(m_bAnimateOut)
        {
            m_bAnimateOut = false;
            AnimWrapperINOUT.PlayNow(m_bInGame ? 
                "Achievements_Popup_out" : "Achievements_Popup_Slide_out", WrapMode.Once);
            m_bDestroy = true;
        }
	}

	/// <summary>
	/// The cached text meshes must exist before the title and message are set, hence the Start call
	/// when not initialised.
	/// </summary>
	private void SetupMessage(GAMETYPE game, DIFFICULTY diff, int Level, ACHIEVEMENTTYPE achvmnt, string title, string message)
    {
        if (!m_bInited)
        {
            Start();
        }

        m_bNeedDisplay = true;
        m_Game = game;
        m_Diff = diff; 
        m_Level = Level;
        m_TextMesh1.text = title;
        m_TextMesh2.text = message;
    }

    public void SetupMessage(GAMETYPE game, DIFFICULTY diff, string title, string message)
    {
        // A level of -1 matches no card, so no level card is shown.
        SetupMessage(game, diff, -1, ACHIEVEMENTTYPE.ACHVMNT_NUMACHIEVEMENTS, title, message);
    }

    public void SetupMessage(GAMETYPE game, DIFFICULTY diff , int Level, string title, string message)
    {
        SetupMessage(game, diff, Level, ACHIEVEMENTTYPE.ACHVMNT_NUMACHIEVEMENTS, title, message);
    }

    public void SetupMessage(ACHIEVEMENTTYPE achvmnt, string title, string message)
    {
        // GAME_NUMGAMES and NUM_DIFFICULTIES match no poster or star, so only the backdrop and
        // text appear.
        SetupMessage(GAMETYPE.GAME_NUMGAMES, DIFFICULTY.NUM_DIFFICULTIES, -1, achvmnt, title, message);
    }

    private void SetupDisplay()
    {          
        for (GAMETYPE i = GAMETYPE.GAME_KNIFETHROW; i < GAMETYPE.GAME_NUMGAMES; ++i)
		{
			// Only the entry equal to the stored game, difficulty or level is enabled; every other
			// entry is explicitly disabled.
			m_Posters[(int)i].renderer.enabled = i == m_Game;
        }

        for (DIFFICULTY i = DIFFICULTY.EASY; i < DIFFICULTY.NUM_DIFFICULTIES; ++i)
		{
			m_DiffStars[(int)i].renderer.enabled = i == m_Diff;
		}

        for (int i = 0; i < 10; ++i)
		{
			m_LevelCards[i].renderer.enabled = ((i+1) == m_Level);
		}

        m_TextMesh1.renderer.enabled = true;
        m_TextMesh2.renderer.enabled = true;
        m_BackDrop.renderer.enabled = true;
        // Cleared so the layout is applied once per SetupMessage.
        m_bNeedDisplay = false;
    }

    private bool IsReady()
    {
        return AnimWrapperINOUT.AnimationWrapperReady;
    }

    public void AnimateIn()
    {
        m_bAnimateIn = true;
    }

    public void AnimateOut()
    {
        m_bAnimateOut = true;
    }
}
