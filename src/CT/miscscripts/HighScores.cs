/*
 * High-score browser that shows ten levels' best results for one game and difficulty. AnimateIn
 * loads the stored game and difficulty, fills the table and sets the event spinner to that game's
 * position. Button callbacks change the difficulty or step the spinner, then refill the table.
 * Update either eases the spinner toward its target time or, after about a second of being
 * disabled, deactivates the whole hierarchy; AnimateIn reactivates it. The next state in this file
 * is only ever HIGHSCORES.
 */
using UnityEngine;

public class HIGHSCORES : MonoBehaviour
{
	private BUTTON3D m_EasyBtn;
	private BUTTON3D m_MediumBtn;
	private BUTTON3D m_HardBtn;

	private BUTTON3D m_LeftBtn;
	private BUTTON3D m_RightBtn;
	
	/// <summary>
	/// m_fCurrT is the spinner animation time being shown and m_fWantT is the time of the selected
	/// game.
	/// </summary>
	float m_fCurrT, m_fWantT;

	int m_SelOrder;
	GAMETYPE m_SelGame;
	DIFFICULTY m_SelDiff;

	ANIMATIONWRAPPER MenuAnimWrapper;
	ANIMATIONWRAPPER SpinnerAnimWrapper;

	BUTTONCONTROLLER ButtonController;

	FRONTENDCONTROLLER.MenuState m_NextState;

	bool m_bEnable;

	private enum BUTTONS
	{
		DIFF_EASY,
		DIFF_MEDIUM,
		DIFF_HARD,
		DISC_LEFT,
		DISC_RIGHT,
	}

