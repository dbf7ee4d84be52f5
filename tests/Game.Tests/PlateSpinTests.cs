/*
 * Builds a plate-spinning scene from bare objects and drives it with taps, an upward swipe and
 * circular drags. It then checks the score, the smashed-plate count and the tutorial's progress.
 * Scene overrides the stack layout, time, pole count and plate drag of all ten levels and creates
 * the performer with the clip names it lists. It hands the manager its prefabs before activating
 * it. m_Camera is shared between Scene and Tap, so Scene must run first, and each test destroys
 * the manager object in finally even when an assertion fails.
 */
using UnityEngine;
using Xunit;

public class PlateSpinTests : Stage
{
	Camera m_Camera;

	static GameObject Prefab(string name, string tag)
	{
		GameObject go = Engine.Prefab(name);
		if (tag != null) go.tag = tag;
		return go;
	}

	/// <summary>
	/// Adds a one-second clip for each listed name that is missing and skips the name None. A name
	/// repeated in the list therefore gets only one clip.
	/// </summary>
	static void Clips(Animation anim, string[] names)
	{
		foreach (string name in names) if (name != "None" && anim[name] == null) anim.AddClip(new AnimationClip(name, 1f));
	}

	/// <summary>
	/// stacks, poles and seconds apply to every level and all three difficulties; plate drag is
	/// fixed at 2.
	/// </summary>
	void Scene(int level, PLATESTACKPOS stacks, int poles, int seconds)
	{
		RRInappBillingPluginKit.SetPurchasedForTest("game_full");
		Boot();
		PERSISTANTCONTROL.CreateMainProfile("Spinner");
		Assert.True(PERSISTANTCONTROL.IsProductPurchased("game_full"));
		PERSISTANTCONTROL.SetGame(GAMETYPE.GAME_PLATESPIN);
		PERSISTANTCONTROL.SetGameDifficulty(DIFFICULTY.EASY);
		PERSISTANTCONTROL.SetGameLevel(level);
		PLATESPIN_LEVELS levels = GameObject.FindGameObjectWithTag("LevelDetails").GetComponent<PLATESPIN_LEVELS>();
		levels.m_LevelLookUp = new PLATESPINLEVEL[10];
		for (int i = 0; i < 10; i++)
		{
			levels.m_LevelLookUp[i] = new PLATESPINLEVEL();
			levels.m_LevelLookUp[i].m_LevelStackPos = stacks;
			levels.m_LevelLookUp[i].m_LevelNumSeconds = new int[] { seconds, seconds, seconds };
			levels.m_LevelLookUp[i].m_LevelNumCanes = new int[] { poles, poles, poles };
			levels.m_LevelLookUp[i].m_LevelPlateDrag = new float[] { 2f, 2f, 2f };
		}

		m_Camera = new GameObject("Main Camera").AddComponent<Camera>();
		m_Camera.gameObject.tag = "MainCamera";
		m_Camera.transform.position = new Vector3(0f, 1f, -10f);
		new GameObject("GUI Camera").AddComponent<Camera>().gameObject.tag = "GUICamera";
		GameObject performer = new GameObject("PlateSpinner");
		PERFORMER perf = performer.AddComponent<PERFORMER>();
		Clips(performer.AddComponent<Animation>(), perf.PerformerAnimClips);
		new GameObject("Point_PlatePos").transform.parent = performer.transform;
		GameObject hiLight = new GameObject("HUD_PlateSpinner_HiLight");
		// The highlight stays inactive until its clips and controller are added.
		hiLight.active = false;
		Clips(hiLight.AddComponent<Animation>(), new string[] { "HUD_PlateSpinner_SpinLoop", "Scale" });
		hiLight.AddComponent<ANIMATIONCONTROLLER>();
		hiLight.active = true;
		new GameObject("HUD_Score").AddComponent<TextMesh>();
		new GameObject("HUD_Timer").AddComponent<TextMesh>();
		new GameObject("SpotLightPlaneLeft").AddComponent<LOOKAT_BILLBOARD>().m_Camera = m_Camera.transform;
		new GameObject("SpotLightPlaneRight").AddComponent<LOOKAT_BILLBOARD>().m_Camera = m_Camera.transform;

		GameObject pole = Prefab("Pole", "PoleInstance");
		Clips(pole.AddComponent<Animation>(), perf.PoleAnimClips);
		GameObject broken = Prefab("Plate_Broken", "BrokenPlateInstance");
		broken.AddComponent<Rigidbody>();
		broken.AddComponent<AudioSource>();
		broken.AddComponent<PLATEBROKEN>();
		GameObject plate = Prefab("Plate", null);
		plate.AddComponent<Rigidbody>().isKinematic = true;
		PLATE plateScript = plate.AddComponent<PLATE>();
		plateScript.m_MaxPrefab = Prefab("PFX_MaxSpin", null);
		plateScript.m_MaxPrefab.AddComponent<PFXMAXSPINANIMATOR>();
		plateScript.m_BonusPrefab = Prefab("PFX_Bonus", null);
		plateScript.m_BonusPrefab.AddComponent<ParticleRenderer>();
		plateScript.m_BrokenPlate = broken;
		GameObject stack = Prefab("PlateStack", "PlateStack");
		PLATESTACK stackScript = stack.AddComponent<PLATESTACK>();
		stackScript.m_PlatePrefabs = new GameObject[] { plate };
		// Each stack holds three plates, all cloned from the one plate prefab.
		stackScript.m_iNumPlates = 3;

		GameObject manager = new GameObject("go_PlateSpinningBase");
		manager.active = false;
		PSPINMANAGER spin = manager.AddComponent<PSPINMANAGER>();
		spin.m_PlateStackPref = stack;
		spin.m_PolePref = pole;
		spin.m_CentrePiecePref = Prefab("Pole_Centre", "PoleBasePiece");
		spin.m_EndPiecePref = Prefab("Pole_End", "PoleBasePiece");
		spin.m_FlatPiecePref = Prefab("Pole_Flat", "PoleBasePiece");
		spin.m_SpinRecorder.spindrag = 0.9f;
		manager.AddComponent<GUICONTROLLERPLATE>();
		manager.active = true;
	}

