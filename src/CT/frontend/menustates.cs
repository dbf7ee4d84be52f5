/*
 * Front-end menu states, each bound to one named scene object and its menu component. Start finds
 * the object and caches the component. Begin animates it in, Update returns the next state the
 * component reports, End animates it out, and taps are forwarded to it. Every other member
 * dereferences the cached component, so Start must run first or those calls hit null. Each state
 * also picks the performer to show and the back-navigation target. The keyboard state swaps its
 * prefilled text, its resume state and the text the user entered with other code through static
 * fields.
 */
using UnityEngine;

/// <summary>
/// Game-selection spinner state; it stays in this state until EVENTSELECTOR reports another one
/// from GetNextState.
/// </summary>
public class DISCIPLINEMENUSTATE : MENUSTATE
{
	GameObject m_DisciplineRoot;
    EVENTSELECTOR m_EventSelector;
	
	public override string GetName()
	{
		return("SELECT GAME");
	}
	
	public override void Start()
	{
        // GameObject.Find only returns active objects, so the spinner must be active in the scene
        // when Start runs; otherwise GetComponent is called on null and throws.
        m_DisciplineRoot = GameObject.Find("Pref_EventSpinner_mobile");
        m_EventSelector = m_DisciplineRoot.GetComponent<EVENTSELECTOR>();		
	}
	
	public override void Begin()
	{
        m_EventSelector.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		// Returning the selector's value hands the decision to leave this screen to the component.
		return(m_EventSelector.GetNextState());
	}
	
	public override void End()
	{
        m_EventSelector.AnimateOut();
	}

	public override void OnTap(Vector2 pos)
	{
		m_EventSelector.OnTap(pos);
	}

	public override PERFORMERTYPE GetPerformerType()
	{
        // The performer follows the game currently stored in PERSISTANTCONTROL, so it changes
        // whenever that selection changes.
        return(PERFORMERSELECTION.GetGamePerformer(PERSISTANTCONTROL.GetGame()));
	}

	public override bool HasPrevious()
	{
		return(true);
	}
	
	public override FRONTENDCONTROLLER.MenuState GetPrevious()
	{
        // Back leads to MAINMENU in single player and to SELECT_PROFILES otherwise.
        return(PERSISTANTCONTROL.IsSinglePlayer()?FRONTENDCONTROLLER.MenuState.MAINMENU:FRONTENDCONTROLLER.MenuState.SELECT_PROFILES);
	}
}



/// <summary>
/// Difficulty screen; back always returns to DISCIPLINESELECT.
/// </summary>
public class DIFFICULTYMENUSTATE : MENUSTATE
{
	GameObject m_DifficultyRoot;
	DIFFICULTYSELECT m_Difficulty;
	
	public override string GetName()
	{
		return("DIFFICULTY");
	}
	
	public override void Start()
	{
		m_DifficultyRoot = GameObject.Find("Pref_Difficulty_mobile");
		m_Difficulty = m_DifficultyRoot.GetComponent<DIFFICULTYSELECT>();		
	}
	
	public override void Begin()
	{
		m_Difficulty.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return(m_Difficulty.GetNextState());
	}
	
	public override void End()
	{
		m_Difficulty.AnimateOut();
	}

	public override void OnTap(Vector2 pos)
	{
		m_Difficulty.OnTap(pos);
	}
	
	public override PERFORMERTYPE GetPerformerType()
	{
		return(PERFORMERSELECTION.GetGamePerformer(PERSISTANTCONTROL.GetGame()));
	}

	public override bool HasPrevious()
	{
		return(true);
	}
	
	public override FRONTENDCONTROLLER.MenuState GetPrevious()
	{
		return(FRONTENDCONTROLLER.MenuState.DISCIPLINESELECT);
	}
}

/// <summary>
/// Level screen; back always returns to DIFFICULTYSELECT.
/// </summary>
public class LEVELSELECTMENUSTATE : MENUSTATE
{
	GameObject m_LevelSelectRoot;
	LEVELSELECT m_LevelSelect;
	
	public override string GetName()
	{
		return("LEVEL SELECT");
	}
	
