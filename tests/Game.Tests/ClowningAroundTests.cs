/*
 * Plays a small clowning-around scene on top of a booted game, using a scripted level table,
 * simulated swipes and hand-sent trigger messages. Play first sets the profile, game, difficulty
 * and level. It then fills the level details so every level and difficulty has two pies and one
 * walker entering on LEFT_LAYER2, and builds the cameras, HUD, thrower, target prefabs and
 * manager. Each test steps frames and asserts on the HUD, the stored result or the tutorial text.
 * A finally block destroys the scene so that even a failed assert leaves nothing behind for later
 * lookups by name.
 */
using UnityEngine;
using Xunit;

public class ClowningAroundTests : Stage
{
	GameObject m_Scene;

	static void Clips(GameObject go, params string[] names)
	{
		Animation anim = go.AddComponent<Animation>();
		foreach (string name in names) anim.AddClip(new AnimationClip(name, 1.0f));
	}

	static void Controlled(GameObject go, params string[] clips)
	{
		Clips(go, clips);
		go.AddComponent<ANIMATIONCONTROLLER>();
	}

	void Play(int level)
	{
		Boot();
		PERSISTANTCONTROL.CreateMainProfile("Tester");
		PERSISTANTCONTROL.SetGame(GAMETYPE.GAME_CLOWNINGAROUND);
		PERSISTANTCONTROL.SetGameDifficulty(DIFFICULTY.EASY);
		PERSISTANTCONTROL.SetGameLevel(level);

		CLOWNAROUND_LEVELS levels = GameObject.FindGameObjectWithTag("LevelDetails").GetComponent<CLOWNAROUND_LEVELS>();
		// These numbers feed the expected score below: 200 head points, and multipliers 1.0, 1.5
		// and 2.0 for layers one to three.
		levels.HeadPoints = 200;
		levels.LayerMultipliers[0] = 1.0f;
		levels.LayerMultipliers[1] = 1.5f;
		levels.LayerMultipliers[2] = 2.0f;
		levels.m_LevelLookUp = new CLOWNAROUNDLEVEL[10];
		for (int i = 0; i < 10; i++)
		{
			levels.m_LevelLookUp[i] = new CLOWNAROUNDLEVEL();
			for (int d = 0; d < 3; d++)
			{
				CLOWNAROUNDSPAWN walker = new CLOWNAROUNDSPAWN();
				walker.Type = CA_TARGETTYPELIST.CLOWN_WALKER;
				walker.StartPos = CA_TARGET.STARTPOS.LEFT_LAYER2;
				levels.m_LevelLookUp[i].m_LevelNumPies[d] = 2;
				levels.m_LevelLookUp[i].m_NumberOfSpawns[d] = 1;
				levels.m_LevelLookUp[i].m_Spawns[d] = new SPAWN_LIST();
				levels.m_LevelLookUp[i].m_Spawns[d].Details = new CLOWNAROUNDSPAWN[] { walker };
			}
		}

		m_Scene = new GameObject("Scene");
		GameObject cam = Part(m_Scene, "Main Camera", "MainCamera");
		cam.transform.position = new Vector3(0, 1.5f, -10);
		cam.AddComponent<Camera>();
		cam.AddComponent<CA_CAMERA>();
		Part(m_Scene, "GUI Camera", "GUICamera").AddComponent<Camera>();
		Part(m_Scene, "SceneCenter", null).transform.position = new Vector3(0, 1, 0);
		foreach (string hud in new string[] { "HUD_Score", "HUD_ClownCount", "HUD_Counter" }) Part(m_Scene, hud, null).AddComponent<TextMesh>();

		GameObject hand = Part(m_Scene, "HandPie", "KnifeHolding");
		hand.AddComponent<Renderer>();
		hand.transform.position = new Vector3(0, 1, -8);
		GameObject thrower = Part(m_Scene, "Thrower", "Player");
		Clips(thrower, "Idle Loop", "Get Out Pie", "Hold Pie", "Throw Pie into Idle");
		thrower.AddComponent<ANIMATIONWRAPPER>();
		GameObject pie = Engine.Prefab("Pie");
		pie.AddComponent<Rigidbody>();
		pie.AddComponent<PIESCRIPT>();
		thrower.AddComponent<CLOWNTHROWER>().PiePrefab = pie;

		GameObject wire = Part(m_Scene, "UniCycleWire", "UniCycleWire");
		Part(wire, "wire_Bone06/ClownDummy", null);
		Controlled(wire, "Loop");
		wire.AddComponent<CLOWNTARGET>().ClownType = CLOWNTARGET.CLOWNTYPE.UNICYCLE;
		GameObject trapeze = Part(m_Scene, "Trapeze", "ClownTrapeze");
		Controlled(Part(trapeze, "TargetTrapeze", null), "Trapeze - Loop");
		Controlled(Part(trapeze, "TargetTrapeze/Clown01_M", null), "Trapeze - Loop");
		trapeze.AddComponent<CLOWNTARGET>().ClownType = CLOWNTARGET.CLOWNTYPE.TRAPEZE;

		GameObject walkerPrefab = Engine.Prefab("ClownWalker");
		walkerPrefab.tag = "CLOWN";
		Controlled(walkerPrefab, "Walk Loop 1m", "Walk Trip into Idle");
		walkerPrefab.AddComponent<CLOWNTARGET>();
		Part(walkerPrefab, "Bip01/Head", "Head_Collider").AddComponent<SphereCollider>();
		GameObject trigger = Engine.Prefab("Trigger");
		trigger.AddComponent<BoxCollider>();
		trigger.AddComponent<TARGETTRIGGER>();
		GameObject score = Engine.Prefab("ScorePopup");
		GameObject text = Part(score, "Text", null);
		text.AddComponent<TextMesh>();
		text.AddComponent<Renderer>();
		text.AddComponent<SCOREPOPUP>();

		CLOWNAROUNDMANAGER game = Part(m_Scene, "Manager", "GameController").AddComponent<CLOWNAROUNDMANAGER>();
		game.ClownWalkerPrefab = walkerPrefab;
		game.TriggerPrefab = trigger;
		game.ScorePrefab = score;
		// Each layer transform is stored in the manager's public field of the same name by
		// reflection. A name without such a field makes GetField return null and the SetValue call
		// throw. Left layers sit at x = -5 and right ones at x = 5, with depth z = 0, 2, 4 by
		// layer, so Layer2_R lands at (5, 0, 2).
		string[] layers = { "Layer1_L", "Layer2_L", "Layer3_L", "Layer1_R", "Layer2_R", "Layer3_R" };
		for (int i = 0; i < 6; i++)
		{
			Transform layer = Part(m_Scene, layers[i], null).transform;
			layer.position = new Vector3(i < 3 ? -5 : 5, 0, 2 * (i % 3));
			typeof(CLOWNAROUNDMANAGER).GetField(layers[i]).SetValue(game, layer);
		}
	}

