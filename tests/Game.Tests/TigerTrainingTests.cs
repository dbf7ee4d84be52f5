/*
 * Builds a minimal tiger-training scene by hand and drives it with screen touches. Play boots the
 * game, records the full purchase, creates a profile and selects the game, difficulty and level.
 * It replaces the level table, then assembles the trainer, score popup and podium prefabs, and
 * finally the manager. PodiumX turns a podium into a screen x, so SwipeUp, Tap and Draw can aim at
 * it. Each test destroys its scene in a finally block so a failing assert leaves nothing behind.
 */
using UnityEngine;
using Xunit;

public class TigerTrainingTests : Stage
{
	GameObject m_Scene;

	/// <summary>
	/// Clip lengths are picked by exact name match: 7 s, 3.5 s or 2 s for the three named clips and
	/// 1 s for any other. ANIMATIONCONTROLLER is added only after all the clips are in place.
	/// </summary>
	static void Controlled(GameObject go, params string[] clips)
	{
		Animation anim = go.AddComponent<Animation>();
		foreach (string name in clips) anim.AddClip(new AnimationClip(name, name == "Jump to podium eat meat" ? 7.0f : name == "Catch Meat" ? 3.5f : name == "Throw Meat" ? 2.0f : 1.0f));
		go.AddComponent<ANIMATIONCONTROLLER>();
	}

	void Play(int level)
	{
		Boot();
		// Recorded before the profile exists, so the unlock check right after profile creation
		// already sees tiger training as bought.
		RRInappBillingPluginKit.SetPurchasedForTest("game_full");
		m_Scene = new GameObject("Scene");
		GameObject cam = Part(m_Scene, "Main Camera", "MainCamera");
		cam.transform.position = new Vector3(0, 1.5f, -10);
		cam.AddComponent<Camera>();
		Part(m_Scene, "GUI Camera", "GUICamera").AddComponent<Camera>();
		PERSISTANTCONTROL.CreateMainProfile("Tester");
		Assert.True(PERSISTANTCONTROL.GetCurrentUnlockData()[GAMETYPE.GAME_TIGERTRAINING].IsUnlocked());
		PERSISTANTCONTROL.SetGame(GAMETYPE.GAME_TIGERTRAINING);
		PERSISTANTCONTROL.SetGameDifficulty(DIFFICULTY.EASY);
		PERSISTANTCONTROL.SetGameLevel(level);

		// The level details come from Boot, and their tables are overwritten here.
		TIGERTRAINING_LEVELS levels = GameObject.FindGameObjectWithTag("LevelDetails").GetComponent<TIGERTRAINING_LEVELS>();
		levels.SecondsPerHungerBar = new int[] { 30, 20, 10 };
		// Every one of the ten levels on every difficulty gets 30 seconds, two tigers and a single
		// SQUARE trick worth 100. Index d runs 0 to 2 into arrays that TIGERTRAINING_LEVEL must
		// already allocate with at least three entries.
		levels.m_LevelLookUp = new TIGERTRAINING_LEVEL[10];
		for (int i = 0; i < 10; i++)
		{
			levels.m_LevelLookUp[i] = new TIGERTRAINING_LEVEL();
			for (int d = 0; d < 3; d++)
			{
				TRICK_DETAIL trick = new TRICK_DETAIL();
				trick.StuntType = 0;
				trick.RequiredMovement = TRICKGESTURE.SQUARE;
				trick.ScoreOnSuccess = 100;
				levels.m_LevelLookUp[i].SecondsPerLevel[d] = 30;
				levels.m_LevelLookUp[i].NumberTigers[d] = 2;
				levels.m_LevelLookUp[i].NumberTricks[d] = 1;
				levels.m_LevelLookUp[i].TrickDetails[d] = new TRICK_LIST();
				levels.m_LevelLookUp[i].TrickDetails[d].Details = new TRICK_DETAIL[] { trick };
			}
		}

		foreach (string hud in new string[] { "HUD_Timer", "HUD_Score", "HUD_Modifier" }) Part(m_Scene, hud, null).AddComponent<TextMesh>();
		// Two positions, at x −2 and x 2, one for each of the two tigers the table asks for.
		Part(m_Scene, "_PodiumPositions/2_Tiger/Left", null).transform.position = new Vector3(-2, 0, 0);
		Part(m_Scene, "_PodiumPositions/2_Tiger/Right", null).transform.position = new Vector3(2, 0, 0);

		GameObject meat = Engine.Prefab("Meat");
		meat.AddComponent<MEATTHROW>();
		GameObject trainer = Part(m_Scene, "Trainer", "TIGERTRAINER");
		Controlled(trainer, "Idle", "Whip", "Throw Meat");
		Part(trainer, "MeatInHand", null).AddComponent<Renderer>();
		TIGERTRAINER tt = trainer.AddComponent<TIGERTRAINER>();
		// The same object Part created one line above, looked up again by name.
		tt.MeatInHand = trainer.transform.FindChild("MeatInHand").gameObject;
		tt.MeatLeaveDummy = Part(trainer, "MeatLeave", null);
		tt.MeatPrefab = meat;

		GameObject score = Engine.Prefab("ScorePopup");
		GameObject text = Part(score, "Text", null);
		text.AddComponent<TextMesh>();
		text.AddComponent<Renderer>();
		text.AddComponent<SCOREPOPUP>();

		GameObject pod = Engine.Prefab("TigerPodium");
		Part(pod, "MeatPodiumDummy", null);
		Part(pod, "MeatCatchDummy", null);
		Part(pod, "ScoreDummy", null);
		GameObject podium = Part(pod, "Stand/Podium", "Podium");
		podium.AddComponent<SphereCollider>();
		Controlled(Part(podium, "Pref_PodiumHiLight", null), "anim_TigerHiLight_on", "anim_TigerHiLight_off");
		Controlled(Part(podium, "Pref_TigerSpotLight", null), "anim_TigerSpot_on", "anim_TigerSpot_off");
		podium.AddComponent<PODIUM>();
		GameObject hunger = Part(pod, "Cat/HUD_HungerLevel", null);
		Controlled(hunger, "anim_TigerHunger");
		Part(hunger, "HUD_HungerLevelHiLight", null).AddComponent<Renderer>();
		GameObject podiumMeat = Part(pod, "Cat/PodiumMeat", null);
		Controlled(podiumMeat, "Jump to Podium Eat Meat", "Catch Meat");
		podiumMeat.AddComponent<Renderer>();
		GameObject cat = Part(pod, "Cat/Tiger", null);
		Controlled(cat, "Walk into Sit", "Sit Loop", "Walk", "Walk with Growl", "Jump to podium eat meat", "Podium - Idle", "Trick - Jump Hop");
		TIGER tiger = cat.AddComponent<TIGER>();
		tiger.m_PodiumMeat = podiumMeat;
		tiger.m_ScorePrefab = score;

		// Added last, with its podium prefab set afterwards, once every object it works with is in
		// the scene.
		TIGERMANAGER game = Part(m_Scene, "Manager", "GameController").AddComponent<TIGERMANAGER>();
		game.m_TigerPodiumPrefab = pod;
	}

