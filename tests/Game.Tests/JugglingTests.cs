/*
 * Runs the juggling minigame through the Stage harness. Begin sets up one easy level with a
 * 45-second run, a 6-second spawn interval and a single U trick worth 500. It loads the scene,
 * builds the named objects, and configures the tap generator and manager before switching them on.
 * NextTarget advances frames until a tap target appears that it has not returned before, tracked
 * in m_Seen, and gives its screen point from m_Camera. The tests then tap after set delays and
 * check the stored score, or that the tutorial moves on. Each test unregisters the generator's tap
 * callback afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class JugglingTests : Stage
{
	/// <summary>
	/// Set by GuiCamera. Begin calls that twice, so the camera built after the scene load is the
	/// one NextTarget projects with.
	/// </summary>
	Camera m_Camera;
	RANDOMTAPGENERATOR m_Taps;
	/// <summary>
	/// Holds every tap target NextTarget has already returned, so no target is handed back twice.
	/// </summary>
	List<GameObject> m_Seen = new List<GameObject>();

	[Fact]
	public void TapsAndATrickGiveTheScoreTheRulesSet()
	{
		Begin(1);
		// The balls start hidden. A trigger enter from BallsInView with each ball's collider must
		// turn its renderer on.
		GameObject view = new GameObject("BallsInView");
		view.AddComponent<BoxCollider>();
		view.AddComponent<JUGGLEBALLRENDERENABLE>();
		try
		{
			Frames(2);
			Renderer[] balls = GameObject.Find("Juggler_F_Balls").GetComponentsInChildren<Renderer>();
			Assert.False(balls[0].enabled);
			foreach (Renderer ball in balls) Engine.SendMessage(view, "OnTriggerEnter", ball.collider);
			Assert.True(balls[0].enabled && balls[1].enabled && balls[2].enabled);

			// Seconds to wait after each target appears. Their expected tap scores are 10, 50, 20
			// and 100 three times, so TapScore is 380.
			float[] earlyGoodLateAndThreePerfect = { 1f, 3.5f, 4.7f, 4f, 4f, 4f };
			foreach (float seconds in earlyGoodLateAndThreePerfect)
			{
				Vector2 target = NextTarget();
				// Converts at 30 frames per second, less one for the frame NextTarget already ran.
				// For example, 3.5 s gives 104 frames.
				Frames((int)(seconds * 30f) - 1);
				Touch(0, TouchPhase.Began, target.x, target.y);
				Touch(0, TouchPhase.Ended, target.x, target.y);
			}
			Frames(5);
			DrawU();
			Frames(600);

			JUGGLINGRESULT result = (JUGGLINGRESULT)LADATABASE.AllocGameResult(GAMETYPE.GAME_JUGGLING);
			PERSISTANTCONTROL.GetLastGameScore(result);
			Assert.Equal(10f + 50f + 20f + 3 * 100f, result.TapScore);
			Assert.Equal(500f * 2, result.TrickScore);
			// 380 tap points plus 1000 trick points gives 1380.
			Assert.Equal(1380u, result.TotalScore);
			Assert.Empty(Engine.s_Errors);
		}
		finally
		{
			// The generator's callback and static state would otherwise carry into the next test.
			TOUCHINPUT.UnRegisterFingerDownCallback(m_Taps.OnTap);
			RANDOMTAPGENERATOR.Purge();
		}
	}

	[Fact]
	public void TutorialMovesOnFromTappingOnceNineStarsAreHit()
	{
		Begin(10000);
		TextMesh[] text = TutorialHelper(new GameObject("Prefab_tut_Helper_JG"));
		try
		{
			// Waits up to 400 frames for the first tutorial prompt.
			for (int frame = 0; frame < 400 && !Shows(text, "Tap on the spinning stars"); frame++) Frames(1);
			for (int i = 0; i < 9; i++)
			{
				// Before the ninth tap, 70 idle frames must not advance the text. This shows the
				// step depends on the taps, not on time.
				if (i == 8)
				{
					Frames(70);
					Assert.False(Shows(text, "Try to get Perfect scores"));
				}
				Vector2 target = NextTarget();
				Frames(10);
				Touch(0, TouchPhase.Began, target.x, target.y);
				Touch(0, TouchPhase.Ended, target.x, target.y);
			}
			Frames(61);
			Assert.True(Shows(text, "Try to get Perfect scores"));
			Assert.Empty(Engine.s_Errors);
		}
		finally
		{
			TOUCHINPUT.UnRegisterFingerDownCallback(m_Taps.OnTap);
			RANDOMTAPGENERATOR.Purge();
		}
	}

	void Begin(int level)
	{
		RRInappBillingPluginKit.SetPurchasedForTest("game_full");
		Boot();
		GuiCamera();
		PERSISTANTCONTROL.CreateMainProfile("Juggler");
		Frames(1);
		// For juggling, the unlock check passes true.
		Assert.True(PERSISTANTCONTROL.GetCurrentUnlockData()[GAMETYPE.GAME_JUGGLING].IsUnlocked(true));

		JUGGLING_LEVELS data = GameObject.FindGameObjectWithTag("LevelDetails").GetComponent<JUGGLING_LEVELS>();
		data.SecondsPerTrick[0] = 10;
		JUGGLE_LEVEL first = data.m_LevelLookUp[0];
		first.SecondsPerLevel[0] = 45;
		first.SpawnInterval[0] = 6f;
		first.JugglesPerBar[0] = 10;
		first.NumberTricks[0] = 1;
		TRICK_DETAIL trick = new TRICK_DETAIL();
		trick.StuntType = (int)JUGGLINGMANAGER.JUGGLETRICKS.UNDER_LEGS;
		trick.RequiredMovement = TRICKGESTURE.U;
		trick.ScoreOnSuccess = 500;
		first.TrickDetails[0].Details = new TRICK_DETAIL[] { trick };

		PERSISTANTCONTROL.SetGame(GAMETYPE.GAME_JUGGLING);
		PERSISTANTCONTROL.SetGameDifficulty(DIFFICULTY.EASY);
		PERSISTANTCONTROL.SetGameLevel(level);
		Application.LoadLevel("s_Juggling_mobile");
		Frames(1);

		GuiCamera();
		foreach (string hud in new string[] { "HUD_Score", "HUD_Timer", "HUD_Counter" }) new GameObject(hud).AddComponent<TextMesh>();
		new GameObject("ScoreDummy");
		string[] moves = { "0Ball Idle Loop", "0Ball into 3Ball Juggle", "3Ball Juggle Loop", "Trick - Under Legs" };
		Clips(new GameObject("Juggler_F").AddComponent<Animation>(), moves);
		GameObject balls = new GameObject("Juggler_F_Balls");
		Clips(balls.AddComponent<Animation>(), moves);
		Clips(balls.animation, "Offscreen Idle");
		// The three balls are children with a Renderer and a SphereCollider. These are the
		// renderers the first test enables.
		foreach (string ball in new string[] { "Sphere03", "Sphere04", "Sphere05" }) Child(balls, ball, typeof(Renderer), typeof(SphereCollider));

		GameObject taps = new GameObject("TapGenerator");
		// The generator stays inactive until its prefabs, lifetime and display flag are set.
		taps.active = false;
		m_Taps = taps.AddComponent<RANDOMTAPGENERATOR>();
		m_Taps.m_Display = true;
		m_Taps.m_LifeTime = 4f;
		m_Taps.m_TargetPrefab = Prefab("TapTarget", typeof(Animation), typeof(ANIMATIONCONTROLLER));
		m_Taps.m_TargetPrefab.tag = "TapTarget";
		Clips(m_Taps.m_TargetPrefab.GetComponentInChildren<Animation>(), "UI_TapLocation_on_anim", "UI_TapLocation_fail_end_anim", "UI_TapLocation_win_end_anim");
		m_Taps.m_SuccessPFXPrefab = Engine.Prefab("TapWin");
		m_Taps.m_FailedPFXPrefab = Engine.Prefab("TapFail");
		taps.active = true;

		GameObject manager = new GameObject("JugglingManager");
		manager.active = false;
		JUGGLINGMANAGER juggling = manager.AddComponent<JUGGLINGMANAGER>();
		juggling.m_TapScorePrefab = Prefab("TapScore", typeof(TextMesh), typeof(Renderer), typeof(SCOREPOPUP));
		juggling.m_ScorePrefab = Prefab("Score", typeof(TextMesh), typeof(Renderer), typeof(SCOREPOPUP));
		manager.AddComponent<GUICONTROLLERJUGGLING>();
		manager.AddComponent<PHYSXJUGBALL>();
		manager.active = true;
	}

	void GuiCamera()
	{
		GameObject cam = new GameObject("GUICamera");
		cam.tag = "GUICamera";
		m_Camera = cam.AddComponent<Camera>();
	}

	static void Clips(Animation anim, params string[] clips)
	{
		foreach (string clip in clips) anim.AddClip(new AnimationClip(clip, 1f));
	}

	/// <summary>
	/// A child of a prefab is made as a prefab too, then parented, and gets each listed component
	/// type.
	/// </summary>
	static GameObject Child(GameObject parent, string name, params System.Type[] parts)
	{
		GameObject go = parent.m_Prefab ? Engine.Prefab(name) : new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (System.Type part in parts) go.AddComponent(part);
		return go;
	}

	/// <summary>
	/// Returns a prefab root whose components sit on a single child named name + "_Part". This is
	/// why the Animation is fetched with GetComponentInChildren.
	/// </summary>
	static GameObject Prefab(string name, params System.Type[] parts)
	{
		GameObject root = Engine.Prefab(name);
		Child(root, name + "_Part", parts);
		return root;
	}

	/// <summary>
	/// True if either of the first two helper lines shows the given text.
	/// </summary>
	static bool Shows(TextMesh[] text, string line)
	{
		return text[0].text == line || text[1].text == line;
	}

	/// <summary>
	/// Runs one frame at a time for up to 300 frames. On each frame it returns the screen point of
	/// the first TapTarget-tagged object not yet seen, and records it. The test fails if none
	/// appears.
	/// </summary>
	Vector2 NextTarget()
	{
		for (int frame = 0; frame < 300; frame++)
		{
			Frames(1);
			foreach (GameObject go in GameObject.FindGameObjectsWithTag("TapTarget"))
			{
				if (m_Seen.Contains(go)) continue;
				m_Seen.Add(go);
				Vector3 p = m_Camera.WorldToScreenPoint(go.transform.position);
				return new Vector2(p.x, p.y);
			}
		}
		Assert.Fail("No tap target appeared");
		return Vector2.zero;
	}

	/// <summary>
	/// Draws a U with touch id 1. It goes from (400, 400) down to y 150, across to x 650, and up to
	/// y 400, in 25-unit steps of 10 moves per side.
	/// </summary>
	static void DrawU()
	{
		Touch(1, TouchPhase.Began, 400, 400);
		for (int y = 375; y >= 150; y -= 25) Touch(1, TouchPhase.Moved, 400, y);
		for (int x = 425; x <= 650; x += 25) Touch(1, TouchPhase.Moved, x, 150);
		for (int y = 175; y <= 400; y += 25) Touch(1, TouchPhase.Moved, 650, y);
		Touch(1, TouchPhase.Ended, 650, 400);
	}
}
