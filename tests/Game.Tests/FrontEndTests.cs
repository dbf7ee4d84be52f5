/*
 * Builds small scenes of front-end menus, cameras, performers, keyboard and pause menu out of
 * plain GameObjects, then drives them with simulated taps and frame steps to check menu states and
 * saved profile values. The helpers build on each other: Part makes or reuses a child path, Item
 * adds a renderer and collider, Button adds BUTTON3D, Panel makes an inactive panel with
 * transition clips, and Menu wires STATECHANGE entries. Each test first sets up a profile or start
 * state, then builds the panels it needs, and calls FrontEnd last. FrontEnd only adds results and
 * placeholder panels whose names are not already present, so panels the test built earlier are
 * kept.
 */
using System;
using UnityEngine;
using Xunit;

public class FrontEndTests : Stage
{
	/// <summary>
	/// Root names that FrontEnd fills with empty placeholder objects when a test has not built that
	/// panel itself.
	/// </summary>
	static readonly string[] s_PanelRoots = { "Pref_MainMenu_mobile", "Pref_Difficulty_mobile", "Pref_EventSpinner_mobile",
		"Pref_Multiplayer_Results_mobile", "Pref_Multiplayer_Totals_mobile", "Pref_Levels_mobile", "Pref_AudioOptions", "Pref_Extras_mobile",
		"Pref_Achievements_mobile", "Pref_HighScoreTable_mobile", "Pref_MultiplayerProfileSelection_mobile", "Pref_Keyboard", "Pref_Quit_mobile",
		"Pref_DownloadProgress_mobile", "Pref_Credits_mobile" };

	/// <summary>
	/// Walks a slash-separated path below parent, reusing a child that FindChild returns and
	/// creating a missing one at zero local position. For example, "TextMeshRoot/Results_Top" and
	/// then "TextMeshRoot/Results_Btm" share one TextMeshRoot.
	/// </summary>
	static GameObject Part(GameObject parent, string path, float x, float y)
	{
		foreach (string name in path.Split('/'))
		{
			Transform child = parent.transform.FindChild(name);
			if (child == null)
			{
				child = new GameObject(name).transform;
				child.parent = parent.transform;
				child.localPosition = Vector3.zero;
			}
			parent = child.gameObject;
		}
		// Only the last object of the path gets the (x, y, 0) local position; reused intermediate
		// objects keep theirs.
		parent.transform.localPosition = new Vector3(x, y, 0f);
		return parent;
	}

	/// <summary>
	/// The pause-menu test calls this directly because it never calls FrontEnd, which otherwise
	/// creates the tagged camera.
	/// </summary>
	static void GuiCamera()
	{
		GameObject cam = new GameObject("GUICamera");
		cam.tag = "GUICamera";
		cam.AddComponent<Camera>();
	}

	static Material Named(string name)
	{
		Material m = new Material();
		m.name = name;
		return m;
	}

	/// <summary>
	/// Gives the object a renderer with its own fresh material, so tests can later read
	/// renderer.enabled on it.
	/// </summary>
	static Renderer Shown(GameObject go)
	{
		Renderer r = go.AddComponent<Renderer>();
		r.sharedMaterial = new Material();
		return r;
	}

	/// <summary>
	/// Tapped entries here are built this way, with a renderer and a BoxCollider on the last object
	/// of the path.
	/// </summary>
	static GameObject Item(GameObject parent, string path, float x, float y)
	{
		GameObject go = Part(parent, path, x, y);
		Shown(go);
		go.AddComponent<BoxCollider>();
		return go;
	}

	static BUTTON3D Button(GameObject parent, string path, float x, float y)
	{
		return Item(parent, path, x, y).AddComponent<BUTTON3D>();
	}

	/// <summary>
	/// Every clip is built with the same 0.5f second argument; callers that need a different one,
	/// such as Spinner_Spin, build that clip themselves.
	/// </summary>
	static Animation Clips(GameObject go, params string[] clips)
	{
		Animation anim = go.AddComponent<Animation>();
		foreach (string clip in clips) anim.AddClip(new AnimationClip(clip, 0.5f));
		return anim;
	}