	static float PodiumX(GameObject podium)
	{
		// Only the screen x is used; every touch helper supplies its own fixed y.
		return FRONTENDCONTROLLER.SceneCamera.WorldToScreenPoint(podium.transform.position).x;
	}

	static void SwipeUp(float x)
	{
		// Touch id 0 rises from y 100 to 200 in two moves and costs four frames.
		Touch(0, TouchPhase.Began, x, 100);
		Touch(0, TouchPhase.Moved, x, 150);
		Touch(0, TouchPhase.Moved, x, 200);
		Touch(0, TouchPhase.Ended, x, 200);
	}

	static void Tap(float x)
	{
		Touch(0, TouchPhase.Began, x, 100);
		Touch(0, TouchPhase.Ended, x, 100);
	}

	[Fact]
	public void AFedTigerDoesItsTrickWithTheBonusForTheOtherTigerOnItsPodium()
	{
		Play(1);
		try
		{
			Frames(2);
			GameObject[] podiums = GameObject.FindGameObjectsWithTag("Podium");
			Assert.Equal(2, podiums.Length);
			SwipeUp(PodiumX(podiums[0]));
			SwipeUp(PodiumX(podiums[1]));
			// 330 frames leave time for both tigers to reach their podiums.
			Frames(330);
			Assert.True(podiums[0].GetComponent<PODIUM>().HasTigerOn());
			Assert.True(podiums[1].GetComponent<PODIUM>().HasTigerOn());

			Tap(PodiumX(podiums[0]));
			// A closed square with 200-pixel sides, traced with touch id 7 in 42 steps, matching
			// the SQUARE movement the table requires.
			Draw(new Vector2(300, 350), new Vector2(500, 350), new Vector2(500, 150), new Vector2(300, 150), new Vector2(300, 350));
			Frames(600);

			TIGERTRAININGRESULT result = (TIGERTRAININGRESULT)LADATABASE.AllocGameResult(GAMETYPE.GAME_TIGERTRAINING);
			PERSISTANTCONTROL.GetLastGameScore(result);
			// 125 is the trick's 100 plus 25 that, per the test's name, comes from the other tiger
			// being on its podium.
			Assert.Equal(125u, result.TotalScore);
			Assert.Equal(125, result.TrickScore);
			Assert.Equal(1, result.NumTricksPerformed);
			Assert.True(LOADINGSCREEN.IsLoading);
			Assert.Empty(Engine.s_Errors);
		}
		finally
		{
			Object.DestroyImmediate(m_Scene);
		}
	}

	[Fact]
	public void TheTutorialMovesOnToTheSecondTigerOnceTheFirstIsFedWhereItPoints()
	{
		Play(10000);
		TextMesh[] lines = TutorialHelper(Part(m_Scene, "Prefab_tut_Helper", null));
		try
		{
			Frames(2);
			GameObject[] podiums = GameObject.FindGameObjectsWithTag("Podium");
			SwipeUp(PodiumX(podiums[0]));
			Frames(240);
			// After the first swipe, the first line still shows the swipe instruction.
			Assert.Equal("Swipe up on the podium to\nthrow a steak", lines[0].text);
			SwipeUp(PodiumX(podiums[1]));
			Frames(100);
			Assert.Equal("You can PRESS MENU to pause,\nrestart, or exit a game.", lines[1].text);

			SwipeUp(PodiumX(podiums[0]));
			Frames(300);
			// A second swipe on the first podium moves the tutorial on. The asserts expect a tiger
			// on that podium only, so the earlier swipe on the second podium placed none.
			Assert.Equal("More fed Tigers means more points", lines[0].text);
			Assert.True(podiums[0].GetComponent<PODIUM>().HasTigerOn());
			Assert.False(podiums[1].GetComponent<PODIUM>().HasTigerOn());
			Assert.Empty(Engine.s_Errors);
		}
		finally
		{
			Object.DestroyImmediate(m_Scene);
		}
	}
}