	public override void Start()
	{
		m_LevelSelectRoot = GameObject.Find("Pref_Levels_mobile");
		m_LevelSelect = m_LevelSelectRoot.GetComponent<LEVELSELECT>();
	}
	
	public override void Begin()
	{
		m_LevelSelect.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return(m_LevelSelect.GetNextState());
	}
	
	public override void End()
	{
		m_LevelSelect.AnimateOut();
	}

	public override void OnTap(Vector2 pos)
	{
		m_LevelSelect.OnTap(pos);
	}
	
	public override PERFORMERTYPE GetPerformerType()
	{
		return(PERFORMERSELECTION.GetGamePerformer(PERSISTANTCONTROL.GetGame()));
	}

	public override bool HasPrevious()
	{
		return(true);
	}
	
	public override FRONTENDCONTROLLER.MenuState GetPrevious()
	{
		return(FRONTENDCONTROLLER.MenuState.DIFFICULTYSELECT);
	}
}

/// <summary>
/// High-score table state; unlike the game screens it shows RINGMASTER whatever game is stored, and
/// back goes to EXTRAS.
/// </summary>
public class HIGHSCORESMENUSTATE : MENUSTATE
{
	GameObject m_HighScoresRoot;
	HIGHSCORES m_HighScores;
	
	public override string GetName()
	{
        return("MY SCORES");
	}
	
	public override void Start()
	{
		m_HighScoresRoot = GameObject.Find("Pref_HighScoreTable_mobile");
		m_HighScores = m_HighScoresRoot.GetComponent<HIGHSCORES>();
	}
	
	public override void Begin()
	{
        m_HighScores.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return(m_HighScores.GetNextState());
	}
	
	public override void End()
	{
        m_HighScores.AnimateOut();
	}
	
	public override PERFORMERTYPE GetPerformerType()
	{
        return(PERFORMERTYPE.RINGMASTER);
	}

	public override void OnTap(Vector2 pos)
	{
        m_HighScores.OnTap(pos);
	}
	
	public override bool HasPrevious()
	{
		return(true);
	}
	
	public override FRONTENDCONTROLLER.MenuState GetPrevious()
	{
		return(FRONTENDCONTROLLER.MenuState.EXTRAS);
	}
}

/// <summary>
/// Results screen with no back navigation: HasPrevious is false and GetPrevious is not overridden,
/// so leaving depends only on RESULTSMENU.GetNextState.
/// </summary>
public class RESULTSMENUSTATE : MENUSTATE
{
	GameObject m_ResultsRoot;
	RESULTSMENU m_Results;
	
	public override string GetName()
	{
		return("RESULTS");
	}
	
	
	public override void Start()
	{
		m_ResultsRoot = GameObject.Find("Pref_Results_mobile");
		m_Results = m_ResultsRoot.GetComponent<RESULTSMENU>();
	}
	
	public override void Begin()
	{
		m_Results.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return(m_Results.GetNextState());
	}
	
	public override void End()
	{
		m_Results.AnimateOut();
	}

	public override void OnTap(Vector2 position)
	{
		m_Results.OnTap(position);
	}
	
	public override PERFORMERTYPE GetPerformerType()
	{
		return(PERFORMERSELECTION.GetGamePerformer(PERSISTANTCONTROL.GetGame()));
	}
	
	public override bool HasPrevious()
	{
		return(false);
	}
}

/// <summary>
/// Per-round multiplayer results; like RESULTSMENUSTATE, there is no back navigation.
/// </summary>
public class MULTIPLAYERCURRENTRESULTSMENUSTATE : MENUSTATE
{
	GameObject m_ResultsRoot;
	MULTIPLAYERRESULTSMENU m_Results;
	
	public override string GetName()
	{
		return("MULTIPLAYERRESULTS");
	}
	
	
	public override void Start()
	{
		m_ResultsRoot = GameObject.Find("Pref_Multiplayer_Results_mobile");
		m_Results = m_ResultsRoot.GetComponent<MULTIPLAYERRESULTSMENU>();
	}
	
	public override void Begin()
	{
		m_Results.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return(m_Results.GetNextState());
	}
	