	static void Leave()
	{
		Object.DestroyImmediate(GameObject.Find("go_PlateSpinningBase"));
	}

	void Tap(float worldX)
	{
		// Projects the world point (worldX, 0, 0) through the shared camera, so the tap lands on
		// whatever sits at that x on the floor line.
		Vector3 p = m_Camera.WorldToScreenPoint(new Vector3(worldX, 0f, 0f));
		Touch(0, TouchPhase.Began, p.x, p.y);
		Touch(0, TouchPhase.Ended, p.x, p.y);
		Frames(60);
	}

	void SwipeUp()
	{
		Touch(1, TouchPhase.Began, 400f, 200f);
		// Finger 1 climbs from y 200 to y 400 in four 50-pixel steps before lifting.
		for (int i = 1; i <= 4; i++) Touch(1, TouchPhase.Moved, 400f, 200f + 50f * i);
		Touch(1, TouchPhase.Ended, 400f, 400f);
		Frames(60);
	}

	void Circles(int turns)
	{
		Touch(2, TouchPhase.Began, 500f, 240f);
		// Eight moves per turn, 45 degrees apart, round a circle of radius 100 centred at (400,
		// 240). The start point (500, 240) is angle 0, so each turn ends where it began; 3 turns
		// give 24 moves.
		for (int i = 1; i <= turns * 8; i++) Touch(2, TouchPhase.Moved, 400f + 100f * Mathf.Cos(i * Mathf.PI / 4f), 240f + 100f * Mathf.Sin(i * Mathf.PI / 4f));
		Touch(2, TouchPhase.Ended, 500f, 240f);
	}

	[Fact]
	public void PlateKeptSpinningByCirclesScoresTwoBonusesBeforeItFalls()
	{
		Scene(1, PLATESTACKPOS.EASYSIDE, 1, 20);
		try
		{
			// The two taps and the swipe put a plate in play. The plate can only be found by its
			// tag after that.
			Tap(-1f);
			Tap(0.2f);
			SwipeUp();
			Rigidbody plate = GameObject.FindGameObjectWithTag("PlateInstance").rigidbody;
			Circles(3);
			// Waits up to 300 frames for the plate to stop being kinematic, and the assert fails
			// if it never does.
			for (int i = 0; i < 300 && plate.isKinematic; i++) Frames(1);
			Assert.False(plate.isKinematic);
			GameObject floor = new GameObject("Floor");
			// The floor collision is sent by hand so breaking does not rely on physics contact.
			Engine.SendMessage(plate.gameObject, "OnCollisionEnter", new Collision(floor, floor.AddComponent<BoxCollider>()));
			Frames(450);
			PLATESPINNINGRESULT result = (PLATESPINNINGRESULT)LADATABASE.AllocGameResult(GAMETYPE.GAME_PLATESPIN);
			PERSISTANTCONTROL.GetLastGameScore(result);
			Assert.Equal(5u + 25u, result.TotalScore);
			Assert.Equal(1u, PERSISTANTCONTROL.GetCurrentPlatesSmashed());
			Assert.Empty(Engine.s_Errors);
		}
		finally
		{
			Leave();
		}
	}

	[Fact]
	public void TutorialAtLevel10000MovesOnWhenTheStackItPointsAtIsTapped()
	{
		// Two poles with stacks on both sides and 60 seconds; level 10000 again swaps in the
		// tutorial manager.
		Scene(10000, PLATESTACKPOS.BOTHSIDES, 2, 60);
		TextMesh[] lines = TutorialHelper(new GameObject("Prefab_tut_Helper"));
		try
		{
			Frames(300);
			Assert.Null(GameObject.Find("go_PlateSpinningBase").GetComponent<PSPINMANAGER>());
			Assert.Equal("Tap on a plate stack to\nget a plate.", lines[0].text);
			PERFORMER perf = GameObject.Find("PlateSpinner").GetComponent<PERFORMER>();
			// The first tap leaves PerformerPosition at 0. The second moves it to -1 with a plate
			// in hand, and that advances the tutorial to its second line.
			Tap(-0.5f);
			Assert.Equal(0, perf.PerformerPosition);
			Tap(1.5f);
			Assert.Equal(-1, perf.PerformerPosition);
			Assert.True(perf.IsCarryingAPlate);
			Assert.Equal("Tap on the pole to move", lines[1].text);
			Assert.Empty(Engine.s_Errors);
		}
		finally
		{
			Leave();
		}
	}
}
