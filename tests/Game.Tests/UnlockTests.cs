/*
 * Boots the game with a tagged GUI camera and, optionally, a named profile. The tests then drive
 * the unlock system through end scores, purchases and counted events. Popups reads the second
 * achievement text of every UNLOCKPOPUP under the front end's GUI camera, so each test can check
 * which unlock notices are showing. One test also quits and reboots against the same data
 * directory to check that unlocks are saved.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UnlockTests : Stage
{
	static void Start(string player)
	{
		Boot();
		GameObject cam = new GameObject("GUI Camera");
		cam.tag = "GUICamera";
		cam.AddComponent<Camera>();
		// Passing null skips profile creation, so a second boot has to load whatever profile was
		// already saved.
		if (player != null) PERSISTANTCONTROL.CreateMainProfile(player);
	}

	static List<string> Popups()
	{
		List<string> texts = new List<string>();
		foreach (UNLOCKPOPUP popup in FRONTENDCONTROLLER.GUICamera.GetComponentsInChildren<UNLOCKPOPUP>())
			texts.Add(popup.transform.FindChild("Text/Achievement_Text2").GetComponent<TextMesh>().text);
		return texts;
	}

	[Fact]
	public void TwoStarsOnALevelUnlockTheNextAndTheUnlockIsSavedWithTheProfile()
	{
		Start("Ann");
		// Index 0 is level 1, matching SetGameLevel(1) below. The easy thresholds become 100, 200
		// and 300.
		SCORING level1 = GameObject.FindGameObjectWithTag("LevelDetails").GetComponent<KNIFETHROW_LEVELS>().m_Scoring[0];
		level1.scores[(int)DIFFICULTY.EASY].val = new int[] { 100, 200, 300 };
		PERSISTANTCONTROL.SetGame(GAMETYPE.GAME_KNIFETHROW);
		PERSISTANTCONTROL.SetGameDifficulty(DIFFICULTY.EASY);
		PERSISTANTCONTROL.SetGameLevel(1);
		GAMERESULT result = LADATABASE.AllocGameResult(GAMETYPE.GAME_KNIFETHROW);
		// 150 clears only the 100 threshold, which is not enough to unlock level 2.
		result.TotalScore = 150;
		PERSISTANTCONTROL.SetGameEndScore(result);
		PERSISTANTCONTROL.CheckCurrentProfileLocks();
		Assert.False(PERSISTANTCONTROL.GetCurrentUnlockData()[GAMETYPE.GAME_KNIFETHROW, DIFFICULTY.EASY, 2].IsUnlocked());

		// The same result object is resubmitted; 200 meets the second threshold.
		result.TotalScore = 200;
		PERSISTANTCONTROL.SetGameEndScore(result);
		PERSISTANTCONTROL.CheckCurrentProfileLocks();
		UNLOCKDATA unlocks = PERSISTANTCONTROL.GetCurrentUnlockData();
		Assert.True(unlocks[GAMETYPE.GAME_KNIFETHROW, DIFFICULTY.EASY, 2].IsUnlocked());
		Assert.False(unlocks[GAMETYPE.GAME_KNIFETHROW, DIFFICULTY.EASY, 3].IsUnlocked());
		Assert.False(unlocks[GAMETYPE.GAME_KNIFETHROW, DIFFICULTY.MEDIUM].IsUnlocked());
		Assert.Equal(new string[] { "Level 2 unlocked for Easy Knife Throwing" }, Popups().ToArray());

		Engine.Quit();
		// m_DataPath is still set in BIGTOP_DATA, so the next boot reads what this one saved.
		Engine.Reset();
		Start(null);
		unlocks = PERSISTANTCONTROL.GetCurrentUnlockData();
		Assert.True(unlocks[GAMETYPE.GAME_KNIFETHROW, DIFFICULTY.EASY, 2].IsUnlocked());
		Assert.False(unlocks[GAMETYPE.GAME_KNIFETHROW, DIFFICULTY.EASY, 3].IsUnlocked());
		Engine.Quit();
		Assert.Empty(Engine.s_Errors);
	}

	[Fact]
	public void APaidGameStaysLockedUntilItsPurchaseIsRecorded()
	{
		Start("Ann");
		PERSISTANTCONTROL.CheckCurrentProfileLocks();
		UNLOCKDATA unlocks = PERSISTANTCONTROL.GetCurrentUnlockData();
		Assert.True(unlocks[GAMETYPE.GAME_CLOWNINGAROUND].IsUnlocked());
		// Both paid games start locked for a fresh profile.
		Assert.False(unlocks[GAMETYPE.GAME_KNIFETHROW].IsUnlocked(true));
		Assert.False(unlocks[GAMETYPE.GAME_TIGERTRAINING].IsUnlocked(true));

		RRInappBillingPluginKit.SetPurchasedForTest("game_full");
		PERSISTANTCONTROL.RestorePurchaseDatabase();
		// These asserts read the object fetched before the purchase, so the restore is expected to
		// update it in place.
		Assert.True(unlocks[GAMETYPE.GAME_KNIFETHROW].IsUnlocked());
		Assert.True(unlocks[GAMETYPE.GAME_TIGERTRAINING].IsUnlocked());
		Engine.Quit();
		Assert.Empty(Engine.s_Errors);
	}

	[Fact]
	public void AnAchievementOpensWhenItsEventCountIsMetAndItsPopupMakesWayForTheNext()
	{
		Start("Ann");
		// 49 events fall one short of the 50 the first knife achievement needs.
		for (int i = 0; i < 49; i++) PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_THROWNKNIFE);
		UNLOCKDATA unlocks = PERSISTANTCONTROL.GetCurrentUnlockData();
		Assert.False(unlocks[ACHIEVEMENTTYPE.KNIVESTHROWN_50].IsUnlocked());
		PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_THROWNKNIFE);
		Assert.True(unlocks[ACHIEVEMENTTYPE.KNIVESTHROWN_50].IsUnlocked());
		Assert.False(unlocks[ACHIEVEMENTTYPE.KNIVESTHROWN_100].IsUnlocked());
		Assert.Equal(new string[] { TYPELOOKUP.AchievementToDescription(ACHIEVEMENTTYPE.KNIVESTHROWN_50) }, Popups().ToArray());
		// 50 more events bring the total to 100. After 150 frames only the newer popup remains,
		// and its frame is visible.
		for (int i = 0; i < 50; i++) PERSISTANTCONTROL.ExecuteEvent(LAEVENTTYPE.EVNT_THROWNKNIFE);
		Frames(150);
		Assert.Equal(new string[] { TYPELOOKUP.AchievementToDescription(ACHIEVEMENTTYPE.KNIVESTHROWN_100) }, Popups().ToArray());
		Assert.True(FRONTENDCONTROLLER.GUICamera.GetComponentInChildren<UNLOCKPOPUP>().transform.FindChild("Achievement_Popup").renderer.enabled);
		Engine.Quit();
		Assert.Empty(Engine.s_Errors);
	}
}
