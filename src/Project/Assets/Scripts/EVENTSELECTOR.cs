/*
 * Drives a rotating event spinner in the front end, in which each of six game types sits at a
 * fixed time in a looping spin animation that is paused and scrubbed by hand. Arrow presses from
 * OnButtonDown move a wanted selection index, and each Update converts that index to a target
 * animation time and eases the current time toward it along the shorter way round the loop. Update
 * enables the game's accept button only once the spinner has reached the target and that game is
 * unlocked. Start must run before AnimateIn, and the static helpers read the most recently started
 * instance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class EVENTSELECTOR : MonoBehaviour
{
    /// <summary>
    /// Evaluated at the wrapped distance between the current and target spin times; the result
    /// multiplies Time.deltaTime, so the turning speed depends on how far the spinner still has to
    /// go.
    /// </summary>
    public AnimationCurve               SpeedRamp;

    // Collection for hub and spoke
    public GameObject                   SpinnerRoot;
    private ANIMATIONWRAPPER            SpinnerRootWrapper;

    // Spinning item
    private GameObject                  Spinner;
    private ANIMATIONWRAPPER            SpinnerWrapper;

    // Arrows
    public BUTTON3D                     LeftButton;
    public BUTTON3D                     RightButton;
    private BUTTON3D                    AcceptButton;

    // BUTTONSTUFF
    private BUTTONCONTROLLER 	        m_ButtonController;
    /// <summary>
    /// Returned by GetNextState; Start and AnimateIn set it to DISCIPLINESELECT, and only an ACCEPT
    /// press changes it, to StateFollowingMe.
    /// </summary>
    private FRONTENDCONTROLLER.MenuState	m_NextState = FRONTENDCONTROLLER.MenuState.DISCIPLINESELECT;
    public FRONTENDCONTROLLER.MenuState StateFollowingMe;

    /// <summary>
    /// Spinner order of the game types; LEFT and RIGHT step the wanted index through this list.
    /// </summary>
    private List<GAMETYPE> GameTypeOrder = new List<GAMETYPE>();

    /// <summary>
    /// Time in the spin animation at which each game type faces front, filled in by
    /// SetupDictionariesTrialGame.
    /// </summary>
    private Dictionary<GAMETYPE, float> GameTypeSpinPos     = new Dictionary<GAMETYPE, float>();
    private Dictionary<GAMETYPE, BUTTON3D> GameTypeButtons  = new Dictionary<GAMETYPE, BUTTON3D>();

    private int                         m_iCurrentSelection;
    /// <summary>
    /// After a LEFT or RIGHT press this can lie outside 0..Count-1 until the next Update passes it
    /// through MYMATH.MODneg and copies it into m_iCurrentSelection.
    /// </summary>
    private int                         m_iWantSelection;

    private float                       m_fCurrentAnimT;
    private float                       m_fWantAnimT;

    public string                       UpAnimation;
    public string                       DownAnimation;
    public string                       SpinAnimation;

	private bool						m_bEnable;
	/// <summary>
	/// Seconds spent disabled; once it reaches one second, Update deactivates the whole object.
	/// </summary>
	private float						tDisabled;
	private bool						bRendering = true;

	public GAMETYPE GetSelection()
    {
        return GameTypeOrder[m_iCurrentSelection];
    }

    private static EVENTSELECTOR sm_EventSelector = null;

    // Use this for initialization
    void Start()
    {
        // Set first so the static helpers below find this instance.
        sm_EventSelector = this;

		LeftButton.m_ID = (int)BUTTONS.LEFT;
		RightButton.m_ID = (int)BUTTONS.RIGHT;
		LeftButton.AddHitCallback(OnButtonDown);
        RightButton.AddHitCallback(OnButtonDown);

		m_iWantSelection = 0;

        // SetupDictionariesTrialGame looks up the game buttons under this same child path, so the
        // hierarchy must contain both.
        Spinner = transform.FindChild("cont_Spinner/gui_EventSpinner6").gameObject;
        SetupDictionariesTrialGame();

        SpinnerRootWrapper = SpinnerRoot.GetComponent<ANIMATIONWRAPPER>();
        SpinnerWrapper = Spinner.GetComponent<ANIMATIONWRAPPER>();

        m_NextState = FRONTENDCONTROLLER.MenuState.DISCIPLINESELECT;

        SpinnerRootWrapper.PlayNow(UpAnimation, WrapMode.Once);
        SpinnerWrapper.PlayNow(SpinAnimation, WrapMode.Loop);
		// Read right after PlayNow of SpinAnimation, so the static AnimateAnimationPosition works
		// with the spin loop's length.
		SpinnerAnimLength = SpinnerWrapper.GetCurrentAnimationLength();

		// The persisted game must be one of the six spinner types; for any other value the
		// dictionary lookups throw KeyNotFoundException.
		GAMETYPE event_wanted = PERSISTANTCONTROL.GetGame();
        SpinnerWrapper.SetCurrentAnimationTime(GameTypeSpinPos[event_wanted]);
        m_iCurrentSelection = GameTypeOrder.IndexOf(event_wanted);
        m_iWantSelection = GameTypeOrder.IndexOf(event_wanted);
        m_fWantAnimT = GameTypeSpinPos[GameTypeOrder[m_iWantSelection]];
        m_fCurrentAnimT = GameTypeSpinPos[GameTypeOrder[m_iCurrentSelection]];

		// Force off and make selectable - Animate In sequence completes animations
		SpinnerRootWrapper.Pause();
        SpinnerWrapper.Pause();

        // Button Control
        m_ButtonController = transform.GetComponent<BUTTONCONTROLLER>();

		// The selector stays inert until AnimateIn; until then Update only counts tDisabled and
		// hides the object after one second.
		m_bEnable = false;
	}
	
	public void AnimateIn()
    {
		m_bEnable = true;

		// A null AcceptButton makes the next Update disable every game button before it picks the
		// target's button again.
		AcceptButton = null;

		tDisabled = 0f;
		if (!bRendering)
		{
			bRendering = true;
			gameObject.SetActiveRecursively(true);
		}

        // Update the lock/unlock states
        // If this selector has a root or is in a root
        LOCKABLEITEMROOT ir = gameObject.GetComponentInChildren<LOCKABLEITEMROOT>();
        if (ir != null || 
            (ir = gameObject.GetComponent<LOCKABLEITEMROOT>()) != null)
        {
            ir.ApplyUnlockState();
        }

        PLAYVID_GAME_BUTTON[] vidButtons = gameObject.GetComponentsInChildren<PLAYVID_GAME_BUTTON>();
		foreach (PLAYVID_GAME_BUTTON pvgb in vidButtons)
		{
			pvgb.ApplyActiveState();
		}

        GAMETYPE current = PERSISTANTCONTROL.GetGame();

        m_NextState = FRONTENDCONTROLLER.MenuState.DISCIPLINESELECT;

        SpinnerRootWrapper.PlayNow(UpAnimation, WrapMode.Once);
        SpinnerWrapper.PlayNow(SpinAnimation, WrapMode.Loop);

        SpinnerWrapper.SetCurrentAnimationTime(GameTypeSpinPos[current]);
        m_iCurrentSelection = GameTypeOrder.IndexOf(current);
        m_iWantSelection = GameTypeOrder.IndexOf(current);
        m_fWantAnimT = GameTypeSpinPos[GameTypeOrder[m_iWantSelection]];
        m_fCurrentAnimT = GameTypeSpinPos[GameTypeOrder[m_iCurrentSelection]];

        // Also tells PERFORMERSELECTION which game is now in front, so the performer matches the
        // spinner.
        PERFORMERSELECTION.SelectPerformer(GameTypeOrder[MYMATH.MODneg(m_iWantSelection, GameTypeOrder.Count)]);
        PERFORMERSELECTION.QueuePerformerIdle(false);
	}

	public void AnimateOut()
    {
		// Update then waits one second, letting DownAnimation play, before it deactivates the
		// object.
		m_bEnable = false;

		SpinnerRootWrapper.PlayNow(DownAnimation, WrapMode.Once);
	}

    // Update is called once per frame
	void Update()
	{
		if (!m_bEnable)
		{
			if (tDisabled < 1.0f)
			{
				tDisabled += Time.deltaTime;
			}
			else if (bRendering)
			{
				bRendering = false;
				// Once inactive, the object gets no more Update calls until AnimateIn reactivates
				// it.
				gameObject.SetActiveRecursively(false);
			}
			return;
		}

		// A pending arrow press is committed here: the index is normalised, and the target time
		// follows the new game.
		if (m_iCurrentSelection != m_iWantSelection)
        {
            m_iWantSelection = MYMATH.MODneg(m_iWantSelection, GameTypeOrder.Count);
            m_fWantAnimT = GameTypeSpinPos[GameTypeOrder[m_iWantSelection]];
            m_iCurrentSelection = m_iWantSelection;

            AcceptButton = null;
        }

        if (AcceptButton == null)
        {
            // Disable all buttons
            foreach (KeyValuePair<GAMETYPE, BUTTON3D> pair in GameTypeButtons)
            {
                pair.Value.m_bEnabled = false;
            }
            
            // Set current target to enabled
            AcceptButton = GameTypeButtons[GameTypeOrder[m_iWantSelection]];
        }
        else
        {
            // Equality is exact, so the button stays disabled while the spinner is still turning
            // and becomes active only once MoveTowardsWrapped has landed on the target time.
            if (AcceptButton.GetComponent<LOCKABLEITEM>().m_Unlocked && m_fWantAnimT == m_fCurrentAnimT)
                AcceptButton.m_bEnabled = true;
            else
                AcceptButton.m_bEnabled = false;
        }

        // Shorter distance round the loop: with a loop of 3.0, current 0.2 and target 2.6, the raw
        // gap 2.4 exceeds 1.5, so 0.6 is used.
        float Displacement = Mathf.Abs(m_fCurrentAnimT - m_fWantAnimT);
        if (Displacement > SpinnerWrapper.GetCurrentAnimationLength() * 0.5f)
        {
            Displacement = SpinnerWrapper.GetCurrentAnimationLength() - Displacement;
        }


        m_fCurrentAnimT = MYMATH.MoveTowardsWrapped(m_fCurrentAnimT, m_fWantAnimT, SpinnerWrapper.GetCurrentAnimationLength(), Time.deltaTime * SpeedRamp.Evaluate(Displacement));
        SpinnerWrapper.SetCurrentAnimationTime(m_fCurrentAnimT);
        // Pausing after each manual set keeps the animation from playing on by itself; the spinner
        // shows only m_fCurrentAnimT.
        SpinnerWrapper.Pause();
	}

    private enum BUTTONS
    {
        LEFT,
        RIGHT,
        ACCEPT,
    }

    /// <summary>
    /// Shared by the arrow buttons and the six game buttons, which all carry the ACCEPT id.
    /// </summary>
    private void OnButtonDown(int ID)
    {
        switch ((BUTTONS)ID)
        {
            case BUTTONS.LEFT:
                {
                    // An arrow press counts only while the spinner is within 30% of the loop
                    // length of its target; with a loop of 3.0 it must be within 0.9, so taps made
                    // during a long turn are dropped.
                    if (Mathf.Abs(m_fCurrentAnimT - MYMATH.UnWrapNum(m_fWantAnimT, m_fCurrentAnimT, SpinnerWrapper.GetCurrentAnimationLength()))
                        < SpinnerWrapper.GetCurrentAnimationLength() * 0.3f)
                    {
                        --m_iWantSelection;
                    }
                }
                break;

            case BUTTONS.RIGHT:
                {
                    if (Mathf.Abs(m_fCurrentAnimT - MYMATH.UnWrapNum(m_fWantAnimT, m_fCurrentAnimT, SpinnerWrapper.GetCurrentAnimationLength()))
                        < SpinnerWrapper.GetCurrentAnimationLength() * 0.3f)
                    {
                        ++m_iWantSelection;
                    }
                }
                break;

            case BUTTONS.ACCEPT:
                {
                    PERSISTANTCONTROL.SetGame(GetSelection());
                    m_NextState = StateFollowingMe;
                }
                break;

        }
        // Runs for every press, even an arrow press that was dropped, and persists the game under
        // the wanted index.
        AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.FE_SELECT);
		GAMETYPE oneWanted = GameTypeOrder[MYMATH.MODneg(m_iWantSelection, GameTypeOrder.Count)];
		PERFORMERSELECTION.SelectPerformer(oneWanted);
		PERSISTANTCONTROL.SetGame(oneWanted);
    }

    public void OnTap(Vector2 pos)
    {
        m_ButtonController.OnTouchTap(pos);
    }

	public FRONTENDCONTROLLER.MenuState GetNextState()
	{
		return m_NextState;
	}

    private void SetupDictionariesTrialGame()
    {
        // Only GameTypeOrder is cleared; the dictionaries use Add, so a second call would throw on
        // duplicate keys, and only Start calls this method.
        GameTypeOrder.Clear();
        
        // Setup order
		GAMETYPE[] gameOrder = new GAMETYPE[6]
		{ 
			GAMETYPE.GAME_CLOWNINGAROUND, 
			GAMETYPE.GAME_JUGGLING, 
			GAMETYPE.GAME_PLATESPIN, 
			GAMETYPE.GAME_KNIFETHROW, 
			GAMETYPE.GAME_HIGHDIVE, 
			GAMETYPE.GAME_TIGERTRAINING 
		};
        
        int gameCount = 1;
        foreach (GAMETYPE game in gameOrder)
        {
            GameTypeOrder.Add(game);

            // Setup button dictionary
            GameTypeButtons.Add(game, transform.FindChild("cont_Spinner/gui_EventSpinner6/Game_0" + gameCount.ToString()).GetComponent<BUTTON3D>());
			
            ++gameCount;
        }

        // Setup new values
        GameTypeSpinPos.Add(gameOrder[0], 26 * 1 / 60.0f);
        GameTypeSpinPos.Add(gameOrder[1], 56 * 1 / 60.0f);
        GameTypeSpinPos.Add(gameOrder[2], 88 * 1 / 60.0f);
        GameTypeSpinPos.Add(gameOrder[3], 124 * 1 / 60.0f);
        GameTypeSpinPos.Add(gameOrder[4], 154 * 1 / 60.0f);
        GameTypeSpinPos.Add(gameOrder[5], 0 * 1 / 60.0f);
		
        // Disable all buttons
        foreach (KeyValuePair<GAMETYPE, BUTTON3D> pair in GameTypeButtons)
        {
            pair.Value.m_bEnabled = false;
            // Each game button gets the ACCEPT id, so OnButtonDown treats a press on it as
            // confirming the selection.
            pair.Value.m_ID = (int)BUTTONS.ACCEPT;
            pair.Value.AddHitCallback(OnButtonDown);
        }
    }

    /// <summary>
    /// Falls back to GAME_INVALID when no selector has started or the index is past the end of the
    /// list.
    /// </summary>
    public static GAMETYPE GetGameTypeFromOrder(int order)
    {
        if (sm_EventSelector != null && sm_EventSelector.GameTypeOrder.Count > order)
        {
            return sm_EventSelector.GameTypeOrder[order];
        }

        return GAMETYPE.GAME_INVALID;
    }

    /// <summary>
    /// Returns -1 when no selector has started or the game is not on the spinner.
    /// </summary>
    public static int GetOrderFromGameType(GAMETYPE game)
    {
        if (sm_EventSelector != null && sm_EventSelector.GameTypeOrder.Contains(game))
        {
            return sm_EventSelector.GameTypeOrder.IndexOf(game);
        }

        return -1;
    }

    /// <summary>
    /// Returns 0 for unknown games, which is the same value as the last entry's real position.
    /// </summary>
    public static float GetAnimPosFromGameType(GAMETYPE game)
    {
        if (sm_EventSelector != null && sm_EventSelector.GameTypeSpinPos.ContainsKey(game))
        {
            return sm_EventSelector.GameTypeSpinPos[game];
        }
        return 0;
    }

    private static float SpinnerAnimLength;
    /// <summary>
    /// Applies the same shortest-way easing as Update to caller-supplied times, using the length
    /// cached in Start; with no instance the time is returned unchanged.
    /// </summary>
    public static float AnimateAnimationPosition(float curr, float want, float delta)
    {
        if (sm_EventSelector != null)
        {
            float disp = Mathf.Abs(curr - want);
            if (disp > SpinnerAnimLength * 0.5f)
            {
                disp = SpinnerAnimLength - disp;
            }

            return MYMATH.MoveTowardsWrapped(
                curr, want, SpinnerAnimLength,
                delta * sm_EventSelector.SpeedRamp.Evaluate(disp));
        }

        return curr;
    }

    public static int GetGameCount()
    {
        if (sm_EventSelector != null)
        {
            return sm_EventSelector.GameTypeOrder.Count;
        }

        return 0;
    }

    public static string GetSpinnerAnimation()
    {
        if (sm_EventSelector != null)
        {
            return sm_EventSelector.SpinAnimation;
        }

        return string.Empty;
    }
}