    private void Start()
    {
        ButtonController = transform.FindChild("Buttons").GetComponent<BUTTONCONTROLLER>();
        m_EasyBtn = transform.FindChild("Buttons/Easy").GetComponent<BUTTON3D>();
        m_MediumBtn = transform.FindChild("Buttons/Medium").GetComponent<BUTTON3D>();
        m_HardBtn = transform.FindChild("Buttons/Hard").GetComponent<BUTTON3D>();

        m_LeftBtn = transform.FindChild("Buttons/Spinner/slider_l").GetComponent<BUTTON3D>();
        m_RightBtn = transform.FindChild("Buttons/Spinner/slider_r").GetComponent<BUTTON3D>();

        // All five buttons share one callback, which tells them apart by the m_ID values set
        // below.
        m_EasyBtn.AddHitCallback(new BUTTON3D.BTNID_CALLBACK(this.OnButtonDown));
        m_MediumBtn.AddHitCallback(new BUTTON3D.BTNID_CALLBACK(this.OnButtonDown));
        m_HardBtn.AddHitCallback(new BUTTON3D.BTNID_CALLBACK(this.OnButtonDown));
        m_LeftBtn.AddHitCallback(new BUTTON3D.BTNID_CALLBACK(this.OnButtonDown));
        m_RightBtn.AddHitCallback(new BUTTON3D.BTNID_CALLBACK(this.OnButtonDown));

        m_EasyBtn.m_ID = (int)BUTTONS.DIFF_EASY;
        m_MediumBtn.m_ID = (int)BUTTONS.DIFF_MEDIUM;
        m_HardBtn.m_ID = (int)BUTTONS.DIFF_HARD;
        m_LeftBtn.m_ID = (int)BUTTONS.DISC_LEFT;
        m_RightBtn.m_ID = (int)BUTTONS.DISC_RIGHT;

        SpinnerAnimWrapper = transform.FindChild("hs_EventSpinner/spinner6").GetComponent<ANIMATIONWRAPPER>();
        MenuAnimWrapper = this.GetComponent<ANIMATIONWRAPPER>();
        MenuAnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.ClampForever);
        // The intro is started and paused at once, which leaves the menu in its pre-entry pose
        // until AnimateIn.
        MenuAnimWrapper.Pause();
		m_NextState = FRONTENDCONTROLLER.MenuState.HIGHSCORES;
		m_bEnable = false;
    }
	
	float tDisabled = 0;
	private bool  bRendering = true;
	private void Update () 
	{	
		if(!m_bEnable)
		{
			// After one second of accumulated time while disabled, the hierarchy is deactivated
			// once; bRendering stops this from repeating. Update no longer runs after that, until
			// AnimateIn reactivates the object.
			if(tDisabled < 1 )
			{
				tDisabled += Time.deltaTime;	
			}
			else
			if(bRendering)
			{
				bRendering = false;
				gameObject.SetActiveRecursively(false);
			}
			return;
		}
		
		// The eased time is applied and the animation paused each time, so the spinner shows a
		// fixed pose instead of playing on.
		m_fCurrT = EVENTSELECTOR.AnimateAnimationPosition(m_fCurrT, m_fWantT, Time.deltaTime);
		SpinnerAnimWrapper.SetCurrentAnimationTime(m_fCurrT);
		SpinnerAnimWrapper.Pause();
	}
	
    public void AnimateIn ()
    {
		m_bEnable = true;
		tDisabled = 0;
		if(!bRendering)
		{
			bRendering = true;
			gameObject.SetActiveRecursively(true);
		}
        m_SelGame = PERSISTANTCONTROL.GetGame();
        m_SelDiff = PERSISTANTCONTROL.GetGameDifficulty();
        m_SelOrder = EVENTSELECTOR.GetOrderFromGameType(m_SelGame);
        SetScoreDetails(m_SelGame, m_SelDiff);

        m_fCurrT = EVENTSELECTOR.GetAnimPosFromGameType(m_SelGame);
        // Starting with target equal to current means the spinner does not spin on entry.
        m_fWantT = m_fCurrT;

        SpinnerAnimWrapper.PlayNow(EVENTSELECTOR.GetSpinnerAnimation(), WrapMode.Loop);
        SpinnerAnimWrapper.SetCurrentAnimationTime(m_fCurrT);
        SpinnerAnimWrapper.Pause();

		m_NextState = FRONTENDCONTROLLER.MenuState.HIGHSCORES;
        MenuAnimWrapper.PlayNow("MenuItem_Transition_in", WrapMode.ClampForever);

		PERFORMERSELECTION.SelectPerformer(PERFORMERTYPE.RINGMASTER);
    }
	
	public void AnimateOut()
	{
		m_bEnable = false;
        MenuAnimWrapper.PlayNow("MenuItem_Transition_out", WrapMode.ClampForever);
	}

	private void OnButtonDown(int ID)
	{
		switch((BUTTONS)ID)
		{
			case BUTTONS.DIFF_EASY:
				m_SelDiff = DIFFICULTY.EASY;
				break;
			case BUTTONS.DIFF_MEDIUM:
				m_SelDiff = DIFFICULTY.MEDIUM;
				break;
			case BUTTONS.DIFF_HARD:
				m_SelDiff = DIFFICULTY.HARD;
				break;
			case BUTTONS.DISC_LEFT:
				// A step is taken only when the spinner is within 30% of the animation length of
				// its target. For example, with length 10 a gap of 2 accepts the press and a gap
				// of 4 ignores it.
				if(Mathf.Abs(m_fCurrT-MYMATH.UnWrapNum(m_fWantT, m_fCurrT, SpinnerAnimWrapper.GetCurrentAnimationLength()))<SpinnerAnimWrapper.GetCurrentAnimationLength()*0.3f)
				{
					m_SelOrder++;
				}
				break;
			case BUTTONS.DISC_RIGHT:
				if(Mathf.Abs(m_fCurrT-MYMATH.UnWrapNum(m_fWantT, m_fCurrT, SpinnerAnimWrapper.GetCurrentAnimationLength()))<SpinnerAnimWrapper.GetCurrentAnimationLength()*0.3f)
				{
					m_SelOrder--;
				}
				break;
		}
        // Every button, difficulty included, passes through here, so each press remaps the game,
        // retargets the spinner, refills all ten rows and plays the select sound.
        m_SelOrder = MYMATH.MODneg(m_SelOrder, EVENTSELECTOR.GetGameCount());
        m_SelGame = EVENTSELECTOR.GetGameTypeFromOrder(m_SelOrder);
		m_fWantT = EVENTSELECTOR.GetAnimPosFromGameType(m_SelGame);

		SetScoreDetails(m_SelGame, m_SelDiff);

		AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.FE_SELECT);
	}

	private void SetScoreDetails(GAMETYPE game, DIFFICULTY diff)
	{
		string strGame = TYPELOOKUP.GameNameString(game);
		string sz;
		GAMERESULT res = LADATABASE.AllocGameResult(game);
		res.Game = game;
		res.Difficulty = diff;
		// Levels 1 to 10 go into rows hs_01 through hs_10; n < 10 adds a leading zero, so 3
		// becomes "03" and 10 stays "10".
		for(int n=1; n<11; n++)
		{
			sz = (n<10?"0":string.Empty) + n;
			res.Level = n;
			// One GAMERESULT is reused; only Level changes, and its Rating and TotalScore are read
			// right after this call.
			PERSISTANTCONTROL.GetHighestGameScore(res);
			transform.FindChild("Text/hs_" + sz + "/name").GetComponent<TextMesh>().text = strGame + " Level " + sz;
			transform.FindChild("Text/hs_" + sz + "/rating").GetComponent<HIGHSCORERATING>().SetRating(res.Rating);
			// The score is clamped to between 0 and int.MaxValue as a float before display, so a
			// negative total shows as 0.
			transform.FindChild("Text/hs_" + sz + "/score").GetComponent<TextMesh>().text = Mathf.Clamp((float)res.TotalScore,0f,(float)int.MaxValue).ToString();
		}
	}
	
	public void OnTap(Vector2 pos)
	{
		ButtonController.OnTouchTap(pos);
	}

	public FRONTENDCONTROLLER.MenuState GetNextState()
	{
		return(m_NextState);
	}
}