	public override void End()
	{
		m_Results.AnimateOut();
	}

	public override void OnTap(Vector2 position)
	{
		m_Results.OnTap(position);
	}
	
	public override PERFORMERTYPE GetPerformerType()
	{
		return(PERFORMERSELECTION.GetGamePerformer(PERSISTANTCONTROL.GetGame()));
	}
	
	public override bool HasPrevious()
	{
		return(false);
	}
}

/// <summary>
/// Running multiplayer totals; no back navigation, and the next state comes only from
/// MULTIPLAYERTOTALSMENU.
/// </summary>
public class MULTIPLAYERCUMULATIVERESULTSMENUSTATE : MENUSTATE
{
	GameObject m_ResultsRoot;
	MULTIPLAYERTOTALSMENU m_Results;
	
	public override string GetName()
	{
		return("MULTIPLAYERTOTALS");
	}
	
	
	public override void Start()
	{
		m_ResultsRoot = GameObject.Find("Pref_Multiplayer_Totals_mobile");
		m_Results = m_ResultsRoot.GetComponent<MULTIPLAYERTOTALSMENU>();
	}
	
	public override void Begin()
	{
		m_Results.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return(m_Results.GetNextState());
	}
	
	public override void End()
	{
		m_Results.AnimateOut();
	}

	public override void OnTap(Vector2 position)
	{
		m_Results.OnTap(position);
	}
	
	public override PERFORMERTYPE GetPerformerType()
	{
		return(PERFORMERSELECTION.GetGamePerformer(PERSISTANTCONTROL.GetGame()));
	}
	
	public override bool HasPrevious()
	{
		return(false);
	}
}

/// <summary>
/// Achievements list with an empty title, a fixed RINGMASTER performer and back to EXTRAS.
/// </summary>
public class ACHIEVEMENTMENUSTATE : MENUSTATE
{
	GameObject m_AchievementsRoot;
	ACHIEVEMENTSMENU m_Achievements;
	
	public override string GetName()
	{
		return(string.Empty);
	}
	
	public override void Start()
	{
		m_AchievementsRoot = GameObject.Find("Pref_Achievements_mobile");
		m_Achievements = m_AchievementsRoot.GetComponent<ACHIEVEMENTSMENU>();
	}
	
	public override void Begin()
	{
		m_Achievements.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return(m_Achievements.GetNextState());
	}
	
	public override void End()
	{
		m_Achievements.AnimateOut();
	}
	
	public override void OnTap(Vector2 position)
	{
		m_Achievements.OnTap(position);
	}
	
	public override PERFORMERTYPE GetPerformerType()
	{
		return(PERFORMERTYPE.RINGMASTER);
	}
	
	public override bool HasPrevious()
	{
		return(true);
	}
	
	public override FRONTENDCONTROLLER.MenuState GetPrevious()
	{
		return(FRONTENDCONTROLLER.MenuState.EXTRAS);
	}
}

/// <summary>
/// Text-entry state that takes input either from the native keyboard or from the in-scene KEYBOARD
/// component, chosen by useNative.
/// </summary>
public class KEYBOARDMENUSTATE : MENUSTATE
{
	UnityEngine.iPhoneKeyboard m_NativeKeyboard;
	GameObject m_KeyBoardRoot;
	KEYBOARD m_KeyBoard;

	/// <summary>
	/// Starts true, but Start sets it to false, so after Start the KEYBOARD component path handles
	/// input.
	/// </summary>
	bool useNative = true;

	/// <summary>
	/// KEYBOARDENTRY here means "stay in this state"; it changes only when input finishes.
	/// </summary>
	FRONTENDCONTROLLER.MenuState m_NextState = FRONTENDCONTROLLER.MenuState.KEYBOARDENTRY;
	/// <summary>
	/// Set m_FollowingState and DefaultValue before entering this state, and read EnteredValue
	/// after End.
	/// </summary>
	public static FRONTENDCONTROLLER.MenuState m_FollowingState = FRONTENDCONTROLLER.MenuState.SELECT_PROFILES;
	public static string DefaultValue = string.Empty;
	public static string EnteredValue = string.Empty;

