/*
 * Simulates a purchase request from the front end's wheel button where no purchase completes. The
 * loading round trip must return to the front end with the full game still unbought, the paid
 * games locked and clowning open. A later restore must change nothing.
 */
using UnityEngine;
using Xunit;

public class PurchaseTests : Stage
{
	[Fact]
	public void APurchaseFromTheGameWheelReturnsToTheFrontEndWithThePaidGamesLockedAndARestoreFindsNothing()
	{
		Boot();
		PERSISTANTCONTROL.CreateMainProfile("Ann");
		Application.LoadLevel("s_NewFrontend_mobile");
		Frames(2);

		GameObject wheel = new GameObject("Pref_EventSpinner_mobile");
		wheel.AddComponent<BoxCollider>();
		BUTTON3D unlock = wheel.AddComponent<BUTTON3D>();
		wheel.AddComponent<IAP_GAME_BUTTON>().m_GameToPurchase = GAMETYPE.GAME_KNIFETHROW;
		Frames(1);
		// OnHit is called directly once the button has had a frame to start; the loop then waits
		// up to 90 frames for the loading scene.
		unlock.OnHit();
		Assert.True(LOADINGSCREEN.IsLoading);
		for (int i = 0; i < 90 && Application.loadedLevelName != "s_LoadingScreen_mobile"; i++) Frames(1);
		Assert.Equal("s_LoadingScreen_mobile", Application.loadedLevelName);
		new GameObject("LoadingScene").AddComponent<LOADINGSCREENSCENE>();
		Frames(5);
		UNLOCKDATA unlocks = PERSISTANTCONTROL.GetCurrentUnlockData();
		Assert.False(PERSISTANTCONTROL.IsProductPurchased("game_full"));
		Assert.False(unlocks[GAMETYPE.GAME_KNIFETHROW].IsUnlocked(true));
		Assert.False(unlocks[GAMETYPE.GAME_JUGGLING].IsUnlocked(true));
		Assert.True(unlocks[GAMETYPE.GAME_CLOWNINGAROUND].IsUnlocked());

		Frames(40);
		Assert.Equal("s_NewFrontend_mobile", Application.loadedLevelName);
		Assert.False(LOADINGSCREEN.IsLoading);

		// The unlock data fetched earlier is checked again after the restore.
		PERSISTANTCONTROL.RestorePurchaseDatabase();
		Frames(1);
		Assert.False(PERSISTANTCONTROL.IsProductPurchased("game_full"));
		Assert.False(unlocks[GAMETYPE.GAME_KNIFETHROW].IsUnlocked(true));
		Engine.Quit();
		Assert.Empty(Engine.s_Errors);
	}
}
