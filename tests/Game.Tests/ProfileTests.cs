/*
 * Checks profile persistence, guest handling, multiplayer turn order and summed places, best-score
 * tracking and rating, parsing of a binary levelling file, and the asset-versioning fetch and
 * cache. Restart imitates a relaunch by optionally quitting, resetting the engine and booting
 * again, so anything checked after it must have come back from storage. Block and LevellingFile
 * build the nested block format that ProcessLevellingDataMemory reads. ResetVersioning clears the
 * static state of ASSETVERSIONING so the tests that touch it start clean and leave it clean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ProfileTests : Stage
{
	static GAMERESULT Result(uint score)
	{
		GAMERESULT r = LADATABASE.AllocGameResult(GAMETYPE.GAME_CLOWNINGAROUND);
		r.TotalScore = score;
		return r;
	}

	/// <summary>
	/// Fills a query result with difficulty and level, then lets GetHighestGameScore write the
	/// stored best into it.
	/// </summary>
	static GAMERESULT Best(DIFFICULTY diff, int level)
	{
		GAMERESULT best = Result(0);
		best.Difficulty = diff;
		best.Level = level;
		PERSISTANTCONTROL.GetHighestGameScore(best);
		return best;
	}

	static void PlayClowning(DIFFICULTY diff, int level, params int[] stars)
	{
		// Overwrites the star thresholds for that level and difficulty before selecting the game;
		// level is 1-based, hence level - 1. Ratings and bests are then judged against these
		// values.
		PERSISTANTCONTROL.GetGameLevellingData<CLOWNAROUND_LEVELS>().m_Scoring[level - 1].scores[(int)diff].val = stars;
		PERSISTANTCONTROL.SetGame(GAMETYPE.GAME_CLOWNINGAROUND);
		PERSISTANTCONTROL.SetGameDifficulty(diff);
		PERSISTANTCONTROL.SetGameLevel(level);
	}

	static Dictionary<string, string> ListedProfiles()
	{
		Dictionary<string, string> ids = new Dictionary<string, string>();
		// Walks the profile iterator into a name-to-ID map; a name seen twice keeps its last ID.
		for (bool more = LADATABASE.ProfileIteratorSetFirst(); more; more = LADATABASE.ProfileIteratorSetNext())
			ids[LADATABASE.ProfileIteratorGetName()] = LADATABASE.ProfileIteratorGetID();
		return ids;
	}

	static void Restart(bool quit)
	{
		// With quit false Engine.Quit is skipped, as the results test does after its scene change.
		if (quit) Engine.Quit();
		Engine.Reset();
		Boot();
	}

	/// <summary>
	/// The header is four uints written little-endian by BinaryWriter: type, 1, header size 16 and
	/// a length placeholder. The body bytes follow, then the placeholder at offset 12 is
	/// overwritten with the full length including the header. An empty body gives a 16-byte block
	/// ending in 16.
	/// </summary>
	static byte[] Block(BLOCKTYPE type, params byte[][] body)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
		bw.Write((uint)type);
		bw.Write(1u);
		bw.Write(16u);
		bw.Write(0u);
		foreach (byte[] b in body) bw.Write(b);
		bw.Seek(12, SeekOrigin.Begin);
		bw.Write((uint)ms.Length);
		return ms.ToArray();
	}

	/// <summary>
	/// Per level the levelling stream gets the stack position lvl % 3. Per difficulty it gets
	/// seconds 30 + lvl, canes d + 2 and drag 0.25 × d, while scoring gets 1000 × lvl + 100 × d +
	/// star for each star. Level 9, difficulty 2 gives 39 seconds, 4 canes, drag 0.5 and thresholds
	/// 9200, 9201, 9202; level 4 gives position 1, read back as HARDSIDE.
	/// </summary>
	static byte[] LevellingFile()
	{
		MemoryStream levels = new MemoryStream();
		MemoryStream scoring = new MemoryStream();
		BinaryWriter lw = new BinaryWriter(levels);
		BinaryWriter sw = new BinaryWriter(scoring);
		for (int lvl = 0; lvl < 10; lvl++)
		{
			lw.Write(lvl % 3);
			for (int d = 0; d < 3; d++)
			{
				lw.Write(30 + lvl);
				lw.Write(d + 2);
				lw.Write(0.25f * d);
				for (int star = 0; star < 3; star++) sw.Write(1000 * lvl + 100 * d + star);
			}
		}
		// The levelling and scoring streams are each wrapped in their own nested blocks inside one
		// setup-file block.
		return Block(BLOCKTYPE.GAME_SETUP_FILE,
			Block(BLOCKTYPE.GAME_LEVELLING, Block(BLOCKTYPE.PLATESPIN_LEVELLING, levels.ToArray())),
			Block(BLOCKTYPE.GAME_SCORING, Block(BLOCKTYPE.PLATESPIN_SCORING, Block(BLOCKTYPE.SCORING_LIST, scoring.ToArray()))));
	}

	static void ResetVersioning()
	{
		// Sets every writable non-public static field to its type's default. Two named fields are
		// the exception and get -1 and true instead. Readonly and const fields are skipped because
		// they cannot be set.
		foreach (FieldInfo f in typeof(ASSETVERSIONING).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			if (!f.IsInitOnly && !f.IsLiteral) f.SetValue(null, f.Name == "m_NvidiaVersion" ? -1 : f.Name == "m_bAllowVersionEdit" ? true : f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		// The four cache paths then point into the persistent data folder, which the asset test
		// reads back through m_DataPath.
		string dir = Application.persistentDataPath + Path.DirectorySeparatorChar;
		ASSETVERSIONING.sCacheVersionInfo = dir + "Versioning.txt";
		ASSETVERSIONING.sCacheAssetUrlInfo = dir + "VideoUrls.txt";
		ASSETVERSIONING.sCacheLevellingInfo = dir + "MobileLevelling.gsf";
		ASSETVERSIONING.sLevellingInfoVersion = dir + "MobileLevellingVersion.txt";
	}

	static void LoadingScreen()
	{
		// Builds the screen wipe with clips of 40 and 22 frames at 30 per second and four named
		// children under the block. LOADINGSCREEN is activated only after its wipe prefab is set.
		GameObject wipe = Engine.Prefab("Pref_ScreenWipe");
		GameObject anims = Engine.Prefab("GUI_ScreenWipe");
		anims.transform.parent = wipe.transform;
		anims.AddComponent<Animation>().AddClip(new AnimationClip("Screen_to_Black", 40f / 30f));
		anims.animation.AddClip(new AnimationClip("Reveal_Screen", 22f / 30f));
		anims.AddComponent<ANIMATIONCONTROLLER>();
		GameObject block = Engine.Prefab("GUI_wipe_Block02");
		block.transform.parent = anims.transform;
		foreach (string part in new string[] { "GUI_OpenFeint_logo", "GUI_MarketPlace_logo", "GUI_VideoPlay_logo", "GUI_LoadingText" })
		{
			GameObject child = Engine.Prefab(part);
			child.transform.parent = block.transform;
			child.AddComponent<Renderer>();
		}
		block.transform.FindChild("GUI_LoadingText").gameObject.AddComponent<TextMesh>();
		GameObject screen = new GameObject("LoadingScreen");
		screen.active = false;
		screen.AddComponent<LOADINGSCREEN>().m_ScreenWipePref = wipe;
		screen.active = true;
		Frames(1);
	}

	[Fact]
	public void MainProfileCreatedIsTheMainProfileAfterARestart()
	{
		Boot();
		PERSISTANTCONTROL.CreateMainProfile("Ann");
		string id = PERSISTANTCONTROL.GetMainProfileID();
		// After a full quit and relaunch, the main profile's ID and name must come back from saved
		// data.
		Restart(true);
		Assert.True(PERSISTANTCONTROL.IsMainProfileDataReady());
		Assert.Equal(id, PERSISTANTCONTROL.GetMainProfileID());
		Assert.Equal("Ann", PERSISTANTCONTROL.GetCurrentPlayerName());
		Assert.Empty(Engine.s_Errors);
	}

	[Fact]
	public void GuestsAreDeletedSavedOrNotAndTheMainProfileRenamedButNotDeleted()
	{
		Boot();
		PERSISTANTCONTROL.CreateMainProfile("Ann");
		PERSISTANTCONTROL.CreateGuestProfile("Bob");
		PERSISTANTCONTROL.CreateGuestProfile("Cat");
		Restart(true);
		Dictionary<string, string> ids = ListedProfiles();
		// The main profile is renamed and then deleted, but it must survive the delete. Bob is
		// deleted, and Dan is created and deleted in the same session. Only Anna and Cat remain,
		// both before and after a restart; the main ID is unchanged and Bob's folder is gone.
		PERSISTANTCONTROL.EditProfileName(ids["Ann"], "Anna");
		PERSISTANTCONTROL.DeleteProfile(ids["Bob"]);
		PERSISTANTCONTROL.DeleteProfile(ids["Ann"]);
		PERSISTANTCONTROL.CreateGuestProfile("Dan");
		PERSISTANTCONTROL.DeleteProfile(ListedProfiles()["Dan"]);
		Assert.Equal(new string[] { "Anna", "Cat" }, new SortedSet<string>(ListedProfiles().Keys));
		Restart(true);
		Assert.Equal(new string[] { "Anna", "Cat" }, new SortedSet<string>(ListedProfiles().Keys));
		Assert.Equal(ids["Ann"], PERSISTANTCONTROL.GetMainProfileID());
		Assert.False(Directory.Exists(Path.Combine(m_DataPath, "Profile Data", ids["Bob"])));
		Assert.Empty(Engine.s_Errors);
	}

	[Fact]
	public void MultiplayerTurnsFollowTheListAndPlacesAddUpOverRounds()
	{
		Boot();
		PERSISTANTCONTROL.CreateMainProfile("Ann");
		PERSISTANTCONTROL.CreateGuestProfile("Bob");
		PERSISTANTCONTROL.CreateGuestProfile("Cat");
		Dictionary<string, string> ids = ListedProfiles();
		PlayClowning(DIFFICULTY.EASY, 1, 100, 200, 300);
		PERSISTANTCONTROL.SetupMultiplayerList(ids["Ann"], ids["Bob"], ids["Cat"]);
		PERSISTANTCONTROL.m_IsMultiplayerMode = true;
		try
		{
			// Each round starts again at Ann through SetupForFirstMultiplayerProfile.
			// LoadNextMultiplayerGame returns true after the first two turns and false after the
			// third, which leaves the current profile back at Ann.
			uint[][] rounds = { new uint[] { 300, 600, 300 }, new uint[] { 100, 0, 50 } };
			string[] turns = { "Ann", "Bob", "Cat" };
			foreach (uint[] scores in rounds)
			{
				PERSISTANTCONTROL.SetupForFirstMultiplayerProfile();
				for (int turn = 0; turn < 3; turn++)
				{
					Assert.Equal(turns[turn], PERSISTANTCONTROL.GetCurrentPlayerName());
					PERSISTANTCONTROL.SetGameEndScore(Result(scores[turn]));
					Assert.Equal(turn < 2, PERSISTANTCONTROL.LoadNextMultiplayerGame());
				}
				Assert.Equal(ids["Ann"], PERSISTANTCONTROL.GetCurrentProfileID());
			}
		}
		finally
		{
			// Reset in finally so a failed assertion does not leave the static multiplayer flag
			// on.
			PERSISTANTCONTROL.m_IsMultiplayerMode = false;
		}
		List<MULTIPLAYERGAMERESULT> totals;
		PERSISTANTCONTROL.GetMultiplayerCumulativeScore(out totals);
		// Totals are summed over both rounds and listed highest first.
		Assert.Equal(new string[] { "Ann 5", "Cat 4", "Bob 3" }, totals.ConvertAll(delegate(MULTIPLAYERGAMERESULT t) { return t.Player + " " + t.Score; }));
		Assert.Equal(400u, Best(DIFFICULTY.EASY, 1).TotalScore);
		Assert.Empty(Engine.s_Errors);
	}

	[Fact]
	public void ResultOverTwoStarsIsRatedTwoStarsKeptAsBestAndSavedOnTheWayBackToTheFrontEnd()
	{
		Boot();
		PERSISTANTCONTROL.CreateMainProfile("Ann");
		LoadingScreen();
		PlayClowning(DIFFICULTY.MEDIUM, 3, 100, 200, 300);
		GAMERESULT result = Result(250);
		PERSISTANTCONTROL.SetGameEndScore(result);
		// 250 lies between the 200 and 300 thresholds, so it earns two stars. The later 150
		// becomes the last score but not a new best.
		Assert.Equal(RATING.RATING_2SILVER, result.Rating);
		Assert.True(PERSISTANTCONTROL.WasLastLocalBest(GAMETYPE.GAME_CLOWNINGAROUND));
		Assert.True(PERSISTANTCONTROL.WasLastGlobalBest(GAMETYPE.GAME_CLOWNINGAROUND));
		PERSISTANTCONTROL.SetGameEndScore(Result(150));
		Assert.False(PERSISTANTCONTROL.WasLastLocalBest(GAMETYPE.GAME_CLOWNINGAROUND));
		GAMERESULT last = Result(0);
		PERSISTANTCONTROL.GetLastGameScore(last);
		Assert.Equal(150u, last.TotalScore);
		Assert.Equal(250u, Best(DIFFICULTY.MEDIUM, 3).TotalScore);
		PERSISTANTCONTROL.FinishedGame();
		Frames(45);
		Assert.Equal("s_LoadingScreen_mobile", Application.loadedLevelName);
		// The loading scene needs this controller object before it can move on to the front end.
		new GameObject("LoadingScene").AddComponent<LOADINGSCREENSCENE>();
		Frames(30);
		Assert.Equal("s_NewFrontend_mobile", Application.loadedLevelName);
		Assert.Equal(FRONTENDCONTROLLER.MenuState.RESULTS, PERSISTANTCONTROL.m_MenuStartState);
		Assert.False(LOADINGSCREEN.IsLoading);
		Assert.Empty(Engine.s_Errors);
		Restart(false);
		// Restart without quitting; the best of 250 must still be read back.
		Assert.Equal(250u, Best(DIFFICULTY.MEDIUM, 3).TotalScore);
	}

	[Fact]
	public void LevellingFileValuesReachTheLevels()
	{
		Boot();
		// One frame passes after processing before the levels are read.
		PERSISTANTCONTROL.ProcessLevellingDataMemory(LevellingFile());
		Frames(1);
		PLATESPIN_LEVELS plates = PERSISTANTCONTROL.GetGameLevellingData<PLATESPIN_LEVELS>();
		Assert.Equal(PLATESTACKPOS.HARDSIDE, plates.m_LevelLookUp[4].m_LevelStackPos);
		Assert.Equal(39, plates.m_LevelLookUp[9].m_LevelNumSeconds[2]);
		Assert.Equal(4, plates.m_LevelLookUp[9].m_LevelNumCanes[2]);
		Assert.Equal(0.5f, plates.m_LevelLookUp[9].m_LevelPlateDrag[2]);
		Assert.Equal(new int[] { 9200, 9201, 9202 }, PERSISTANTCONTROL.GetScoringForGame(GAMETYPE.GAME_PLATESPIN)[9].scores[2].val);
		Assert.Empty(Engine.s_Errors);
	}

	[Fact]
	public void AssetServerFilesAreReadAndCachedFromTheNewerMirror()
	{
		// Versioning statics are cleared before and after, so this test neither sees nor leaves
		// cached values.
		ResetVersioning();
		byte[] levelling = LevellingFile();
		string root = Path.Combine(m_DataPath, "www");
		string nvidia = Path.Combine(root, "tegrazone", "payload", "sampleuser", "BigTopTHD2");
		string mirror = Path.Combine(root, "~sampleuser", "BigTopTHD2");
		// The two server folders hold info files that differ only in the levelling version, 7
		// against 8. Only the second also holds the levelling file and the URL list, and the
		// cached contents asserted below come from it.
		Directory.CreateDirectory(nvidia);
		Directory.CreateDirectory(mirror);
		string info = "";
		// Each line is index, bundle name and size. Type gt is written as index gt + 1 with bundle
		// Game<gt>.unity3d, so juggling, read back as version 4 and Game3, is type 3 here.
		for (int gt = 0; gt < 10; gt++) info += (gt + 1) + ",Game" + gt + ".unity3d," + (1000 + gt) + "\n";
		File.WriteAllText(Path.Combine(nvidia, "VersionInfo.txt"), info + "7,MobileLevelling.gsf," + levelling.Length + "\n");
		File.WriteAllText(Path.Combine(mirror, "VersionInfo.txt"), info + "8,MobileLevelling.gsf," + levelling.Length + "\n");
		File.WriteAllBytes(Path.Combine(mirror, "MobileLevelling.gsf"), levelling);
		File.WriteAllText(Path.Combine(mirror, "VideoUrls.txt"), "http://promo\nhttp://melbevia\nhttp://bigtop\n");
		Environment.SetEnvironmentVariable("BIGTOP_WWW_ROOT", root);
		Boot();
		Frames(15);
		Assert.Equal(ASSETVERSIONING.STATUS.READY, ASSETVERSIONING.GetStatus());
		Assert.True(ASSETVERSIONING.HasVersionInfoMELBEVIA());
		Assert.Equal(4, ASSETVERSIONING.GetVersion(GAMETYPE.GAME_JUGGLING));
		Assert.Equal("Game3.unity3d", ASSETVERSIONING.GetBundleName(GAMETYPE.GAME_JUGGLING));
		Assert.Equal(info + "8,MobileLevelling.gsf," + levelling.Length + "\n", File.ReadAllText(Path.Combine(m_DataPath, "Versioning.txt")));
		Assert.Equal(levelling, File.ReadAllBytes(Path.Combine(m_DataPath, "MobileLevelling.gsf")));
		// The cached version file holds only the number from the chosen info file's levelling
		// line.
		Assert.Equal("8", File.ReadAllText(Path.Combine(m_DataPath, "MobileLevellingVersion.txt")));
		// The expected value is the third line of the URL list.
		Assert.Equal("http://bigtop", ASSETVERSIONING.GetAssetUrl(ASSETVERSIONING.ASSETURLS.FACEBOOK_BIGTOPTHD));
		Assert.Empty(Engine.s_Errors);
		ResetVersioning();
	}

	[Fact]
	public void MissingAssetServerLeavesVersioningInItsErrorState()
	{
		ResetVersioning();
		// With no local root set up, versioning ends in ERROR_VERSIONS and has no version info.
		Boot();
		Frames(2);
		Assert.Equal(ASSETVERSIONING.STATUS.ERROR_VERSIONS, ASSETVERSIONING.GetStatus());
		Assert.False(ASSETVERSIONING.HasVersionInfo());
		Assert.Equal(0, PERSISTANTCONTROL.RequestGameStatus(GAMETYPE.GAME_KNIFETHROW));
		Assert.Equal(3, PERSISTANTCONTROL.RequestGameStatus(GAMETYPE.GAME_CLOWNINGAROUND));
		Assert.Empty(Engine.s_Errors);
	}
}