	public override string GetName()
	{
		return(string.Empty);
	}
	
	public override void Start()
	{
		// Resetting here and in Begin makes sure a state that is entered again does not return the
		// previous visit's exit target at once.
		m_NextState = FRONTENDCONTROLLER.MenuState.KEYBOARDENTRY;
		m_KeyBoardRoot = GameObject.Find("Pref_Keyboard");
		m_KeyBoard = m_KeyBoardRoot.GetComponentInChildren<KEYBOARD>();
		useNative = false;
	}
	
	public override void Begin()
	{
		m_NextState = FRONTENDCONTROLLER.MenuState.KEYBOARDENTRY;
		m_KeyBoard.m_CurrentState = FRONTENDCONTROLLER.MenuState.KEYBOARDENTRY;
		// The component gets the exit target too, because in non-native mode its GetNextState
		// decides when to leave.
		m_KeyBoard.m_FollowingState = m_FollowingState;
		m_KeyBoard.SetTextEntered(DefaultValue);
		if(!useNative)
		{
			m_KeyBoard.SetTransitionIn();
		}
		else
		{
	   		m_NativeKeyboard = iPhoneKeyboard.Open(DefaultValue);
		}
		// No performer is shown while text is being entered.
		PERFORMERSELECTION.SelectPerformer(PERFORMERTYPE.NONE);
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		if(useNative)
		{
	    	// With the native keyboard, the state stays put until the keyboard reports done and
	    	// then moves to m_FollowingState.
	    	if(m_NativeKeyboard.done)
			{
				m_NextState = m_FollowingState;
			}
		}
		else
		{
			m_NextState = m_KeyBoard.GetNextState();
		}
		return(m_NextState);
	}
	
	public override void End()
	{
		if(useNative)
		{
			// Native mode keeps the keyboard text whether or not the entry was accepted.
			EnteredValue = m_NativeKeyboard.text;
		}
		else
		{
			m_KeyBoard.SetTransitionOut();
			// A cancelled entry sets EnteredValue to empty. For example, typing "ANNA" and
			// accepting yields "ANNA", while typing it and backing out yields "".
			if(m_KeyBoard.m_bAccepted)
			{
				EnteredValue = m_KeyBoard.GetTextEntered();
			}
			else
			{
				EnteredValue = string.Empty;
			}
		}
	}
	
	public override PERFORMERTYPE GetPerformerType()
	{
		return(PERFORMERTYPE.NONE);
	}
	
	public override bool HasPrevious()
	{
		// Back is offered unless this entry leads to MAINPROFILECREATE.
		return !(m_FollowingState == FRONTENDCONTROLLER.MenuState.MAINPROFILECREATE);
	}
	
	public override void OnTap(Vector2 pos)
	{
		if(!useNative)
		{
			m_KeyBoard.SelectTouch(pos);
		}
	}
	
	public override void OnHoldStart(int ID, Vector2 pos)
	{
		if(!useNative)
		{
			m_KeyBoard.HoldStart(ID, pos);
		}
	}
	
	public override void OnHoldEnd(int ID, Vector2 pos)
	{
		if(!useNative)
		{
			m_KeyBoard.HoldEnd(ID, pos);
		}
	}

	public override void OnDragStart( int ID, UnityEngine.Vector2 pos )
	{
		if(!useNative)
		{
			m_KeyBoard.DragStart(ID,pos);
		}
	}

	public override void OnDragContinue( int ID, UnityEngine.Vector2 pos )
	{
		if(!useNative)
		{
			m_KeyBoard.DragContinue(ID,pos);
		}
	}

	public override void OnDragEnd( int ID, UnityEngine.Vector2 pos )
	{
		if(!useNative)
		{
			m_KeyBoard.DragEnd(ID,pos);
		}
	}

	public override FRONTENDCONTROLLER.MenuState GetPrevious()
	{
		// For example, a following state of SELECT_PROFILES makes back lead there, and
		// MAINPROFILECREATE maps to KEYBOARDENTRY, which leaves the screen unchanged.
		return(m_FollowingState!=FRONTENDCONTROLLER.MenuState.MAINPROFILECREATE?m_FollowingState:FRONTENDCONTROLLER.MenuState.KEYBOARDENTRY);
	}
}

