/*
 * Runs the high-dive minigame end to end on the Stage harness. StartLevel does the setup. It edits
 * the level data to one dive with one square trick at fixed points, loads the scene, and builds
 * the named cameras, animations, HUD pieces and manager, configuring the manager before it is
 * switched on. The tests then tap whenever the jump gauge marker is past 0.75 and draw shapes as
 * touch strokes. Finally they check either the stored game score and the next scene, or the
 * tutorial text.
 */
using System;
using UnityEngine;
using Xunit;

public class HighDiveTests : Stage
{
	[Fact]
	public void OneDiveScoresItsTapsTrickAndWaterEntry()
	{
		HIGHDIVEMANAGER game = StartLevel(1);
		Frames(1);
		// Dummy_End sits at x = 1, so on the first frame the marker is expected near the start of
		// that span.
		Assert.True(GameObject.Find("HUD_JumpMeter_Point").transform.position.x < 0.25f);
		// This first tap uses touch id 1, while the gauge taps in TapOnGauge use id 2.
		Tap(1);
		int good = TapOnGauge(delegate { return game.m_iState == HIGHDIVEMANAGER.HDSTATE.BOARD; });
		// Expected jump points scale PointsForJump (100) by good/(good+1). For example, 3 good
		// taps give ceil(100 * 3 / 4) = 75.
		int jump = Mathf.CeilToInt(100 * ((float)good / (float)(good + 1)));
		// Waits at most 300 frames for the falling state, where the trick is drawn.
		for (int i = 0; i < 300 && game.m_iState != HIGHDIVEMANAGER.HDSTATE.FALL_LOOP; i++) Frames(1);
		// The prompt time is taken as the start of the next frame, which is when the drawn strokes
		// begin.
		float prompted = Time.time + Time.deltaTime;
		Draw(new Vector2(300, 350), new Vector2(450, 350), new Vector2(450, 200), new Vector2(300, 200), new Vector2(300, 350));
		// Expected speed bonus is 20% of the trick's 40 points, shrinking linearly with the time
		// spent against the square's sequence length. Drawing at once gives ceil(8) = 8; taking
		// half the length gives ceil(4) = 4.
		int bonus = Mathf.CeilToInt(40 * 0.2f * (1.0f - Mathf.Clamp01((Time.time - prompted) / JOHNDOECONTROLLER.GetSequenceLength((int)TRICKGESTURE.SQUARE))));
		Frames(135);
		// A second shape is drawn, then 200 frames let the dive finish. The total below allows
		// nothing beyond jump, trick, bonus and the 80 entry points.
		Draw(new Vector2(400, 380), new Vector2(280, 260), new Vector2(520, 260), new Vector2(400, 380));
		Frames(200);

		GAMERESULT last = LADATABASE.AllocGameResult(GAMETYPE.GAME_HIGHDIVE);
		PERSISTANTCONTROL.GetLastGameScore(last);
		Assert.Equal((uint)(jump + 40 + bonus + 80), last.TotalScore);
		Assert.Equal("s_LoadingScreen_mobile", Application.loadedLevelName);
		Assert.Empty(Engine.s_Errors);
	}

	[Fact]
	public void TutorialMovesOnAfterTheTapsItAsksFor()
	{
		// Level 10000 starts the tutorial run that this test checks.
		StartLevel(10000);
		TextMesh[] lines = TutorialHelper(new GameObject("Prefab_tut_Helper"));
		Frames(250);
		Assert.Equal("Tap the Screen when the Marker\nis in the red area", lines[0].text);
		// Exactly 9 gauge taps must land before the second helper line changes from the power-bar
		// text.
		Assert.Equal(9, TapOnGauge(delegate { return lines[1].text != "This builds up the power bar"; }));
		Assert.Empty(Engine.s_Errors);
		// Loads the frontend and runs one frame so the test ends outside the minigame scene.
		Application.LoadLevel("s_NewFrontend_mobile");
		Frames(1);
	}