	/// <summary>
	/// The panel starts inactive at z = 5 with in and out transition clips; callers add their
	/// components and switch it on only at the end.
	/// </summary>
	static GameObject Panel(string name)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		go.transform.position = new Vector3(0f, 0f, 5f);
		Clips(go, "MenuItem_Transition_in", "MenuItem_Transition_out");
		go.AddComponent<ANIMATIONWRAPPER>();
		return go;
	}

	static BUTTONCONTROLLER Buttons(GameObject panel)
	{
		BUTTONCONTROLLER bc = panel.AddComponent<BUTTONCONTROLLER>();
		bc.m_bSearchChildren = true;
		return bc;
	}

	/// <summary>
	/// Marks the button as lockable of the given type; m_UseCurrentGame is true here, and GameWheel
	/// turns it off to name an explicit game.
	/// </summary>
	static LOCKABLEITEM Lock(BUTTON3D button, LOCKABLEITEM.LOCKABLETYPE type)
	{
		LOCKABLEITEM item = button.gameObject.AddComponent<LOCKABLEITEM>();
		item.m_Type = type;
		item.m_Button3D = button;
		item.m_UseCurrentGame = true;
		return item;
	}

	/// <summary>
	/// Items come in pairs of object name and MenuState name, so an odd count overruns items[i +
	/// 1], and Enum.Parse throws on a name that is not a MenuState.
	/// </summary>
	static T Menu<T>(GameObject panel, params string[] items) where T : MAINMENU
	{
		T menu = panel.AddComponent<T>();
		menu.m_ActiveMaterial = Named("Active");
		menu.m_InactiveMaterial = Named("Inactive");
		// Since i steps by 2, the x position -4 + i puts the five main-menu pairs at -4, -2, 0, 2
		// and 4.
		for (int i = 0; i < items.Length; i += 2)
			Item(panel, items[i], -4f + i, 0f).AddComponent<STATECHANGE>().m_StateChange = (FRONTENDCONTROLLER.MenuState)Enum.Parse(typeof(FRONTENDCONTROLLER.MenuState), items[i + 1]);
		panel.active = true;
		return menu;
	}

	static MAINMENU MainMenu()
	{
		return Menu<MAINMENU>(Panel("Pref_MainMenu_mobile"), "title_main_PlayGame", "DISCIPLINESELECT", "title_main_Multiplayer", "SELECT_PROFILES",
			"title_main_Options", "AUDIOOPTIONS", "title_main_Extras", "EXTRAS", "title_main_Quit", "QUIT");
	}

	/// <summary>
	/// Builds the results panel with one RESULTGAMEINFO per GAMETYPE and empty animation arrays.
	/// All three medal effects share one StarBurst prefab.
	/// </summary>
	static void Results()
	{
		GameObject panel = Panel("Pref_Results_mobile");
		RESULTSMENU results = panel.AddComponent<RESULTSMENU>();
		// The array is sized by GAME_NUMGAMES, so every game type has an entry.
		results.m_GameResultInfo = new RESULTGAMEINFO[(int)GAMETYPE.GAME_NUMGAMES];
		for (int i = 0; i < results.m_GameResultInfo.Length; i++)
		{
			results.m_GameResultInfo[i] = new RESULTGAMEINFO();
			results.m_GameResultInfo[i].m_GoodAnimation = new AnimationClip[0];
			results.m_GameResultInfo[i].m_BadAnimation = new AnimationClip[0];
		}
		results.m_ResultPrefab = Engine.Prefab("ResultText");
		results.m_ResultPrefab.AddComponent<Renderer>();
		results.m_ResultPrefab.AddComponent<TextMesh>();
		results.m_BronzePFX = Engine.Prefab("StarBurst");
		results.m_SilverPFX = results.m_BronzePFX;
		results.m_GoldPFX = results.m_BronzePFX;
		results.m_OneStarAnim = new AnimationClip("Stars_1", 0.5f);
		results.m_TwoStarAnim = new AnimationClip("Stars_2", 0.5f);
		results.m_ThreeStarAnim = new AnimationClip("Stars_3", 0.5f);
		GameObject impact = Part(panel, "ImpactRoot", 0f, 0f);
		Clips(impact, "Stars_1", "Stars_2", "Stars_3");
		Shown(Part(impact, "menubk_result", 0f, 0f));
		Shown(Part(impact, "Trigger", 0f, -2f));
		Part(impact, "TextMeshRoot/Results_Top", 0f, 2f);
		Part(impact, "TextMeshRoot/Results_Btm", 0f, -1f);
		foreach (string text in new string[] { "TextMeshRoot/Title_Pos/TitleText", "TextMeshRoot/Total_Pos/TotalValue" })
		{
			GameObject go = Part(impact, text, 0f, 0f);
			Shown(go);
			go.AddComponent<TextMesh>();
		}
		// Twelve stars named Star_V1 to Star_G3, each at x = its number; the results test reads
		// Star_B1, Star_B2, Star_V3 and Star_B3.
		foreach (string kind in new string[] { "V", "B", "S", "G" })
			for (int i = 1; i <= 3; i++) Shown(Part(impact, "Stars/Star_" + kind + i, i, 1f));
		panel.active = true;
	}

	/// <summary>
	/// One object per PERFORMERTYPE, tagged with the enum name. The ringmaster is named
	/// RingMaster_M and the rest Performer plus their index.
	/// </summary>
	static void Performers()
	{
		for (int i = 0; i < (int)PERFORMERTYPE.NUM_PERFORMERS; i++)
		{
			GameObject go = new GameObject(i == (int)PERFORMERTYPE.RINGMASTER ? "RingMaster_M" : "Performer" + i);
			go.tag = ((PERFORMERTYPE)i).ToString();
			go.active = false;
			string[] clips = { "Enter", "Exit", "Idle" };
			Animation anim = Clips(go, clips);
			ANIMATIONCONTROLLER ac = go.AddComponent<ANIMATIONCONTROLLER>();
			ac.InspectorSequences = new INSPECTORSEQUENCE[3];
			for (int s = 0; s < 3; s++)
			{
				ac.InspectorSequences[s] = new INSPECTORSEQUENCE();
				// The IDs are MENU_ENTER, MENU_ENTER + 1 and MENU_ENTER + 2, paired by index with
				// the Enter, Exit and Idle clips.
				ac.InspectorSequences[s].ID = INSPECTORSEQUENCEID.MENU_ENTER + s;
				ac.InspectorSequences[s].AnimSequence = new AnimationClip[] { anim.GetClip(clips[s]) };
			}
			go.active = true;
		}
		new GameObject("PerformerSelection").AddComponent<PERFORMERSELECTION>();
	}

	/// <summary>
	/// Sets up the shared scene around the controller: cameras, ident and frame renderers, results,
	/// performers, panel placeholders and the corner buttons. It adds FRONTENDCONTROLLER last,
	/// after its BUTTONCONTROLLER.
	/// </summary>
	static FRONTENDCONTROLLER FrontEnd()
	{
		GuiCamera();
		new GameObject("Main Camera").AddComponent<Camera>();
		Shown(new GameObject("gui_frame01"));
		foreach (string name in new string[] { "ident_SelteRel", "ident_QUAROVIO", "ident_Title", "PlaneFade" }) Shown(new GameObject(name));
		new GameObject("gui_ScaleIn");
		new GameObject("gui_ScaleIn2");
		// Results is skipped when a results panel already exists by that name.
		if (GameObject.Find("Pref_Results_mobile") == null) Results();
		Performers();
		// A placeholder is added only when no object of that name is found, so a panel the test
		// built before this call is kept as it is.
		foreach (string name in s_PanelRoots) if (GameObject.Find(name) == null) new GameObject(name);
		new GameObject("dummy_Back");
		GameObject corners = new GameObject("GUI_Corners");
		corners.transform.position = new Vector3(0f, 0f, 5f);
		Button(corners, "cont_BackButton", 4.5f, -2.5f);
		Button(corners, "OF_Button", -4.5f, 2.5f);
		GameObject controller = new GameObject("Pref_Controller");
		controller.AddComponent<BUTTONCONTROLLER>();
		return controller.AddComponent<FRONTENDCONTROLLER>();
	}

	/// <summary>
	/// Projects the object's world position through FRONTENDCONTROLLER.GUICamera and sends finger 0
	/// Began then Ended at that screen point, so a GUI camera must already exist.
	/// </summary>
	static void Tap(GameObject go)
	{
		Vector3 p = FRONTENDCONTROLLER.GUICamera.WorldToScreenPoint(go.transform.position);
		Touch(0, TouchPhase.Began, p.x, p.y);
		Touch(0, TouchPhase.Ended, p.x, p.y);
	}

	/// <summary>
	/// Paths with a slash, such as "slider_music/btn_Right", pick one of several same-named
	/// buttons.
	/// </summary>
	static void Tap(string name)
	{
		Tap(GameObject.Find(name));
	}

	/// <summary>
	/// Steps the engine at most 300 times, stopping early once done holds. The final assert fails
	/// the test if the condition never came true.
	/// </summary>
	static void Until(Func<bool> done)
	{
		for (int i = 0; i < 300 && !done(); i++) Engine.Step();
		Assert.True(done());
	}

	/// <summary>
	/// Waits for the loading scene, supplies the LOADINGSCREENSCENE object that scene would hold,
	/// then waits for the target scene.
	/// </summary>
	static void ThroughLoadingScene(string scene)
	{
		Until(delegate { return Application.loadedLevelName == "s_LoadingScreen_mobile"; });
		new GameObject("LoadingScene").AddComponent<LOADINGSCREENSCENE>();
		Until(delegate { return Application.loadedLevelName == scene; });
	}

	static void Profile()
	{
		Boot();
		PERSISTANTCONTROL.CreateMainProfile("Ann");
	}

	/// <summary>
	/// The start state is set after the profile exists and before FrontEnd builds the controller
	/// that reads it.
	/// </summary>
	static void StartAt(FRONTENDCONTROLLER.MenuState state)
	{
		Profile();
		PERSISTANTCONTROL.m_MenuStartState = state;
	}

	/// <summary>
	/// Three lockable buttons at x = -2, 0 and 2. Index i is cast to DIFFICULTY, so cont_Easy
	/// carries value 0, which the difficulty test expects as EASY.
	/// </summary>
	static DIFFICULTYSELECT Difficulty()
	{
		GameObject panel = Panel("Pref_Difficulty_mobile");
		panel.AddComponent<LOCKABLEITEMROOT>();
		string[] names = { "cont_Easy", "cont_Medium", "cont_Hard" };
		for (int i = 0; i < 3; i++) Lock(Button(panel, names[i], -2f + 2f * i, 0f), LOCKABLEITEM.LOCKABLETYPE.LOCKABLE_DIFFICULTY).m_Difficulty = (DIFFICULTY)i;
		Buttons(panel);
		DIFFICULTYSELECT menu = panel.AddComponent<DIFFICULTYSELECT>();
		panel.active = true;
		return menu;
	}

	/// <summary>
	/// Ten cards in two rows of five named cont_LevelCard01 to 10. Card 7, for example, gets x = -4
	/// + 2 * 1 = -2 and y = -1. Each card holds nine star renderers, B, S and G 1 to 3.
	/// </summary>
	static LEVELSELECT Levels()
	{
		GameObject panel = Panel("Pref_Levels_mobile");
		for (int i = 1; i <= 10; i++)
		{
			GameObject card = Item(panel, "cont_LevelCard" + i.ToString("00"), -4f + 2f * ((i - 1) % 5), (i <= 5) ? 1f : -1f);
			card.AddComponent<BUTTON3D>();
			card.AddComponent<LEVELCARD>();
			foreach (string kind in new string[] { "B", "S", "G" })
				for (int s = 1; s <= 3; s++) Shown(Part(card, "level_stars" + kind + s, 0f, 0f));
		}
		Button(panel, "cont_Tutorial", 0f, -2.5f);
		Buttons(panel);
		LEVELSELECT menu = panel.AddComponent<LEVELSELECT>();
		panel.active = true;
		return menu;
	}

	/// <summary>
	/// The game spinner has a constant speed of 10 from a single curve key, up, down and spin
	/// clips, and six game buttons, and leads on to DIFFICULTYSELECT.
	/// </summary>
	static EVENTSELECTOR GameWheel()
	{
		GameObject panel = Panel("Pref_EventSpinner_mobile");
		panel.AddComponent<LOCKABLEITEMROOT>();
		EVENTSELECTOR wheel = panel.AddComponent<EVENTSELECTOR>();
		wheel.SpeedRamp = new AnimationCurve(new float[] { 0f }, new float[] { 10f });
		wheel.UpAnimation = "Spinner_Up";
		wheel.DownAnimation = "Spinner_Down";
		wheel.SpinAnimation = "Spinner_Spin";
		wheel.StateFollowingMe = FRONTENDCONTROLLER.MenuState.DIFFICULTYSELECT;
		wheel.SpinnerRoot = Part(panel, "cont_Spinner", 0f, 0f);
		Clips(wheel.SpinnerRoot, "Spinner_Up", "Spinner_Down");
		wheel.SpinnerRoot.AddComponent<ANIMATIONWRAPPER>();
		GameObject spinner = Part(wheel.SpinnerRoot, "gui_EventSpinner6", 0f, 0f);
		spinner.AddComponent<Animation>().AddClip(new AnimationClip("Spinner_Spin", 3f));
		spinner.AddComponent<ANIMATIONWRAPPER>();
		// Game_0N is bound to order[N - 1], so Game_01 is clowning around and Game_02 is juggling.
		GAMETYPE[] order = { GAMETYPE.GAME_CLOWNINGAROUND, GAMETYPE.GAME_JUGGLING, GAMETYPE.GAME_PLATESPIN, GAMETYPE.GAME_KNIFETHROW,
			GAMETYPE.GAME_HIGHDIVE, GAMETYPE.GAME_TIGERTRAINING };
		for (int i = 0; i < order.Length; i++)
		{
			LOCKABLEITEM item = Lock(Button(spinner, "Game_0" + (i + 1), 0f, 0f), LOCKABLEITEM.LOCKABLETYPE.LOCKABLE_GAME);
			item.m_UseCurrentGame = false;
			item.m_Game = order[i];
		}
		wheel.LeftButton = Button(panel, "arrow_Left", -3f, 0f);
		wheel.RightButton = Button(panel, "arrow_Right", 3f, 0f);
		Buttons(panel);
		panel.active = true;
		return wheel;
	}

	/// <summary>
	/// With a profile but no start state, the controller is still in INTRO after 10 frames and at
	/// the main menu after 180, with the title ident hidden.
	/// </summary>
	[Fact]
	public void IntroReachesTheMainMenu()
	{
		Profile();
		MAINMENU menu = MainMenu();
		FRONTENDCONTROLLER fe = FrontEnd();
		Frames(10);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.INTRO, fe.m_State);
		Frames(170);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.MAINMENU, fe.m_State);
		Assert.True(menu.m_bEnabled);
		Assert.False(GameObject.Find("ident_Title").renderer.enabled);
		Assert.Empty(Engine.s_Errors);
	}

	/// <summary>
	/// The key's object name equals its label, so Tap("A") finds it. Its child Mesh is the renderer
	/// and collider entry, and TextMeshF shows the label.
	/// </summary>
	static void Key(GameObject keys, string text, SYSKEY cmd, float x, float y)
	{
		GameObject go = Part(keys, text, x, y);
		go.active = false;
		go.AddComponent<KEY>().m_SysCmd = cmd;
		Item(go, "Mesh", 0f, 0f);
		Part(go, "TextMeshF", 0f, 0f).AddComponent<TextMesh>().text = text;
		go.active = true;
	}

	/// <summary>
	/// Only the keys needed to spell "ANN" and press Enter are tapped; Q and P just widen the
	/// layout. The flat zero curve serves for both in and out transitions.
	/// </summary>
	static void Keyboard()
	{
		GameObject board = Part(new GameObject("Pref_Keyboard"), "Keyboard", 0f, 0f);
		board.transform.position = new Vector3(0f, 0f, 5f);
		board.active = false;
		KEYBOARD kb = board.AddComponent<KEYBOARD>();
		kb.KeyTransitionCurveIn = new AnimationCurve(new float[] { 0f }, new float[] { 0f });
		kb.KeyTransitionCurveOut = kb.KeyTransitionCurveIn;
		GameObject entry = Part(board, "TextEntry/TextMesh", 0f, 2f);
		Shown(entry);
		entry.AddComponent<TextMesh>();
		Part(board, "MeasureNodeL", -4f, 0f);
		Part(board, "MeasureNodeR", 4f, 0f);
		GameObject alpha = Part(board, "Keys/Alpha1", 0f, 0f);
		Key(alpha, "Q", SYSKEY.NOT_SYS_KEY, -3f, 1f);
		Key(alpha, "P", SYSKEY.NOT_SYS_KEY, 3f, 1f);
		Key(alpha, "A", SYSKEY.NOT_SYS_KEY, -1.5f, -1f);
		Key(alpha, "N", SYSKEY.NOT_SYS_KEY, 0f, -1f);
		Key(alpha, "Enter", SYSKEY.ENTER, 1.5f, -1f);
		board.active = true;
	}

	/// <summary>
	/// No profile is created here, so asking for the main menu first lands on KEYBOARDENTRY. Typing
	/// A, N, N and Enter must then store "Ann" as the main player.
	/// </summary>
	[Fact]
	public void NameTypedOnTheKeyboardBecomesTheMainProfile()
	{
		Boot();
		PERSISTANTCONTROL.m_MenuStartState = FRONTENDCONTROLLER.MenuState.MAINMENU;
		MainMenu();
		Keyboard();
		FRONTENDCONTROLLER fe = FrontEnd();
		Frames(5);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.KEYBOARDENTRY, fe.m_State);
		foreach (string key in new string[] { "A", "N", "N", "Enter" }) Tap(key);
		Frames(3);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.MAINMENU, fe.m_State);
		Assert.True(PERSISTANTCONTROL.IsMainProfileDataReady());
		Assert.Equal("Ann", PERSISTANTCONTROL.GetMainPlayerName());
		Assert.Empty(Engine.s_Errors);
	}

	/// <summary>
	/// One right arrow moves the wheel to juggling, but tapping it leaves the state unchanged.
	/// Going back left and tapping clowning around selects it and moves to difficulty.
	/// </summary>
	[Fact]
	public void GameWheelSelectsTheFreeGameAndRefusesALockedOne()
	{
		StartAt(FRONTENDCONTROLLER.MenuState.DISCIPLINESELECT);
		GameWheel();
		Difficulty();
		FRONTENDCONTROLLER fe = FrontEnd();
		Frames(5);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.DISCIPLINESELECT, fe.m_State);
		Tap("arrow_Right");
		Frames(60);
		Assert.Equal(GAMETYPE.GAME_JUGGLING, PERSISTANTCONTROL.GetGame());
		Tap("Game_02");
		Frames(2);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.DISCIPLINESELECT, fe.m_State);
		Tap("arrow_Left");
		Frames(60);
		Tap("Game_01");
		Frames(2);
		Assert.Equal(GAMETYPE.GAME_CLOWNINGAROUND, PERSISTANTCONTROL.GetGame());
		Assert.Equal(FRONTENDCONTROLLER.MenuState.DIFFICULTYSELECT, fe.m_State);
		Assert.Empty(Engine.s_Errors);
	}

	/// <summary>
	/// The stored difficulty starts as HARD. Tapping Medium leaves the state on DIFFICULTYSELECT,
	/// while Easy is stored and moves on to LEVELSELECT.
	/// </summary>
	[Fact]
	public void ChoosingAnOpenDifficultySetsItAndMovesOnToTheLevels()
	{
		StartAt(FRONTENDCONTROLLER.MenuState.DIFFICULTYSELECT);
		PERSISTANTCONTROL.SetGameDifficulty(DIFFICULTY.HARD);
		Difficulty();
		Levels();
		FRONTENDCONTROLLER fe = FrontEnd();
		Frames(5);
		Tap("cont_Medium");
		Frames(2);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.DIFFICULTYSELECT, fe.m_State);
		Tap("cont_Easy");
		Frames(2);
		Assert.Equal(DIFFICULTY.EASY, PERSISTANTCONTROL.GetGameDifficulty());
		Assert.Equal(FRONTENDCONTROLLER.MenuState.LEVELSELECT, fe.m_State);
		Assert.Empty(Engine.s_Errors);
	}

	/// <summary>
	/// Loading must already be flagged straight after the tap, with no frame stepped. The first
	/// card then loads the clowning-around scene as level 1, in game.
	/// </summary>
	[Fact]
	public void LevelCardLoadsTheChosenGameThroughTheLoadingScene()
	{
		StartAt(FRONTENDCONTROLLER.MenuState.LEVELSELECT);
		Levels();
		FrontEnd();
		new GameObject("PerContPref").AddComponent<PERSISTANTCONTROL>();
		Frames(5);
		Tap("cont_LevelCard01");
		Assert.True(LOADINGSCREEN.IsLoading);
		ThroughLoadingScene("s_ClowningAround_mobile");
		Assert.Equal(1, PERSISTANTCONTROL.GetGameLevel());
		Assert.True(PERSISTANTCONTROL.m_InGameNow);
		Frames(20);
		Assert.False(LOADINGSCREEN.IsLoading);
		Assert.Empty(Engine.s_Errors);
	}

	/// <summary>
	/// Ten levels with thresholds 100, 200 and 300 on every difficulty, and a score of 250. The
	/// check expects the first two bronze stars lit, the third unlit and Star_V3 shown.
	/// </summary>
	[Fact]
	public void ResultsShowTheScoreAndStarsThatTheGameEndKept()
	{
		Profile();
		SCORING[] scoring = new SCORING[10];
		for (int i = 0; i < 10; i++)
		{
			scoring[i] = new SCORING();
			for (int d = 0; d < 3; d++)
			{
				scoring[i].scores[d] = new INT3();
				scoring[i].scores[d].val = new int[] { 100, 200, 300 };
			}
		}
		GameObject.FindGameObjectWithTag("LevelDetails").GetComponent<CLOWNAROUND_LEVELS>().m_Scoring = scoring;
		PERSISTANTCONTROL.SetGameLevel(1);
		CLOWNAROUNDRESULT result = new CLOWNAROUNDRESULT();
		result.TotalScore = 250;
		PERSISTANTCONTROL.SetGameEndScore(result);
		PERSISTANTCONTROL.FinishedGame();
		ThroughLoadingScene("s_NewFrontend_mobile");
		Levels();
		FRONTENDCONTROLLER fe = FrontEnd();
		Frames(100);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.RESULTS, fe.m_State);
		Transform root = GameObject.Find("Pref_Results_mobile").transform;
		Assert.Equal("250", root.FindChild("ImpactRoot/TextMeshRoot/Total_Pos/TotalValue").GetComponent<TextMesh>().text);
		foreach (string star in new string[] { "Star_B1", "Star_B2", "Star_V3" }) Assert.True(root.FindChild("ImpactRoot/Stars/" + star).renderer.enabled);
		Assert.False(root.FindChild("ImpactRoot/Stars/Star_B3").renderer.enabled);
		// The single popup under the GUI camera needs two taps: the first keeps RESULTS, the
		// second goes to LEVELSELECT.
		Transform popups = FRONTENDCONTROLLER.GUICamera.transform;
		Assert.Equal(1, popups.GetChildCount());
		Tap(popups.GetChild(0).gameObject);
		Frames(2);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.RESULTS, fe.m_State);
		Tap(popups.GetChild(0).gameObject);
		Frames(2);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.LEVELSELECT, fe.m_State);
		Assert.Empty(Engine.s_Errors);
	}

	[Fact]
	public void QuitFromTheMainMenuQuitsTheApplication()
	{
		StartAt(FRONTENDCONTROLLER.MenuState.MAINMENU);
		MainMenu();
		Menu<QUITMENU>(Panel("Pref_Quit_mobile"), "title_main_Yes", "APPLICATIONEXIT", "title_main_No", "MAINMENU");
		FRONTENDCONTROLLER fe = FrontEnd();
		Frames(5);
		Tap("title_main_Quit");
		Frames(2);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.QUIT, fe.m_State);
		Tap("title_main_Yes");
		Until(delegate { return Engine.s_QuitRequested; });
		Assert.Empty(Engine.s_Errors);
	}

	/// <summary>
	/// Built inactive with its own BUTTONCONTROLLER, left and right buttons and ten segments at x =
	/// -2 + 0.4 * i, that is -2 to 1.6.
	/// </summary>
	static SEGMENTEDBAR Slider(GameObject parent, string path, float y)
	{
		GameObject go = Part(parent, path, 0f, y);
		go.active = false;
		SEGMENTEDBAR bar = go.AddComponent<SEGMENTEDBAR>();
		go.AddComponent<BUTTONCONTROLLER>();
		bar.m_LeftButton = Button(go, "btn_Left", -3f, 0f);
		bar.m_RightButton = Button(go, "btn_Right", 3f, 0f);
		bar.m_BarSegments = new GameObject[10];
		for (int i = 0; i < 10; i++)
		{
			bar.m_BarSegments[i] = Part(go, "segment" + i, -2f + 0.4f * i, 0f);
			Shown(bar.m_BarSegments[i]);
		}
		go.active = true;
		return bar;
	}

	/// <summary>
	/// One right tap moves music from 0.5 to 0.6, and two left taps leave fx at 0.8. After a quit,
	/// reset and both volumes set to 1, Boot must bring back the saved 0.8 and 0.6.
	/// </summary>
	[Fact]
	public void MovingAVolumeChangesTheLevelSavedInTheProfile()
	{
		StartAt(FRONTENDCONTROLLER.MenuState.AUDIOOPTIONS);
		PERSISTANTCONTROL.SetMusicVolumeLevel(0.5f);
		GameObject panel = Panel("Pref_AudioOptions");
		Slider(panel, "slider_fx", 1f);
		Slider(panel, "slider_music", -1f);
		Menu<AUDIOOPTIONS>(panel);
		FRONTENDCONTROLLER fe = FrontEnd();
		Frames(5);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.AUDIOOPTIONS, fe.m_State);
		Tap("slider_music/btn_Right");
		Tap("slider_fx/btn_Left");
		Tap("slider_fx/btn_Left");
		Assert.Equal(0.6f, PERSISTANTCONTROL.GetMusicVolumeLevel(), 3);
		Assert.Equal(0.8f, PERSISTANTCONTROL.GetFXVolumeLevel(), 3);
		Engine.Quit();
		Assert.Empty(Engine.s_Errors);
		Engine.Reset();
		PERSISTANTCONTROL.SetFXVolumeLevel(1f);
		PERSISTANTCONTROL.SetMusicVolumeLevel(1f);
		Boot();
		Assert.Equal(0.8f, PERSISTANTCONTROL.GetFXVolumeLevel(), 3);
		Assert.Equal(0.6f, PERSISTANTCONTROL.GetMusicVolumeLevel(), 3);
	}

	/// <summary>
	/// Pause menu: four entries under AnimationRoot and a TiltSetup popup with two sliders and four
	/// buttons with IDs 666 to 669. Only InvertX and InvertY get No and Yes children.
	/// </summary>
	static void PauseMenu()
	{
		GameObject root = new GameObject("Pref_PauseMenu");
		root.active = false;
		PAUSE_GAME pause = root.AddComponent<PAUSE_GAME>();
		pause.m_ActiveMaterial = Named("Active");
		pause.m_InactiveMaterial = Named("Inactive");
		GameObject offset = Part(root, "CameraOffset", 0f, 0f);
		offset.transform.localPosition = new Vector3(0f, 0f, 5f);
		GameObject anim = Part(offset, "AnimationRoot", 0f, 0f);
		Clips(anim, "MenuItem_Transition_in", "MenuItem_Transition_out");
		anim.AddComponent<ANIMATIONCONTROLLER>();
		string[] items = { "title_main_Resume", "title_main_Restart", "title_main_MainMenu", "title_main_Calibrate" };
		for (int i = 0; i < items.Length; i++) Item(anim, items[i], -3f + 2f * i, 0f);
		GameObject tilt = Part(offset, "TiltSetup", 0f, 0f);
		Clips(tilt, "Tilt_Popup_in", "Tilt_Popup_out");
		tilt.AddComponent<ANIMATIONCONTROLLER>();
		GameObject dummy = Part(tilt, "GUIDummy", 0f, 0f);
		Slider(dummy, "slider_sensitivity", 1f);
		Slider(dummy, "slider_smoothing", -1f);
		GameObject buttons = Part(dummy, "Buttons", 0f, 0f);
		string[] toggles = { "InvertX", "InvertY", "Calibrate", "Done" };
		for (int i = 0; i < toggles.Length; i++)
		{
			BUTTON3D toggle = Button(buttons, toggles[i], -3f + 2f * i, -2f);
			toggle.m_ID = 666 + i;
			if (i < 2)
				foreach (string state in new string[] { "No", "Yes" }) Shown(Part(toggle.gameObject, state, 0f, 0f));
		}
		Buttons(buttons);
		root.active = true;
	}

	/// <summary>
	/// The P key must stop time. Calibrating with an acceleration x of 0.3 must copy the filtered
	/// reading into TiltCalibration. The main-menu entry then returns to the front end at
	/// LEVELSELECT with time scale 1 and out of game.
	/// </summary>
	[Fact]
	public void PauseMenuCalibratesTiltAndItsMainMenuCancelsTheGameBackToTheFrontEnd()
	{
		Profile();
		PERSISTANTCONTROL.LoadGameStartScene();
		ThroughLoadingScene("s_ClowningAround_mobile");
		GuiCamera();
		PauseMenu();
		Frames(20);
		Input.s_Keys.Add(KeyCode.P);
		Frames(2);
		Assert.Equal(0f, Time.timeScale);
		Tap("title_main_Calibrate");
		Input.acceleration = new Vector3(0.3f, -0.2f, -0.9f);
		Frames(30);
		Tap("Calibrate");
		Assert.Equal(PERSISTANTCONTROL.AccelerometerFiltered, PERSISTANTCONTROL.TiltCalibration);
		Assert.True(PERSISTANTCONTROL.TiltCalibration.x > 0.25f);
		Tap("Done");
		Frames(20);
		Tap("title_main_MainMenu");
		Assert.True(LOADINGSCREEN.IsLoading);
		ThroughLoadingScene("s_NewFrontend_mobile");
		Frames(2);
		Assert.False(PERSISTANTCONTROL.m_InGameNow);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.LEVELSELECT, PERSISTANTCONTROL.m_MenuStartState);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Engine.s_Errors);
	}

	/// <summary>
	/// Credits opens from the extras entry and becomes enabled. The corner back button made by
	/// FrontEnd returns to EXTRAS and disables it.
	/// </summary>
	[Fact]
	public void CreditsOpenFromExtrasAndTheBackButtonReturns()
	{
		StartAt(FRONTENDCONTROLLER.MenuState.EXTRAS);
		Menu<EXTRASMENU>(Panel("Pref_Extras_mobile"), "title_extra_RestorePurchases", "FORCE_RESTORE_PURCHASES", "title_extra_Achievements", "ACHIEVEMENTS",
			"title_extra_HighScores", "HIGHSCORES", "title_extra_Credits", "CREDITS");
		CREDITS credits = Menu<CREDITS>(Panel("Pref_Credits_mobile"));
		FRONTENDCONTROLLER fe = FrontEnd();
		Frames(5);
		Tap("title_extra_Credits");
		Frames(2);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.CREDITS, fe.m_State);
		Assert.True(credits.m_bEnabled);
		Tap("cont_BackButton");
		Frames(2);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.EXTRAS, fe.m_State);
		Assert.False(credits.m_bEnabled);
		Assert.Empty(Engine.s_Errors);
	}
}