/// <summary>
/// Profile picker for multiplayer, with a SCROLLMENU on the same object that handles drag
/// scrolling.
/// </summary>
public class SELECTPROFILEMENUSTATE : MENUSTATE
{
	GameObject m_SelectProfileRoot;
	MULTIPLAYERPROFILESELECTIONMENU m_SelectProfile;
	SCROLLMENU m_Scroller;

	/// <summary>
	/// ID of the drag the scroller accepted; continue and end events with other IDs are ignored.
	/// </summary>
	int DragInUse;
	
	public static FRONTENDCONTROLLER.MenuState sm_FollowingState = FRONTENDCONTROLLER.MenuState.DIFFICULTYSELECT;

	public override string GetName()
	{
		return("SELECT PROFILE");
	}
	
	public override void Start()
	{
		m_SelectProfileRoot = GameObject.Find("Pref_MultiplayerProfileSelection_mobile");
		m_SelectProfile = m_SelectProfileRoot.GetComponent<MULTIPLAYERPROFILESELECTIONMENU>();
		m_Scroller = m_SelectProfileRoot.GetComponent<SCROLLMENU>();
	}
	
	public override void Begin()
	{
		m_SelectProfile.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return(m_SelectProfile.GetNextState());
	}
	
	public override void End()
	{
		m_SelectProfile.AnimateOut();
	}
	
	public override PERFORMERTYPE GetPerformerType()
	{
		return(PERFORMERTYPE.RINGMASTER);
	}
	
	public override bool HasPrevious()
	{
		return(true);
	}
	
	public override FRONTENDCONTROLLER.MenuState GetPrevious()
	{
		return(FRONTENDCONTROLLER.MenuState.MAINMENU);
	}

	public override void OnTap	(UnityEngine.Vector2 position)
	{
		m_SelectProfile.OnTap(position);
	}
	
	public override void OnDragStart(int ID, Vector2 pos)
	{
		// The drag is tracked only if the scroller claims it on start.
		if(m_Scroller.DragStart(ID,pos))
		{
			DragInUse = ID;
		}
	}
	
	public override void OnDragContinue(int ID, Vector2 pos)
	{
		if(DragInUse==ID)
		{
			m_Scroller.DragContinue(ID,pos);
		}
	}
	
	public override void OnDragEnd(int ID, Vector2 pos)
	{
		if(DragInUse==ID)
		{
			m_Scroller.DragEnd(ID,pos);
			// Setting -1 releases tracking so that the next accepted drag can take over.
			DragInUse=-1;
		}
	}
}

/// <summary>
/// Download progress screen; back returns to DISCIPLINESELECT.
/// </summary>
public class DOWNLOADGAMEMENUSTATE : MENUSTATE
{
	GameObject m_DownloadRoot;
	DOWNLOADMENU m_DLMenu;
	
	public override string GetName()
	{
		return(string.Empty);
	}
	
	public override void Start()
	{
		m_DownloadRoot = GameObject.Find("Pref_DownloadProgress_mobile");
		m_DLMenu = m_DownloadRoot.GetComponent<DOWNLOADMENU>();
	}
	
	public override void Begin()
	{
		m_DLMenu.AnimateIn();
	}
	
	public override FRONTENDCONTROLLER.MenuState Update()
	{
		return(m_DLMenu.GetNextState());
	}
	
	public override void End()
	{
		m_DLMenu.AnimateOut();
	}

	public override PERFORMERTYPE GetPerformerType()
	{
		return(PERFORMERSELECTION.GetGamePerformer(PERSISTANTCONTROL.GetGame()));
	}
	
	public override bool HasPrevious()
	{
		return(true);
	}
	
	public override FRONTENDCONTROLLER.MenuState GetPrevious()
	{
		return(FRONTENDCONTROLLER.MenuState.DISCIPLINESELECT);
	}

	public override void OnTap(UnityEngine.Vector2 pos)
	{
		m_DLMenu.OnTap(pos);
	}
}