	static HIGHDIVEMANAGER StartLevel(int level)
	{
		// The full-game purchase is marked before Boot so the profile created next finds high dive
		// unlocked, which the assert below confirms.
		RRInappBillingPluginKit.SetPurchasedForTest("game_full");
		Boot();
		PERSISTANTCONTROL.CreateMainProfile("Diver");
		Assert.True(PERSISTANTCONTROL.GetCurrentUnlockData()[GAMETYPE.GAME_HIGHDIVE].IsUnlocked());

		// Level data is edited on the LevelDetails object before the scene loads. Only index 0 of
		// each per-level array is set.
		HIGHDIVE_LEVELS levels = GameObject.FindGameObjectWithTag("LevelDetails").GetComponent<HIGHDIVE_LEVELS>();
		levels.PointsForJump = 100;
		levels.PointsForEntry = 80;
		levels.SecondsPerTrick[0] = 10;
		levels.JumpRegionLength[0] = 0.5f;
		HIGHDIVE_LEVEL dives = levels.m_LevelLookUp[0];
		dives.NumberDives[0] = 1;
		dives.NumberTricks[0] = 1;
		TRICK_DETAIL trick = new TRICK_DETAIL();
		trick.RequiredMovement = TRICKGESTURE.SQUARE;
		trick.ScoreOnSuccess = 40;
		dives.TrickDetails[0].Details = new TRICK_DETAIL[] { trick };
		PERSISTANTCONTROL.SetGame(GAMETYPE.GAME_HIGHDIVE);
		PERSISTANTCONTROL.SetGameDifficulty(DIFFICULTY.EASY);
		PERSISTANTCONTROL.SetGameLevel(level);
		Application.LoadLevel(PERSISTANTCONTROL.GetCurrentGameSceneName());
		Frames(1);

		GameObject guiCamera = new GameObject("GUICamera");
		guiCamera.tag = "GUICamera";
		guiCamera.AddComponent<Camera>();
		// Named objects are created with one-second clips under the names the animations are
		// played by.
		Clips(Part(new GameObject("DiveCharacterDummy"), "Diver", null), "Idle Stance", "Dive - initial jump", "Dive - main jump", "Dive - arc to apex", "Dive - Fall to camera cut", "Dive Water Entry");
		Clips(Part(new GameObject("FallCharacterDummy"), "Diver", null), "Dive - Idle Stance", "trick - forward sumersaut", "Fall - panic", "Dive Water Entry", "Water Entry Idle");
		Clips(new GameObject("StuntHighDive_Board-Top"), "Spring - initial jump", "Spring - main jump", "Spring - arc").gameObject.AddComponent<ANIMATIONCONTROLLER>();
		Clips(new GameObject("StuntHighDive_Pool"), "Impact_Bounce");
		foreach (string name in new string[] { "Main Camera_Up - close", "Main Camera - Scroll", "Main Camera - Floor" })
			new GameObject(name).tag = "MainCamera";
		SCROLLCAMERA scroll = GameObject.Find("Main Camera - Scroll").AddComponent<SCROLLCAMERA>();
		scroll.m_Dummy = Part(scroll.gameObject, "Dummy", null);
		foreach (string name in new string[] { "DiveScoreDummy", "ScrollScoreDummy", "ScrollBonusDummy", "SPLASH_BEGIN", "SPLASH_END", "FallIdlePosition",
			"WaterEntryPosition", "Main Area", "DiveOnly", "SplashOnly", "_LightMappingSplash", "_LightMappingDive", "Scroll Area" })
			new GameObject(name);

		GameObject power = Hud("HUD_PowerBar", "HUD_PowerMeter_star", "HUD_PowerMeter_starHit", "Mask", "HUD_PowerMeter_guage");
		power.transform.FindChild("Mask").animation.AddClip(new AnimationClip("JuggleMaskAnim", 1f));
		power.AddComponent<POWERMETER3D>();
		Hud("HUD_HighDiveGuage", "Start_Dummy", "End_Dummy", "HUD_HighDiveGuage_pos", "Mask", "HUD_HighDiveGuage").AddComponent<GUIDIVERSCROLL>();
		GameObject jump = Hud("HUD_JumpMeter", "HUD_JumpMeter_Point", "Dummy_Start", "Dummy_End", "HUD_JumpMeter_ZoneA", "HUD_JumpMeter_ZoneB", "HUD_JumpMeter_ZoneC");
		// Moves Dummy_End one unit right, giving the gauge an x span from the origin that the
		// marker's x is read against.
		jump.transform.FindChild("Dummy_End").position = Vector3.right;
		jump.AddComponent<JUMPGUAGECONTROLLER>();
		GameObject score = new GameObject("HUD_Score");
		score.AddComponent<TextMesh>();
		score.AddComponent<GUISCORE>();

		GameObject popup = Engine.Prefab("ScorePopup");
		GameObject popupText = Engine.Prefab("Text");
		popupText.transform.parent = popup.transform;
		popupText.AddComponent<Renderer>();
		popupText.AddComponent<TextMesh>();
		popupText.AddComponent<SCOREPOPUP>();
		GameObject manager = new GameObject("HighDiveManager");
		// The manager stays inactive while components and prefab fields are added, so they are all
		// set by the time it is switched on.
		manager.active = false;
		manager.AddComponent<GUICONTROLLERHIGHDIVE>();
		HIGHDIVEMANAGER game = manager.AddComponent<HIGHDIVEMANAGER>();
		game.m_ScorePrefab = popup;
		game.m_WaterParticle = Engine.Prefab("WaterSplash");
		manager.active = true;
		return game;
	}

	/// <summary>
	/// Adds an Animation to the object with a one-second clip for each name, and returns it.
	/// </summary>
	static Animation Clips(GameObject go, params string[] clips)
	{
		Animation anim = go.AddComponent<Animation>();
		foreach (string clip in clips) anim.AddClip(new AnimationClip(clip, 1f));
		return anim;
	}

	/// <summary>
	/// Creates a HUD root, and gives each named part a Renderer with a fresh Material plus an
	/// Animation.
	/// </summary>
	static GameObject Hud(string name, params string[] parts)
	{
		GameObject hud = new GameObject(name);
		foreach (string part in parts)
		{
			GameObject go = Part(hud, part, null);
			go.AddComponent<Renderer>().sharedMaterial = new Material();
			go.AddComponent<Animation>();
		}
		return hud;
	}

	/// <summary>
	/// Each pass either taps, when the marker is past x 0.75, or advances one frame. It stops after
	/// 600 passes or once going returns false, and returns the number of taps made.
	/// </summary>
	static int TapOnGauge(Func<bool> going)
	{
		Transform gauge = GameObject.Find("HUD_JumpMeter_Point").transform;
		int taps = 0;
		for (int i = 0; i < 600 && going(); i++)
		{
			if (gauge.position.x > 0.75f)
			{
				Tap(2);
				taps++;
			}
			else Frames(1);
		}
		return taps;
	}

	/// <summary>
	/// A tap is a Began and an Ended touch at screen point (400, 240), both with the given id.
	/// </summary>
	static void Tap(int id)
	{
		Touch(id, TouchPhase.Began, 400, 240);
		Touch(id, TouchPhase.Ended, 400, 240);
	}
}
