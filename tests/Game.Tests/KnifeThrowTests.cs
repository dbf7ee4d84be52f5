/*
 * Builds a minimal knife-throwing scene by hand, drives it with simulated tilt and touch input,
 * then checks the recorded result and the tutorial's text. Scene sets purchase and profile state
 * and loads the game scene. It then overwrites every level's tuning and creates each named or
 * tagged object the manager is handed, switching the manager on only at the end. The tests chain
 * Tilt and Throw as their input steps, and Said reads back the tutorial's two text lines.
 */
using UnityEngine;
using Xunit;

public class KnifeThrowTests : Stage
{
	/// <summary>
	/// Creates a named prefab object under parent. localPosition is set after parenting, so the
	/// offset is relative to parent rather than to the world.
	/// </summary>
	static GameObject Part(GameObject parent, string name, Vector3 localPos)
	{
		GameObject go = Engine.Prefab(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPos;
		return go;
	}

	/// <summary>
	/// Creates a named object with a TextMesh and a Renderer. A null parent leaves it at the scene
	/// root, as the three HUD text objects are.
	/// </summary>
	static GameObject Text(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<TextMesh>();
		go.AddComponent<Renderer>();
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	static void Scene(int level)
	{
		// Marks the full game as bought before Boot, so the unlock assertion below can hold for
		// the knife-throw game.
		RRInappBillingPluginKit.SetPurchasedForTest("game_full");
		Boot();
		PERSISTANTCONTROL.CreateMainProfile("Knife");
		Assert.True(PERSISTANTCONTROL.GetCurrentUnlockData()[GAMETYPE.GAME_KNIFETHROW].IsUnlocked());
		PERSISTANTCONTROL.SetGame(GAMETYPE.GAME_KNIFETHROW);
		PERSISTANTCONTROL.SetGameDifficulty(DIFFICULTY.EASY);
		PERSISTANTCONTROL.SetGameLevel(level);
		Application.LoadLevel(PERSISTANTCONTROL.GetCurrentGameSceneName());
		// One frame passes after the scene load so the LevelDetails object can be found by tag.
		Frames(1);

		KNIFETHROW_LEVELS levels = GameObject.FindGameObjectWithTag("LevelDetails").GetComponent<KNIFETHROW_LEVELS>();
		levels.PointsPerBalloon = 50;
		levels.PointsPerBonus = 30;
		levels.PointsPerSecondRemain = 10;
		// All ten levels get identical tuning: one balloon, one board, and 20 seconds and two
		// knives for each difficulty. The tests therefore do not depend on which slot a level
		// number maps to.
		levels.m_LevelLookUp = new KNIFETHROWLEVEL[10];
		for (int i = 0; i < 10; i++)
		{
			KNIFETHROWLEVEL l = new KNIFETHROWLEVEL();
			l.m_LevelNumBalloons = 1;
			l.m_NumBoards = 1;
			LOLLIPOPPATTERN lolly = new LOLLIPOPPATTERN();
			// One shared pattern with a 100-second timeout is used for every difficulty. The
			// timeout is longer than the 20-second round.
			lolly.fTimeOut = 100f;
			for (int d = 0; d < 3; d++)
			{
				// The three per-difficulty arrays are indexed here without being allocated, so
				// they must already exist on a new KNIFETHROWLEVEL.
				l.m_LevelNumSeconds[d] = 20;
				l.m_LevelNumKnives[d] = 2;
				l.m_LollyPatterns[d] = new LOLLYPATTERNLIST();
				l.m_LollyPatterns[d].m_Patterns = new LOLLIPOPPATTERN[] { lolly };
			}
			levels.m_LevelLookUp[i] = l;
		}

		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<EVENTCAMERA>();
		cam.transform.position = new Vector3(1f, 1.5f, -8f);
		new GameObject("GUICamera").AddComponent<Camera>().gameObject.tag = "GUICamera";
		Animation thrower = new GameObject("KnifeThrower_M").AddComponent<Animation>();
		foreach (string clip in new string[] { "Low Arm Idle", "High Arm Raise", "Raise Arm", "Throw" })
			thrower.AddClip(new AnimationClip(clip, 0.5f));
		new GameObject("HUD_Reticule").AddComponent<Renderer>();
		Text("HUD_Counter", null);
		Text("HUD_Score", null);
		Text("HUD_Timer", null);

		// Builds the hierarchy board, swing arm, wheel, then balloon anchor. A bonus dummy on the
		// arm carries three lollipop sticks, BonusB1 to BonusB3, each with a Sweet child 1.3 units
		// to its left.
		GameObject board = Engine.Prefab("prop_TargetBoard");
		GameObject arm = Part(board, "prop_TargetBoard_SwingArm", Vector3.zero);
		GameObject wheel = Part(arm, "prop_TargetBoard_Wheel", new Vector3(0f, 1.5f, 0f));
		wheel.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		Part(wheel, "BalloonAnchor", Vector3.zero).AddComponent<Rigidbody>();
		GameObject bonus = Part(arm, "dum_Bonus", new Vector3(0f, 1.5f, 0f));
		for (int k = 1; k <= 3; k++)
		{
			GameObject stick = Part(bonus, "prop_TargetBoard_BonusB" + k, Vector3.zero);
			stick.AddComponent<LOLLIPOP>();
			Part(stick, "Sweet", new Vector3(-1.3f, 0f, 0f));
		}

		GameObject balloon = Engine.Prefab("Balloon");
		balloon.tag = "BalloonInstance";
		balloon.AddComponent<Renderer>();
		balloon.AddComponent<SphereCollider>();
		balloon.AddComponent<SpringJoint>();

		GameObject knife = Engine.Prefab("Knife");
		knife.tag = "KnifeInstance";
		knife.AddComponent<Rigidbody>();
		knife.AddComponent<AudioSource>();
		knife.AddComponent<KNIFE>();
		GameObject tip = Part(knife, "KnifeTip", Vector3.zero);
		tip.AddComponent<AudioSource>();
		tip.AddComponent<KNIFETIP>();

		GameObject score = Engine.Prefab("ScorePopup");
		GameObject scoreText = Part(score, "Text", Vector3.zero);
		scoreText.AddComponent<TextMesh>();
		scoreText.AddComponent<Renderer>();
		scoreText.AddComponent<SCOREPOPUP>();

		BOARDPATTERN still = new BOARDPATTERN();
		still.m_SwingArm = new SWINGARM();
		still.m_Wheel = new WHEEL();
		GameObject go = new GameObject("go_KnifeThrowingManager");
		// The manager object stays inactive while its fields are filled and is activated last, so
		// its components start with every prefab reference already set.
		go.active = false;
		go.AddComponent<AudioSource>();
		go.AddComponent<GUICONTROLLER>();
		KNIFETHROWMANAGER man = go.AddComponent<KNIFETHROWMANAGER>();
		man.m_KnifeBoardObject = board;
		man.m_BalloonGameObject = balloon;
		man.m_KnifeObject = knife;
		man.m_HoldingKnifeObject = Engine.Prefab("HoldingKnife");
		man.m_EmptyGameObject = Engine.Prefab("Empty");
		man.ScorePrefab = score;
		man.m_BoardPatterns = new BOARDPATTERN[] { still };
		go.active = true;
	}

	static void Tilt(float sideways)
	{
		// The x and z values of -0.7 stay fixed and only y varies. In the round test, 0.11 is
		// followed by a throw that lands at the balloon, and -0.2 by the throw that hits a bonus.
		Input.acceleration = new Vector3(-0.7f, sideways, -0.7f);
		Frames(30);
	}

	static GameObject Throw()
	{
		// A Began then Ended touch at one point is a tap. The newest knife is taken as the last
		// element of the tag search, so this relies on that array's order.
		Touch(0, TouchPhase.Began, 400, 240);
		Touch(0, TouchPhase.Ended, 400, 240);
		Frames(20);
		GameObject[] knives = GameObject.FindGameObjectsWithTag("KnifeInstance");
		return knives[knives.Length - 1];
	}

	[Fact]
	public void RoundScoresBalloonBonusAndSecondsLeft()
	{
		Scene(1);
		Tilt(0.11f);
		GameObject knife = Throw();
		GameObject balloon = GameObject.FindGameObjectWithTag("BalloonInstance");
		Assert.True((knife.transform.position - balloon.transform.position).magnitude < 0.1f);
		// The trigger is sent to the knife tip by hand so the pop does not rest on physics. The
		// distance check above first confirms the knife reached the balloon.
		Engine.SendMessage(knife.transform.FindChild("KnifeTip").gameObject, "OnTriggerEnter", balloon.collider);
		Tilt(-0.2f);
		Throw();
		Frames(100);

		KNIFETHROWRESULT res = new KNIFETHROWRESULT();
		res.Game = GAMETYPE.GAME_KNIFETHROW;
		PERSISTANTCONTROL.GetLastGameScore(res);
		Assert.Equal(1, res.NumBalloonsPopped);
		Assert.Equal(1, res.NumBonusHits);
		Assert.Equal(17, res.NumSecondsRemaining);
		// Matches the level points set in Scene: 50 per balloon + 30 per bonus + 10 per second
		// left. That is 50 + 30 + 17 × 10 = 250, with 17 of the 20 seconds remaining.
		Assert.Equal(50u + 30u + 17u * 10u, res.TotalScore);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.RESULTS, PERSISTANTCONTROL.m_MenuStartState);
		Assert.Empty(Engine.s_Errors);
	}

	[Fact]
	public void TutorialWaitsForTiltThenMovesOn()
	{
		// Level 10000 makes the manager object carry KNIFETHROWMANAGER_TUTORIAL instead of
		// KNIFETHROWMANAGER, as asserted below.
		Scene(10000);
		GameObject helpers = new GameObject("Tutorial_Helpers");
		helpers.AddComponent<TUTORIAL_HELPER>();
		GameObject lines = new GameObject("Text");
		lines.transform.parent = helpers.transform;
		lines.AddComponent<TEXT_FADE>();
		Text("Line1", lines);
		Text("Line2", lines);
		new GameObject("Prefab_tut_Pointer").AddComponent<FADEOBJECT>().transform.parent = helpers.transform;
		new GameObject("Prefab_tut_Pointer_Down").AddComponent<FADEOBJECT>().transform.parent = helpers.transform;
		Frames(220);
		GameObject go = GameObject.Find("go_KnifeThrowingManager");
		Assert.Null(go.GetComponent<KNIFETHROWMANAGER>());
		Assert.NotNull(go.GetComponent<KNIFETHROWMANAGER_TUTORIAL>());
		// Before any tilt the first line is empty. A level tilt of 0 then fills it while the
		// second line stays the same.
		Assert.Equal(new string[] { "", "TILT SCREEN to look around" }, Said(helpers));
		Tilt(0f);
		Assert.Equal(new string[] { "You can PRESS MENU to pause\nand adjust tilt settings", "TILT SCREEN to look around" }, Said(helpers));
		Assert.Empty(Engine.s_Errors);
	}

	static string[] Said(GameObject helpers)
	{
		// Expects at least two TextMesh children, in the order Line1 then Line2.
		TextMesh[] lines = helpers.GetComponentsInChildren<TextMesh>();
		return new string[] { lines[0].text, lines[1].text };
	}
}