	/// <summary>
	/// Three touch events of finger 0 that drift 20 pixels right per step. A toY above fromY makes
	/// an upward swipe, which throws a pie; the first test shows that a downward one throws
	/// nothing.
	/// </summary>
	static void Swipe(float fromY, float toY)
	{
		Touch(0, TouchPhase.Began, 400, fromY);
		Touch(0, TouchPhase.Moved, 420, (fromY + toY) * 0.5f);
		Touch(0, TouchPhase.Ended, 440, toY);
	}

	[Fact]
	public void AHeadShotOnAMiddleLayerWalkerScoresByItsLayerAndTheRoundEndsWhenItLeaves()
	{
		Play(1);
		try
		{
			Frames(2);
			GameObject walker = GameObject.Find("ClownWalker(Clone)");
			Assert.NotNull(walker);
			Swipe(300, 100);
			Frames(10);
			Assert.Null(GameObject.Find("Pie(Clone)"));

			Swipe(100, 300);
			Frames(10);
			GameObject pie = GameObject.Find("Pie(Clone)");
			Assert.NotNull(pie);
			Assert.Equal("1x", GameObject.Find("HUD_Counter").GetComponent<TextMesh>().text);
			// Delivers the pie's hit on the walker's head collider directly instead of simulating
			// the pie's flight.
			Engine.SendMessage(pie, "OnTriggerEnter", walker.transform.FindChild("Bip01/Head").collider);

			// Moves the walker to x = 4 at z = 2, the middle-layer depth. One frame later its
			// trigger must have followed it to the same x.
			walker.transform.position = new Vector3(4f, 0f, 2f);
			Frames(1);
			Assert.Equal(4f, GameObject.Find("Trigger(Clone)").transform.position.x);
			// The exit trigger is built on the spot and handed the walker's trigger collider,
			// which ends the round. The 70 frames give the game time to store its result and start
			// loading.
			GameObject exit = Part(m_Scene, "ExitRight", null);
			exit.AddComponent<EXITTRIGGER>();
			Engine.SendMessage(exit, "OnTriggerEnter", GameObject.Find("Trigger(Clone)").collider);
			Frames(70);

			CLOWNAROUNDRESULT result = (CLOWNAROUNDRESULT)LADATABASE.AllocGameResult(GAMETYPE.GAME_CLOWNINGAROUND);
			PERSISTANTCONTROL.GetLastGameScore(result);
			// 300 matches the 200 head points times the middle layer's 1.5, split evenly between
			// the walker score and the head-shot bonus.
			Assert.Equal(300u, result.TotalScore);
			Assert.Equal(150, result.WalkerScore);
			Assert.Equal(150, result.HeadShotBonuses);
			Assert.True(LOADINGSCREEN.IsLoading);
			Assert.Empty(Engine.s_Errors);
		}
		finally
		{
			Object.DestroyImmediate(m_Scene);
		}
	}

	[Fact]
	public void TheTutorialMovesOnToTheClownsAfterFourPiesThrownWhenItAsks()
	{
		Play(10000);
		TextMesh[] lines = TutorialHelper(Part(m_Scene, "Prefab_tut_Helper", null));
		try
		{
			Frames(2);
			// This pie is thrown before the helper shows its first prompt. The four throws that
			// count come only after the 240 frames.
			Swipe(100, 300);
			Frames(240);
			Assert.Equal("Swipe up to throw a pie", lines[0].text);
			for (int i = 0; i < 3; i++) Swipe(100, 300);
			Frames(2);
			// Three pies after the prompt are not yet enough to bring out a clown; the fourth one
			// below is.
			Assert.Null(GameObject.Find("ClownWalker(Clone)"));
			Swipe(100, 300);
			Frames(2);
			Assert.Equal("Try and hit the clowns", lines[1].text);
			// The tutorial's walker enters on LEFT_LAYER1, not on the LEFT_LAYER2 given in the
			// level table.
			Assert.Equal(CA_TARGET.STARTPOS.LEFT_LAYER1, GameObject.Find("ClownWalker(Clone)").GetComponent<CLOWNTARGET>().StartPos);
			Assert.Empty(Engine.s_Errors);
		}
		finally
		{
			Object.DestroyImmediate(m_Scene);
		}
	}
}
