/*
 * Keeps player profiles, a shared high-score table and per-game levelling data in a tagged binary
 * block format on disk, and updates them as games report results and events. Profiles are found by
 * scanning one folder per profile ID and read for ID and name only at start-up; the full file is
 * read on demand, and global data lives in one file beside the folders. Reading and writing both
 * recurse through ReadBlock and WriteBlock, where container blocks hold child blocks. The instance
 * fields m_CurrProfile, m_GameVal, m_DiffVal, m_LevelVal, m_PlayData, m_ProductID and m_Scoring
 * carry the target object and loop position into each nested call. Init must run first, because it
 * builds the version table and paths that both directions depend on. Application quit, pause and
 * scene load then delete marked profiles and save the global file and each loaded profile.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Receives gameplay events through OnEvent once Init has called RegisterEvent; OnApplicationQuit
/// unregisters, while pause and scene load keep the registration.
/// </summary>
public class LADATABASE : LAEVENT_RECEIVER
{
	/// <summary>
	/// Profiles keyed by profile ID, which is also the folder name under the profile data
	/// directory. Entries flagged ProfileDeleted stay here, and are counted by GetNumberOfProfiles,
	/// until DeleteMarkedProfiles removes them together with their folders.
	/// </summary>
	private Dictionary<string, PROFILEDATA> m_Profiles;
	/// <summary>
	/// ID of the profile that drives settings, achievements and the main counters. It comes from
	/// the GLOBAL_MAINPROFILEID block of the global file or from SetMainProfile, is written back by
	/// SaveGlobalData, and is emptied when SetupForMainProfile fails.
	/// </summary>
	private string m_MainProfileID;
	/// <summary>
	/// Set only by SetupForMainProfile; OnEvent raises counters and checks achievements against
	/// this profile.
	/// </summary>
	private PROFILEDATA m_MainProfile;
	/// <summary>
	/// Profile last chosen by SetupForProfileID or LoadProfile. ReadBlock and WriteBlock also use
	/// it as the object they fill or serialise. SaveProfile, CreateProfile and the global
	/// high-score cases swap it and restore it afterwards; LoadProfile leaves it on the loaded
	/// profile, and LoadProfileBasics leaves it null.
	/// </summary>
	private PROFILEDATA m_CurrProfile;
	/// <summary>
	/// The two flag arrays are sized games × difficulties × 10 levels. Levels are 1-based
	/// elsewhere, so level L lives at index L - 1: level 1 at 0, level 10 at 9. The lookup tables
	/// and paths are built only by Init.
	/// </summary>
	public LADATABASE()
	{
		m_GlobalHighScores = new GameScoreList();
		m_bLastWasProfilesBest = new bool[(int)GAMETYPE.GAME_NUMGAMES, (int)DIFFICULTY.NUM_DIFFICULTIES, 10];
		m_bLastWasGlobalBest = new bool[(int)GAMETYPE.GAME_NUMGAMES, (int)DIFFICULTY.NUM_DIFFICULTIES, 10];
		m_Profiles = new Dictionary<string, PROFILEDATA>();
		m_MainProfileID = string.Empty;
	}
	
	/// <summary>
	/// Best result per game, difficulty and level across profiles. Registrations raise entries,
	/// LoadProfile passes each loaded profile's table to CopyBetter, a GLOBAL_HIGHSCORES block on
	/// load replaces the contents, and EnumerateProfiles swaps in a fresh table when the global
	/// file fails to read.
	/// </summary>
	private GameScoreList m_GlobalHighScores;

	/// <summary>
	/// Per-slot flag recording whether the last result registered for that game, difficulty and
	/// level beat the profile's previous best. Each registration overwrites it, and WriteBlock
	/// never saves it.
	/// </summary>
	private bool[, ,] m_bLastWasProfilesBest;
	/// <summary>
	/// Same flag for the global table, set only by RegisterGamePlayAttempt and
	/// RegisterGamePlayAttemptCheat.
	/// </summary>
	private bool[, ,] m_bLastWasGlobalBest;

	/// <summary>
	/// Maps a result block type to its game, so that ReadBlock can allocate the matching GAMERESULT
	/// subclass.
	/// </summary>
	private Dictionary<BLOCKTYPE, GAMETYPE> m_BlockToGame;
	/// <summary>
	/// Reverse of the map above; the result-list writer uses it to pick the per-slot result block
	/// for m_GameVal.
	/// </summary>
	private Dictionary<GAMETYPE, BLOCKTYPE> m_GameToBlock;
	/// <summary>
	/// Maps a game to its result-list container block, used when writing profile and global high
	/// scores.
	/// </summary>
	private Dictionary<GAMETYPE, BLOCKTYPE> m_GameToBlockList;
	/// <summary>
	/// Current format version of each block type. WriteBlock stamps every header from here, and
	/// ReadBlock sends any block whose stored version differs to ReadLegacyBlock.
	/// </summary>
	private Dictionary<BLOCKTYPE, uint> m_BlockVersions;

	/// <summary>
	/// The profile, global and verbose directories are static and filled by SetDirectories, so
	/// every instance shares them.
	/// </summary>
	private static string m_sProfileDataDirectory;
	private static string m_sGlobalDataDirectory;
	private static string m_sVerboseDirectory;
	/// <summary>
	/// Source of the data being read: a file path, or a fixed label for memory reads. It appears in
	/// end-of-data error messages and becomes a profile's FilePath when a PROFILE_DATA_FILE block
	/// is read.
	/// </summary>
	private string m_sCurrReading;
	/// <summary>
	/// Attempt being written or just read. PLAY_DATA_FILE sets it before each nested
	/// PLAY_DATA_ATTEMPT write, because WriteBlock takes no data argument.
	/// </summary>
	private PLAYDATA m_PlayData;
	/// <summary>
	/// These four hold the game, difficulty, level and achievement of the block in progress. Loops
	/// in WriteBlock set them before recursing and the leaf cases read them back; ReadBlock assigns
	/// them as it reads unlock keys.
	/// </summary>
	private GAMETYPE m_GameVal;
	private DIFFICULTY m_DiffVal;
	private ACHIEVEMENTTYPE m_AchvmntVal;
	private UNLOCKSTATE m_UnlockState;
	private int m_LevelVal;
	/// <summary>
	/// Destination array for SCORING_LIST blocks. Each per-game scoring block sets it before
	/// reading its children; all except plate spinning then hand it to the levelling object and
	/// null it.
	/// </summary>
	private SCORING[] m_Scoring;
	/// <summary>
	/// Purchase ID passed from the PROFILE_PURCHASES loop into the nested PRODUCT_ID write, and the
	/// last ID read on load.
	/// </summary>
	private string m_ProductID;
	/// <summary>
	/// Sticky failure flag for one load. The load entry points clear it, any nested reader may set
	/// it, ReadBlock and ReadBlocks stop early once it is set, and the entry point turns it into a
	/// false return.
	/// </summary>
	private bool m_bReadError;

	/// <summary>
	/// Instance registered by Init. The static count and iterator methods read through it and
	/// report 0, false or "ERROR" until it is set.
	/// </summary>
	private static LADATABASE sm_LaDatabase = null;
	/// <summary>
	/// Snapshot of m_Profiles taken by ProfileIteratorSetFirst. The iteration walks this list, so
	/// changes to the dictionary after SetFirst do not affect it until SetFirst runs again.
	/// </summary>
	private static List<KeyValuePair<string, PROFILEDATA>> m_IteratorProfileDataList = 
		new List<KeyValuePair<string, PROFILEDATA>>();

	/// <summary>
	/// Position of the static iterator within the snapshot; SetFirst and SetNext move it past
	/// entries marked deleted.
	/// </summary>
	private static int m_ProfileDataListIdx = 0;

	/// <summary>
	/// Builds the storage layout under Unity's per-application persistent data path: the global
	/// file sits at the root, each profile under Profile Data/&lt;ID&gt;/, and verbose output under
	/// Verbose/.
	/// </summary>
	public void SetDirectories()
	{
		// Every path ends with a separator, so later code appends folder and file names by plain
		// concatenation, for example m_sProfileDataDirectory + ID + separator + ProfileData.prd.
		m_sGlobalDataDirectory = Application.persistentDataPath + Path.DirectorySeparatorChar;
		m_sProfileDataDirectory = m_sGlobalDataDirectory + "Profile Data" + Path.DirectorySeparatorChar;

		m_sVerboseDirectory = m_sGlobalDataDirectory + "Verbose" + Path.DirectorySeparatorChar;
	}
	/// <summary>
	/// Fills the lookup tables used when reading and writing. Raising a version here sends older
	/// files through ReadLegacyBlock for that type, so a matching legacy case is needed, or those
	/// blocks are logged and skipped.
	/// </summary>
	public void SetupBlockVersions()
	{
		m_BlockToGame = new Dictionary<BLOCKTYPE, GAMETYPE>();
		m_BlockToGame.Add(BLOCKTYPE.KNIFETHROW_RESULT, GAMETYPE.GAME_KNIFETHROW);
		m_BlockToGame.Add(BLOCKTYPE.PLATESPIN_RESULT, GAMETYPE.GAME_PLATESPIN);
		m_BlockToGame.Add(BLOCKTYPE.HIGHDIVE_RESULT, GAMETYPE.GAME_HIGHDIVE);	
		m_BlockToGame.Add(BLOCKTYPE.JUGGLING_RESULT, GAMETYPE.GAME_JUGGLING);
		m_BlockToGame.Add(BLOCKTYPE.TEETERBOARD_RESULT, GAMETYPE.GAME_TEETERBOARD);
		m_BlockToGame.Add(BLOCKTYPE.TRAPEZE_RESULT, GAMETYPE.GAME_TRAPEZE);
		m_BlockToGame.Add(BLOCKTYPE.CLOWNINGAROUND_RESULT, GAMETYPE.GAME_CLOWNINGAROUND);
		m_BlockToGame.Add(BLOCKTYPE.BALLOONMODELLING_RESULT, GAMETYPE.GAME_BALLOONMODELLING);
		m_BlockToGame.Add(BLOCKTYPE.TIGERTRAINING_RESULT, GAMETYPE.GAME_TIGERTRAINING);
		m_BlockToGame.Add(BLOCKTYPE.ROLLINGGLOBE_RESULT, GAMETYPE.GAME_ROLLINGGLOBE);
		
		m_GameToBlock = new Dictionary<GAMETYPE, BLOCKTYPE>();
		m_GameToBlock.Add(GAMETYPE.GAME_KNIFETHROW, BLOCKTYPE.KNIFETHROW_RESULT);
		m_GameToBlock.Add(GAMETYPE.GAME_PLATESPIN, BLOCKTYPE.PLATESPIN_RESULT);
		m_GameToBlock.Add(GAMETYPE.GAME_HIGHDIVE, BLOCKTYPE.HIGHDIVE_RESULT);	
		m_GameToBlock.Add(GAMETYPE.GAME_JUGGLING, BLOCKTYPE.JUGGLING_RESULT);
		m_GameToBlock.Add(GAMETYPE.GAME_TEETERBOARD, BLOCKTYPE.TEETERBOARD_RESULT);
		m_GameToBlock.Add(GAMETYPE.GAME_TRAPEZE, BLOCKTYPE.TRAPEZE_RESULT);
		m_GameToBlock.Add(GAMETYPE.GAME_CLOWNINGAROUND, BLOCKTYPE.CLOWNINGAROUND_RESULT);
		m_GameToBlock.Add(GAMETYPE.GAME_BALLOONMODELLING, BLOCKTYPE.BALLOONMODELLING_RESULT);
		m_GameToBlock.Add(GAMETYPE.GAME_TIGERTRAINING, BLOCKTYPE.TIGERTRAINING_RESULT);
		m_GameToBlock.Add(GAMETYPE.GAME_ROLLINGGLOBE, BLOCKTYPE.ROLLINGGLOBE_RESULT);
		
		m_GameToBlockList = new Dictionary<GAMETYPE, BLOCKTYPE>();
		m_GameToBlockList.Add(GAMETYPE.GAME_KNIFETHROW, BLOCKTYPE.KNIFETHROW_RESULT_LIST);
		m_GameToBlockList.Add(GAMETYPE.GAME_PLATESPIN, BLOCKTYPE.PLATESPIN_RESULT_LIST);
		m_GameToBlockList.Add(GAMETYPE.GAME_HIGHDIVE, BLOCKTYPE.HIGHDIVE_RESULT_LIST);
		m_GameToBlockList.Add(GAMETYPE.GAME_JUGGLING, BLOCKTYPE.JUGGLING_RESULT_LIST);
		m_GameToBlockList.Add(GAMETYPE.GAME_TEETERBOARD, BLOCKTYPE.TEETERBOARD_RESULT_LIST);
		m_GameToBlockList.Add(GAMETYPE.GAME_TRAPEZE, BLOCKTYPE.TRAPEZE_RESULT_LIST);
		m_GameToBlockList.Add(GAMETYPE.GAME_CLOWNINGAROUND, BLOCKTYPE.CLOWNINGAROUND_RESULT_LIST);
		m_GameToBlockList.Add(GAMETYPE.GAME_BALLOONMODELLING, BLOCKTYPE.BALLOONMODELLING_RESULT_LIST);
		m_GameToBlockList.Add(GAMETYPE.GAME_TIGERTRAINING, BLOCKTYPE.TIGERTRAINING_RESULT_LIST);
		m_GameToBlockList.Add(GAMETYPE.GAME_ROLLINGGLOBE, BLOCKTYPE.ROLLINGGLOBE_RESULT_LIST);

		m_BlockVersions = new Dictionary<BLOCKTYPE, uint>();
		// Profiles
		m_BlockVersions.Add(BLOCKTYPE.PROFILE_DATA_FILE, 1);
		m_BlockVersions.Add(BLOCKTYPE.PROFILE_HIGHSCORES, 1);
		m_BlockVersions.Add(BLOCKTYPE.KNIFETHROW_RESULT_LIST, 1);
		m_BlockVersions.Add(BLOCKTYPE.KNIFETHROW_RESULT, 2);
		m_BlockVersions.Add(BLOCKTYPE.PLATESPIN_RESULT_LIST, 1);
		m_BlockVersions.Add(BLOCKTYPE.PLATESPIN_RESULT, 2);
		m_BlockVersions.Add(BLOCKTYPE.HIGHDIVE_RESULT_LIST, 1);	
		m_BlockVersions.Add(BLOCKTYPE.HIGHDIVE_RESULT, 2);	
		m_BlockVersions.Add(BLOCKTYPE.JUGGLING_RESULT_LIST, 1);
		m_BlockVersions.Add(BLOCKTYPE.JUGGLING_RESULT, 2);
		m_BlockVersions.Add(BLOCKTYPE.TEETERBOARD_RESULT_LIST, 1);
		m_BlockVersions.Add(BLOCKTYPE.TEETERBOARD_RESULT, 2);
		m_BlockVersions.Add(BLOCKTYPE.TRAPEZE_RESULT_LIST, 1);
		m_BlockVersions.Add(BLOCKTYPE.TRAPEZE_RESULT, 2);
		m_BlockVersions.Add(BLOCKTYPE.CLOWNINGAROUND_RESULT_LIST, 1);
		m_BlockVersions.Add(BLOCKTYPE.CLOWNINGAROUND_RESULT, 2);
		m_BlockVersions.Add(BLOCKTYPE.BALLOONMODELLING_RESULT_LIST, 1);
		m_BlockVersions.Add(BLOCKTYPE.BALLOONMODELLING_RESULT, 2);
		m_BlockVersions.Add(BLOCKTYPE.TIGERTRAINING_RESULT_LIST, 1);
		m_BlockVersions.Add(BLOCKTYPE.TIGERTRAINING_RESULT, 2);
		m_BlockVersions.Add(BLOCKTYPE.ROLLINGGLOBE_RESULT_LIST, 1);
		m_BlockVersions.Add(BLOCKTYPE.ROLLINGGLOBE_RESULT, 2);
		m_BlockVersions.Add(BLOCKTYPE.PROFILE_SETTINGS, 1);
		m_BlockVersions.Add(BLOCKTYPE.SETTINGS_VOLUMES, 1);
		m_BlockVersions.Add(BLOCKTYPE.SETTINGS_AIMING, 2);
		m_BlockVersions.Add(BLOCKTYPE.SETTINGS_SEENTUTORIALS, 1);
		m_BlockVersions.Add(BLOCKTYPE.SETTINGS_DEFAULTGAME, 1);
		m_BlockVersions.Add(BLOCKTYPE.PROFILE_PLAYER_DETAILS, 1);
		// The totals block is at version 10. ReadLegacyBlock accepts versions 1 to 10 of it, and
		// each version reads only the fields it stored.
		m_BlockVersions.Add(BLOCKTYPE.PLAYER_DETAILS_GAMETOTALS, 10);
		m_BlockVersions.Add(BLOCKTYPE.PLAY_DATA_FILE, 1);
		// Version 1 attempts stored the date day first and without seconds; ReadLegacyBlock
		// reorders the fields.
		m_BlockVersions.Add(BLOCKTYPE.PLAY_DATA_ATTEMPT, 2);
		// Globals
		m_BlockVersions.Add(BLOCKTYPE.GLOBAL_DATA_FILE, 1);
		m_BlockVersions.Add(BLOCKTYPE.GLOBAL_HIGHSCORES, 1);
		m_BlockVersions.Add(BLOCKTYPE.GLOBAL_MAINPROFILEID, 1);
		// Profile unlocks
		m_BlockVersions.Add(BLOCKTYPE.PROFILE_UNLOCKS, 1);
		// Unlock blocks older than version 3 are skipped on load, which leaves those entries as
		// they already were in memory.
		m_BlockVersions.Add(BLOCKTYPE.PROFILE_GAME_UNLOCK, 3);
		m_BlockVersions.Add(BLOCKTYPE.PROFILE_DIFF_UNLOCK, 3);
		m_BlockVersions.Add(BLOCKTYPE.PROFILE_LEVEL_UNLOCK, 3);
		m_BlockVersions.Add(BLOCKTYPE.PROFILE_ACHIEVEMENT_UNLOCK, 3);
		// Sixense streaming
		m_BlockVersions.Add(BLOCKTYPE.SIXENSE_DATA_FILE, 1);
		m_BlockVersions.Add(BLOCKTYPE.SIXENSE_FRAME, 1);
		m_BlockVersions.Add(BLOCKTYPE.SIXENSE_CONTROLLER_FRAME, 1);
		m_BlockVersions.Add(BLOCKTYPE.SIXENSE_DATA_TAG, 1);
		// Game Stuff
		m_BlockVersions.Add(BLOCKTYPE.GAME_SETUP_FILE, 1);
		m_BlockVersions.Add(BLOCKTYPE.GAME_LEVELLING, 1);
		// ReadLegacyBlock has version 1 readers for the knife throw, juggling, balloon modelling,
		// rolling globe and tiger training levelling blocks.
		m_BlockVersions.Add(BLOCKTYPE.KNIFETHROW_LEVELLING, 2);
		m_BlockVersions.Add(BLOCKTYPE.PLATESPIN_LEVELLING, 1);
		m_BlockVersions.Add(BLOCKTYPE.HIGHDIVE_LEVELLING, 1);
		m_BlockVersions.Add(BLOCKTYPE.JUGGLING_LEVELLING, 2);
		m_BlockVersions.Add(BLOCKTYPE.TEETERBOARD_LEVELLING, 1);
		m_BlockVersions.Add(BLOCKTYPE.TRAPEZE_LEVELLING, 1);
		m_BlockVersions.Add(BLOCKTYPE.CLOWNINGAROUND_LEVELLING, 1);
		m_BlockVersions.Add(BLOCKTYPE.TIGERTRAINING_LEVELLING, 2);
		m_BlockVersions.Add(BLOCKTYPE.BALLOONMODELLING_LEVELLING, 2);
		m_BlockVersions.Add(BLOCKTYPE.ROLLINGGLOBE_LEVELLING, 2);
		m_BlockVersions.Add(BLOCKTYPE.GAME_SCORING, 1);
		m_BlockVersions.Add(BLOCKTYPE.KNIFETHROW_SCORING, 1);
		m_BlockVersions.Add(BLOCKTYPE.PLATESPIN_SCORING, 1);
		m_BlockVersions.Add(BLOCKTYPE.HIGHDIVE_SCORING, 1);
		m_BlockVersions.Add(BLOCKTYPE.JUGGLING_SCORING, 1);
		m_BlockVersions.Add(BLOCKTYPE.TEETERBOARD_SCORING, 1);
		m_BlockVersions.Add(BLOCKTYPE.TRAPEZE_SCORING, 1);
		m_BlockVersions.Add(BLOCKTYPE.CLOWNINGAROUND_SCORING, 1);
		m_BlockVersions.Add(BLOCKTYPE.BALLOONMODELLING_SCORING, 1);
		m_BlockVersions.Add(BLOCKTYPE.TIGERTRAINING_SCORING, 1);
		m_BlockVersions.Add(BLOCKTYPE.ROLLINGGLOBE_SCORING, 1);
		m_BlockVersions.Add(BLOCKTYPE.SCORING_LIST, 1);
		//Store Stuff
		m_BlockVersions.Add(BLOCKTYPE.PROFILE_PURCHASES, 1);
		m_BlockVersions.Add(BLOCKTYPE.PRODUCT_ID, 1);
	}

	/// <summary>
	/// Must run before any load or save. It registers for events, publishes this instance to the
	/// static helpers, resolves the paths and builds the block tables that ReadBlock and WriteBlock
	/// index into.
	/// </summary>
	public void Init()
	{
		RegisterEvent();

		LADATABASE.sm_LaDatabase = this;

		SetDirectories();

		m_sCurrReading = string.Empty;

		SetupBlockVersions();
	}

	/// <summary>
	/// The order matters. Marked profiles are deleted first, so the ones whose folders were removed
	/// are not written back; then the global file with the main profile ID and global high scores
	/// is saved, and then each fully loaded profile.
	/// </summary>
	public void OnApplicationQuit(bool bOutputVerbose = false)
	{
		UnRegisterEvent();

		doverbose("OnApplicationQuit", bOutputVerbose, true);

		DeleteMarkedProfiles(bOutputVerbose);
		SaveGlobalData(bOutputVerbose);
		SaveLoadedProfileData(bOutputVerbose);
		closeverbose();
	}

	/// <summary>
	/// Runs the same save sequence as quit, but keeps the event registration.
	/// </summary>
	public void OnApplicationPause(bool bOutputVerbose = false)
	{
		doverbose("OnApplicationPause", bOutputVerbose, true);
		
		DeleteMarkedProfiles(bOutputVerbose);
		SaveGlobalData(bOutputVerbose);
		SaveLoadedProfileData(bOutputVerbose);

		closeverbose();
	}

	/// <summary>
	/// Saves on every scene load with the same sequence, so progress reaches disk between scenes as
	/// well as on exit.
	/// </summary>
	public void OnLevelWasLoaded(int level, bool bOutputVerbose = false)
	{
		doverbose("OnLevelWasLoaded", bOutputVerbose, true);
		
		DeleteMarkedProfiles(bOutputVerbose);
		SaveGlobalData(bOutputVerbose);
		SaveLoadedProfileData(bOutputVerbose);
		closeverbose();
	}

	/// <summary>
	/// Unlocks come from the main profile, not the current one; null when no main profile is set
	/// up.
	/// </summary>
	public UNLOCKDATA GetCurrentUnlockData()
	{
		if (m_MainProfile != null)
		{
			return m_MainProfile.ProfileUnlocks;
		}
		return null;
	}

	/// <summary>
	/// Makes the given profile current, loading its full file on first use. A profile that fails to
	/// load is treated as corrupt: its folder is deleted, its entry removed, and false is returned.
	/// </summary>
	public bool SetupForProfileID(string ProfileID, bool bOutptVerbose = false)
	{
		doverbose(ProfileID, bOutptVerbose, false, "_SetupForProfileID");
		if (!m_Profiles.ContainsKey(ProfileID))
		{
			tabstring("ERROR ProfileID " + ProfileID + " Does Not Exist");
			closeverbose();
			return false;
		}
		
		m_CurrProfile = m_Profiles[ProfileID];
		// Profiles found at start-up carry only ID and name until loaded. ProfileLoaded marks a
		// full read and also decides which profiles SaveLoadedProfileData writes.
		if (!m_CurrProfile.ProfileLoaded)
		{
			tabstring("Loading Profile " + ProfileID);
			// LoadProfile re-points m_CurrProfile at this same entry, so the ProfileLoaded test
			// reads the profile that was just loaded.
			if (!LoadProfile(ProfileID, true) || !m_CurrProfile.ProfileLoaded)
			{
				tabstring("Setup FAILED, deleting profile!");
				// DeleteProfile leaves the entry in place when the folder cannot be removed, so
				// the entry is also dropped here to keep the failed profile out of m_Profiles.
				DeleteProfile(ProfileID, true);
				if (m_Profiles.ContainsKey(ProfileID))
				{
					m_Profiles.Remove(ProfileID);
				}
				return false;
			}
		}

		// Stamped on every successful setup, whether or not a load was needed.
		m_CurrProfile.LeftyLastRecorded = System.DateTime.Now;

		tabstring("Done");
		closeverbose();
		return true;
	}

	/// <summary>
	/// Records one game for a profile, completed or not as bCompleted says. It adds the rounded
	/// play time and the score to the totals, queues a PLAYDATA attempt for the next save, stores
	/// the result as the slot's last score, and updates both best tables and their flags. Unknown
	/// profile IDs are ignored without error.
	/// </summary>
	public void RegisterGamePlayAttempt(string ProfileID, GAMERESULT result, 
		System.DateTime start, System.DateTime end, bool bCompleted = true)
	{
		TimeSpan tspan = end - start;
		if (m_Profiles.ContainsKey(ProfileID))
		{
			PROFILEDATA PData = m_Profiles[ProfileID];

			// Rounds the duration to whole seconds by adding 0.5 before flooring: 12.4 s becomes
			// 12 and 12.5 s becomes 13.
			uint ui32TotalSeconds = (uint)(Math.Floor(tspan.TotalSeconds + 0.5));

			// Per-game play time builds up in whole seconds, the unit the game totals block saves.
			PData.TotalGamePlayTime[result.Game] += ui32TotalSeconds;
			PData.TotalScoreEarned += result.TotalScore;
			// PlayDataList holds only this session's attempts; SaveProfile clears it after a
			// successful play-data save.
			PData.PlayDataList.Add(new PLAYDATA(start, ui32TotalSeconds, result, bCompleted));

			// The last-score slot is overwritten whatever the score, unlike the best tables below.
			PData.ProfileLastScores[result.Game, result.Difficulty, result.Level].Copy(result);
			
			bool bHasImproved;
			// The comparison runs against the global entry before it is updated. Its outcome is
			// both stored in the flag and used to decide the copy, and result.Level - 1 turns the
			// 1-based level into the array index.
			m_bLastWasGlobalBest[(int)result.Game, (int)result.Difficulty, result.Level - 1] 
				= bHasImproved = result.IsBetterThan(
					m_GlobalHighScores[result.Game, result.Difficulty, result.Level]);
			if (bHasImproved)
			{
				m_GlobalHighScores[result.Game, result.Difficulty, result.Level].Copy(result);
			}
			
			// The profile best is compared separately from the global table, so either flag can be
			// true on its own.
			m_bLastWasProfilesBest[(int)result.Game, (int)result.Difficulty, result.Level - 1]
				= bHasImproved = result.IsBetterThan(
					PData.ProfileHighScores[result.Game, result.Difficulty, result.Level]);
			if (bHasImproved)
			{
				PData.ProfileHighScores[result.Game, result.Difficulty, result.Level].Copy(result);
			}
		}	
	}

	/// <summary>
	/// Registers the game play attempt using the average score over all difficulties and levels of the selected operation
	/// </summary>
	/// <param name="result">Result.</param>
	public void RegisterAverageGamePlayAttempt(GAMERESULT result)
	{
		if (m_MainProfile != null)
		{			
			bool bHasImproved;
			
			m_bLastWasProfilesBest[(int)result.Game, (int)result.Difficulty, result.Level - 1] 
				= bHasImproved = result.IsBetterThan(
					m_MainProfile.ProfileHighScores[result.Game, result.Difficulty, result.Level]);
			if (bHasImproved)
			{
				m_MainProfile.ProfileHighScores[result.Game, result.Difficulty, result.Level].Copy(result);
			}
		}	
	}

	/// <summary>
	/// Same last-score and best-score bookkeeping as RegisterGamePlayAttempt, without play time,
	/// score total or a saved attempt record.
	/// </summary>
	public void RegisterGamePlayAttemptCheat(string ProfileID, GAMERESULT result)
	{
		if (m_Profiles.ContainsKey(ProfileID))
		{
			PROFILEDATA PData = m_Profiles[ProfileID];
			
			PData.ProfileLastScores[result.Game, result.Difficulty, result.Level].Copy(result);
			
			bool bHasImproved;
			m_bLastWasGlobalBest[(int)result.Game, (int)result.Difficulty, result.Level - 1] 
				= bHasImproved = result.IsBetterThan(
					m_GlobalHighScores[result.Game, result.Difficulty, result.Level]);
			if (bHasImproved)
			{
				m_GlobalHighScores[result.Game, result.Difficulty, result.Level].Copy(result);
			}
			
			m_bLastWasProfilesBest[(int)result.Game, (int)result.Difficulty, result.Level - 1]
				= bHasImproved = result.IsBetterThan(
					PData.ProfileHighScores[result.Game, result.Difficulty, result.Level]);
			if (bHasImproved)
			{
				PData.ProfileHighScores[result.Game, result.Difficulty, result.Level].Copy(result);
			}
		}	
	}

	/// <summary>
	/// Adds to the profile's float run-time total. Unlike the result registrations, an unknown
	/// profile ID throws.
	/// </summary>
	public void RegisterAppTime (string ProfileID, double playtime)
	{
		if (m_Profiles.ContainsKey(ProfileID))
		{
			PROFILEDATA PData = m_Profiles[ProfileID];
			
			// The double is narrowed to float before adding, matching the single-precision value
			// that the totals block stores.
			PData.TotalAppRunTime += (float)playtime;
		}
		else
		{
			throw new Exception("ERROR PROFILE ID " + ProfileID + " DOES NOT EXIST!");
		}
	}

	/// <summary>
	/// The new name stays in memory until the profile is saved, when PROFILE_PLAYER_DETAILS writes
	/// it; an unknown ID throws.
	/// </summary>
	public void RegisterNewProfileName(string ProfileID, string NewName)
	{
		if (m_Profiles.ContainsKey(ProfileID))
		{
			PROFILEDATA PData = m_Profiles[ProfileID];
			PData.ProfileName = NewName;
		}
		else
		{
			throw new Exception("ERROR PROFILE ID" + ProfileID + "DOES NOT EXIST!");
		}
	}

	/// <summary>
	/// Builds a 24-character ID. It starts with eight hex digits from the product of the
	/// machine-name and player-name hash codes, then a dash. It ends with the current millisecond
	/// in three hex digits and the second, minute, hour, day, month and two-digit year in two hex
	/// digits each.
	/// </summary>
	private string GenerateProfileID(string PlayerName)
	{
		DateTime dt = DateTime.Now;

		// The int product wraps silently in the default unchecked context, and x8 prints negative
		// values as their 32-bit two's-complement bits, so this part is always eight digits; -1
		// prints as ffffffff.
		string id = String.Format("{0:x8}-", 
			Environment.MachineName.GetHashCode() * PlayerName.GetHashCode() // 8-digit hexadecimal value
			);
		// Millisecond peaks at 999, which is 3e7, so three digits suffice; the other parts peak at
		// 59, which is 3b, so two suffice.
		id += String.Format("{0:x3}", dt.Millisecond); // 3-digit hexadecimal value
		id += String.Format("{0:x2}", dt.Second); // 2-digit hexadecimal value
		id += String.Format("{0:x2}", dt.Minute); // 2-digit hexadecimal value
		id += String.Format("{0:x2}", dt.Hour); // 2-digit hexadecimal value
		id += String.Format("{0:x2}", dt.Day); // 2-digit hexadecimal value
		id += String.Format("{0:x2}", dt.Month); // 2-digit hexadecimal value
		// The same name on the same machine within the same millisecond gives the same ID, and
		// CreateProfile's dictionary Add would then throw.
		id += String.Format("{0:x2}", dt.Year % 100); // 2-digit hexadecimal value

		return id;
	}

	/// <summary>
	/// Null until a setup or load has chosen a profile, and null again straight after
	/// LoadProfileBasics.
	/// </summary>
	public PROFILEDATA GetCurrentProfile()
	{
		return m_CurrProfile;
	}

	/// <summary>
	/// Returns an empty string rather than null when no profile is current, as do the other name
	/// and ID getters below.
	/// </summary>
	public string GetCurrentProfileName()
	{
		if (m_CurrProfile != null)
		{
			return m_CurrProfile.ProfileName;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Null until SetupForMainProfile succeeds, and reset to null when it fails.
	/// </summary>
	public PROFILEDATA GetMainProfile()
	{
		return m_MainProfile;
	}
	
	public string GetMainProfileName()
	{
		if (m_MainProfile != null)
		{
			return m_MainProfile.ProfileName;
		}
		
		return string.Empty;
	}

	public string GetCurrentProfileID()
	{
		if (m_CurrProfile != null)
		{
			return m_CurrProfile.ProfileID;
		}
		return string.Empty;
	}
	
	public string GetMainProfileID()
	{
		if (m_MainProfile != null)
		{
			return m_MainProfile.ProfileID;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// An ID not in m_Profiles gives an empty string; profiles marked deleted are still found.
	/// </summary>
	public string GetProfileNameFromID(string id)
	{
		if (m_Profiles.ContainsKey(id))
		{
			return m_Profiles[id].ProfileName;
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Turns gameplay events into lifetime counters. The main profile's counter goes up and the
	/// matching achievement range is checked again. A different current profile gets the same
	/// increase without the achievement check, and events not listed change nothing.
	/// </summary>
	public override void OnEvent (LAEVENTTYPE evnt, params object[] parameters)
	{
		// With no main profile set, only the current-profile branch below can apply.
		if (m_MainProfile != null)
		{
			switch (evnt)
			{
			case LAEVENTTYPE.EVNT_BALLOONMODEL:
				m_MainProfile.TotalBalloonModels++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.BALMODELSMADE_50, 
					ACHIEVEMENTTYPE.BALMODELSMADE_1000);
				break;
			case LAEVENTTYPE.EVNT_BALLOONRELEASE:
				m_MainProfile.TotalBalloonsReleased++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.BALMODELSFAILED_10, 
					ACHIEVEMENTTYPE.BALMODELSFAILED_50);
				break;
			case LAEVENTTYPE.EVNT_TRICKTEETER:
				m_MainProfile.TotalTeeterTricks++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.TEETERTRICKS_50, 
					ACHIEVEMENTTYPE.TEETERTRICKS_1000);
				break;
			case LAEVENTTYPE.EVNT_THROWPIE:
				m_MainProfile.TotalPiesThrown++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.PIESTHROWN_50, 
					ACHIEVEMENTTYPE.PIESTHROWN_1000);
				break;
			case LAEVENTTYPE.EVNT_HITCLOWN:
				m_MainProfile.TotalClownsHit++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.CLOWNSHIT_50, 
					ACHIEVEMENTTYPE.CLOWNSHIT_1000);
				break;
			case LAEVENTTYPE.EVNT_PERFECTDIVE:
				m_MainProfile.TotalPerfectHighDives++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.PERFECTDIVES_50, 
					ACHIEVEMENTTYPE.PERFECTDIVES_1000);
				break;
			case LAEVENTTYPE.EVNT_TRICKTRAPEZE:
				m_MainProfile.TotalTrapezeTricks++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.TRAPEZETRICKS_50, 
					ACHIEVEMENTTYPE.TRAPEZETRICKS_1000);
				break;
			case LAEVENTTYPE.EVNT_TRICKJUGGINLING:
				m_MainProfile.TotalJugglingTricks++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.JUGGLINGTRICKS_50, 
					ACHIEVEMENTTYPE.JUGGLINGTRICKS_1000);
				break;
			case LAEVENTTYPE.EVNT_GLOBETRICK:
				m_MainProfile.TotalGlobeTricks++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.GLOBETRICKS_50, 
					ACHIEVEMENTTYPE.GLOBETRICKS_1000);
				break;
			case LAEVENTTYPE.EVNT_GLOBEFALL:
				m_MainProfile.TotalGlobeFalls++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.GLOBEFALLS_10, 
					ACHIEVEMENTTYPE.GLOBEFALLS_50);
				break;
			case LAEVENTTYPE.EVNT_GLOBEDISTANCE:
				// The payload arrives as object, so parameters[0] must be a boxed float; a boxed
				// double or int throws InvalidCastException on this unboxing cast, and so does the
				// same cast at the plate-spin timer.
				m_MainProfile.TotalGlobeDistance += (float)parameters[0];
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.GLOBEDISTANCE_50, 
					ACHIEVEMENTTYPE.GLOBEDISTANCE_1000);
				break;
			case LAEVENTTYPE.EVNT_TIGERTRICK:
				m_MainProfile.TotalTigerTricks++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.TIGERTRICKS_50, 
					ACHIEVEMENTTYPE.TIGERTRICKS_1000);
				break;
			case LAEVENTTYPE.EVNT_TIGERFEED:
				m_MainProfile.TotalTigerFeeds++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.TIGERFEEDS_50, 
					ACHIEVEMENTTYPE.TIGERFEEDS_1000);
				break;
			case LAEVENTTYPE.EVNT_TIGERBORED:
				m_MainProfile.TotalTigersBored++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.TIGERSBORED_10, 
					ACHIEVEMENTTYPE.TIGERSBORED_50);
				break;
			case LAEVENTTYPE.EVNT_PLATESPINTIMER:
				m_MainProfile.TotalPlateSpinTime += (float)parameters[0];
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.PLATESPINTIME_10, 
					ACHIEVEMENTTYPE.PLATESPINTIME_120);
				break;
			case LAEVENTTYPE.EVNT_PLATESMASH:
				m_MainProfile.TotalPlatesSmashed++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.PLATESSMASHED_10, 
					ACHIEVEMENTTYPE.PLATESSMASHED_50);
				break;
			case LAEVENTTYPE.EVNT_THROWNKNIFE:
				m_MainProfile.TotalKnivesThrown++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.KNIVESTHROWN_50, 
					ACHIEVEMENTTYPE.KNIVESTHROWN_1000);
				break;
			case LAEVENTTYPE.EVNT_BURSTBALLOON:
				m_MainProfile.TotalBalloonsBurst++;
				m_MainProfile.ProfileUnlocks.CheckLockRange(
					ACHIEVEMENTTYPE.BALLOONSBURST_50, 
					ACHIEVEMENTTYPE.BALLOONSBURST_1000);
				break;
			}
		}
		// The reference comparison stops a double count when the current profile is the main one.
		if (m_CurrProfile != null && m_CurrProfile != m_MainProfile)
		{
			switch (evnt)
			{
			case LAEVENTTYPE.EVNT_BALLOONMODEL:
				m_CurrProfile.TotalBalloonModels++;
				break;
			case LAEVENTTYPE.EVNT_BALLOONRELEASE:
				m_CurrProfile.TotalBalloonsReleased++;
				break;
			case LAEVENTTYPE.EVNT_TRICKTEETER:
				m_CurrProfile.TotalTeeterTricks++;
				break;
			case LAEVENTTYPE.EVNT_THROWPIE:
				m_CurrProfile.TotalPiesThrown++;
				break;
			case LAEVENTTYPE.EVNT_HITCLOWN:
				m_CurrProfile.TotalClownsHit++;
				break;
			case LAEVENTTYPE.EVNT_PERFECTDIVE:
				m_CurrProfile.TotalPerfectHighDives++;
				break;
			case LAEVENTTYPE.EVNT_TRICKTRAPEZE:
				m_CurrProfile.TotalTrapezeTricks++;
				break;
			case LAEVENTTYPE.EVNT_TRICKJUGGINLING:
				m_CurrProfile.TotalJugglingTricks++;
				break;
			case LAEVENTTYPE.EVNT_GLOBETRICK:
				m_CurrProfile.TotalGlobeTricks++;
				break;
			case LAEVENTTYPE.EVNT_GLOBEFALL:
				m_CurrProfile.TotalGlobeFalls++;
				break;
			case LAEVENTTYPE.EVNT_GLOBEDISTANCE:
				m_CurrProfile.TotalGlobeDistance += (float)parameters[0];
				break;
			case LAEVENTTYPE.EVNT_TIGERTRICK:
				m_CurrProfile.TotalTigerTricks++;
				break;
			case LAEVENTTYPE.EVNT_TIGERFEED:
				m_CurrProfile.TotalTigerFeeds++;
				break;
			case LAEVENTTYPE.EVNT_TIGERBORED:
				m_CurrProfile.TotalTigersBored++;
				break;
			case LAEVENTTYPE.EVNT_PLATESPINTIMER:
				m_CurrProfile.TotalPlateSpinTime += (float)parameters[0];
				break;
			case LAEVENTTYPE.EVNT_PLATESMASH:
				m_CurrProfile.TotalPlatesSmashed++;
				break;
			case LAEVENTTYPE.EVNT_THROWNKNIFE:
				m_CurrProfile.TotalKnivesThrown++;
				break;
			case LAEVENTTYPE.EVNT_BURSTBALLOON:
				m_CurrProfile.TotalBalloonsBurst++;
				break;
			}
		}
	}

	/// <summary>
	/// Reports the flag set by the last global comparison for this slot. Game and difficulty must
	/// lie inside their enum ranges and level in 1 to 10, or ArgumentException is thrown; the
	/// getters below make the same checks.
	/// </summary>
	public bool WasLastGlobalBestResult(GAMETYPE type, DIFFICULTY diff, int level)
	{
		int g = (int)type;
		if (g < 0 || g >= (int)GAMETYPE.GAME_NUMGAMES)
		{
			throw new ArgumentException("Argument out of range", "type " + g);
		}
		
		g = (int)diff;
		if (g < 0 || g >= (int)DIFFICULTY.NUM_DIFFICULTIES)
		{
			throw new ArgumentException("Argument out of range", "diff " + g);
		}	
		
		// Levels are 1-based, so 0 and 11 are both rejected before the level - 1 index is taken.
		if (level < 1 || level > 10)
		{
			throw new ArgumentException("Argument out of range", "level " + level);
		}
		
		return m_bLastWasGlobalBest[(int)type, (int)diff, level - 1];
	}

	public bool WasLastProfilesBestResult(GAMETYPE type, DIFFICULTY diff, int level)
	{
		int g = (int)type;
		if (g < 0 || g >= (int)GAMETYPE.GAME_NUMGAMES)
		{
			throw new ArgumentException("Argument out of range", "type " + g);
		}
		
		g = (int)diff;
		if (g < 0 || g >= (int)DIFFICULTY.NUM_DIFFICULTIES)
		{
			throw new ArgumentException("Argument out of range", "diff " + g);
		}	
		
		if (level < 1 || level > 10)
		{
			throw new ArgumentException("Argument out of range", "level " + level);
		}
		
		return m_bLastWasProfilesBest[(int)type, (int)diff, level - 1];
	}	
	
	/// <summary>
	/// An unknown profile ID raises ArgumentException here instead of the dictionary's
	/// KeyNotFoundException.
	/// </summary>
	public GAMERESULT GetProfilesBestResult(string ProfileID, GAMETYPE type, DIFFICULTY diff, int level)
	{
		int g = (int)type;
		if (g < 0 || g >= (int)GAMETYPE.GAME_NUMGAMES)
		{
			throw new ArgumentException("Argument out of range", "type " + g);
		}
		
		g = (int)diff;
		if (g < 0 || g >= (int)DIFFICULTY.NUM_DIFFICULTIES)
		{
			throw new ArgumentException("Argument out of range", "diff " + g);
		}	

		if (level < 1 || level > 10)
		{
			throw new ArgumentException("Argument out of range", "level " + level);
		}
		
		if (! m_Profiles.ContainsKey(ProfileID))
		{
			throw new ArgumentException("Profile Does Not Exist", "ProfileID " + ProfileID);
		}
		
		return m_Profiles[ProfileID].ProfileHighScores[type, diff, level];
	}

	/// <summary>
	/// Returns the slot from m_GlobalHighScores after the same range checks; it needs no profile.
	/// </summary>
	public GAMERESULT GetGlobalBestResult(GAMETYPE type, DIFFICULTY diff, int level)
	{
		int g = (int)type;
		if (g < 0 || g >= (int)GAMETYPE.GAME_NUMGAMES)
		{
			throw new ArgumentException("Argument out of range", "type " + g);
		}
		
		g = (int)diff;
		if (g < 0 || g >= (int)DIFFICULTY.NUM_DIFFICULTIES)
		{
			throw new ArgumentException("Argument out of range", "diff " + g);
		}	
		
		if (level < 1 || level > 10)
		{
			throw new ArgumentException("Argument out of range", "level " + level);
		}
	
		return m_GlobalHighScores[type, diff, level];
	}
	
	/// <summary>
	/// Returns the last stored result for the slot, whether or not it was a best.
	/// </summary>
	public GAMERESULT GetProfilesLastResult(string ProfileID, GAMETYPE type, DIFFICULTY diff, int level)
	{
		int g = (int)type;
		if (g < 0 || g >= (int)GAMETYPE.GAME_NUMGAMES)
		{
			throw new ArgumentException("Argument out of range", "type " + g);
		}
		
		g = (int)diff;
		if (g < 0 || g >= (int)DIFFICULTY.NUM_DIFFICULTIES)
		{
			throw new ArgumentException("Argument out of range", "diff " + g);
		}	
		
		if (level < 1 || level > 10)
		{
			throw new ArgumentException("Argument out of range", "level " + level);
		}
		
		if (! m_Profiles.ContainsKey(ProfileID))
		{
			throw new ArgumentException("Profile Does Not Exist", "ProfileID " + ProfileID);
		}
		
		return m_Profiles[ProfileID].ProfileLastScores[type, diff, level];
	}    

	/// <summary>
	/// Creates the result object for a game, so that its Read and Write use that game's layout.
	/// Four games have no subclass and use the base GAMERESULT. Game is set before returning, and
	/// values outside the listed games throw.
	/// </summary>
	public static GAMERESULT AllocGameResult(GAMETYPE type)
	{
		GAMERESULT alloc;
		switch(type)
		{
		case GAMETYPE.GAME_KNIFETHROW:
			alloc = new KNIFETHROWRESULT();
			break;
		case GAMETYPE.GAME_PLATESPIN:
			alloc = new PLATESPINNINGRESULT();
			break;
		case GAMETYPE.GAME_CLOWNINGAROUND:
			alloc = new CLOWNAROUNDRESULT();
			break;
		case GAMETYPE.GAME_JUGGLING:
			alloc = new JUGGLINGRESULT();
			break;
		case GAMETYPE.GAME_HIGHDIVE:
			alloc = new HIGHDIVERESULT();
			break;
		case GAMETYPE.GAME_TIGERTRAINING:
			alloc = new TIGERTRAININGRESULT();
			break;
		case GAMETYPE.GAME_TEETERBOARD:
			alloc = new GAMERESULT();
			break;
		case GAMETYPE.GAME_TRAPEZE:
			alloc = new GAMERESULT();
			break;
		case GAMETYPE.GAME_BALLOONMODELLING:
			alloc = new GAMERESULT();
			break;
		case GAMETYPE.GAME_ROLLINGGLOBE:
			alloc = new GAMERESULT();
			break;
		default:
			throw new ArgumentException("Invlaid GAMETYPE: (int)" + (int)type , "type");
		}
		alloc.Game = type;
		return alloc;
	}

	/// <summary>
	/// Builds a fully populated array. The array is created with the subclass element type, and
	/// every slot holds a new object of that subclass with Game set; a size of 0 returns an empty
	/// array.
	/// </summary>
	public static GAMERESULT[] AllocGameResultArray(GAMETYPE type, uint size)
	{
		GAMERESULT[] gra;
		switch(type)
		{
		case GAMETYPE.GAME_KNIFETHROW:
			// The runtime type is KNIFETHROWRESULT[] even though it is returned as GAMERESULT[],
			// so by array covariance, storing a base GAMERESULT into it later would throw
			// ArrayTypeMismatchException.
			gra = new KNIFETHROWRESULT[size];
			for (int i = 0; i < size; i++)
			{
				gra[i] = new KNIFETHROWRESULT();
				gra[i].Game = type;
			}
			break;
		case GAMETYPE.GAME_PLATESPIN:
			gra = new PLATESPINNINGRESULT[size];
			for (int i = 0; i < size; i++)
			{
				gra[i] = new PLATESPINNINGRESULT();
				gra[i].Game = type;
			}
			break;
		case GAMETYPE.GAME_CLOWNINGAROUND:
			gra = new CLOWNAROUNDRESULT[size];
			for (int i = 0; i < size; i++)
			{
				gra[i] = new CLOWNAROUNDRESULT();
				gra[i].Game = type;
			}
			break;
		case GAMETYPE.GAME_JUGGLING:
			gra = new JUGGLINGRESULT[size];
			for (int i = 0; i < size; i++)
			{
				gra[i] = new JUGGLINGRESULT();
				gra[i].Game = type;
			}
			break;
		case GAMETYPE.GAME_HIGHDIVE:
			gra = new HIGHDIVERESULT[size];
			for (int i = 0; i < size; i++)
			{
				gra[i] = new HIGHDIVERESULT();
				gra[i].Game = type;
			}
			break;
		case GAMETYPE.GAME_TIGERTRAINING:
			gra = new TIGERTRAININGRESULT[size];
			for (int i = 0; i < size; i++)
			{
				gra[i] = new TIGERTRAININGRESULT();
				gra[i].Game = type;
			}
			break;
		case GAMETYPE.GAME_TEETERBOARD:
			gra = new GAMERESULT[size];
			for (int i = 0; i < size; i++)
			{
				gra[i] = new GAMERESULT();
				gra[i].Game = type;
			}
			break;
		case GAMETYPE.GAME_TRAPEZE:
			gra = new GAMERESULT[size];
			for (int i = 0; i < size; i++)
			{
				gra[i] = new GAMERESULT();
				gra[i].Game = type;
			}
			break;
		case GAMETYPE.GAME_BALLOONMODELLING:
			gra = new GAMERESULT[size];
			for (int i = 0; i < size; i++)
			{
				gra[i] = new GAMERESULT();
				gra[i].Game = type;
			}
			break;
		case GAMETYPE.GAME_ROLLINGGLOBE:
			gra = new GAMERESULT[size];
			for (int i = 0; i < size; i++)
			{
				gra[i] = new GAMERESULT();
				gra[i].Game = type;
			}
			break;
		default:
			throw new ArgumentException("Invalid GAMETYPE: (int)" + (int)type , "type");
		}
		
		return gra;
	}

	/// <summary>
	/// Counts every entry, including profiles marked deleted but not yet removed; 0 before Init.
	/// </summary>
	public static int GetNumberOfProfiles()
	{
		if (sm_LaDatabase != null)
		{
			return sm_LaDatabase.m_Profiles.Count;
		}
		return 0;
	}

	/// <summary>
	/// Day, month and year with zero padding, so day 5 and month 3 give 05-03- followed by the
	/// four-digit year. SaveProfile uses this to name the per-day play-data folder.
	/// </summary>
	public static string GetDateString(DateTime dt)
	{
		return string.Format("{0:d2}-{1:d2}-{2:d4}", dt.Day, dt.Month, dt.Year);
	}
	/// <summary>
	/// Hour, minute and second with two digits each and dots between, so 9:07:03 becomes 09.07.03.
	/// </summary>
	public static string GetTimeString(DateTime dt)
	{
		return string.Format("{0:d2}.{1:d2}.{2:d2}", dt.Hour, dt.Minute, dt.Second);
	}
	
	/// <summary>
	/// Starts a fresh iteration: copies every dictionary entry into the static snapshot, then moves
	/// to the first one not marked deleted. Returns false when there is none or Init has not run,
	/// and the name and ID getters then report ERROR.
	/// </summary>
	public static bool ProfileIteratorSetFirst()
	{
		// Clearing first means a second SetFirst restarts from the beginning and picks up profiles
		// added since the last one.
		m_IteratorProfileDataList.Clear();
		m_ProfileDataListIdx = 0;
		if (sm_LaDatabase != null)
		{
			if (sm_LaDatabase.m_Profiles.Count > 0)
			{
				foreach (var kvp in sm_LaDatabase.m_Profiles)
				{
					m_IteratorProfileDataList.Add(kvp);
					
					if(kvp.Value == null)
					{
						Debug.LogWarning("Profile Data null in sm_LaDatabase.m_Profiles! " + kvp.Key);
					}
				}
			}
			
			// Entries marked deleted are stepped over, so the index rests on the first live
			// profile whenever true is returned.
			while(m_ProfileDataListIdx < m_IteratorProfileDataList.Count)
			{
				var kvp = m_IteratorProfileDataList[m_ProfileDataListIdx];
				
				var profData = kvp.Value;
				
				if (profData.ProfileDeleted == false)
				{
					return true;
				}
				++m_ProfileDataListIdx;
			}
		}
		return false;
	}

	/// <summary>
	/// Moves past the current entry to the next live one, stepping over deleted and null entries;
	/// false once the snapshot is used up.
	/// </summary>
	public static bool ProfileIteratorSetNext()
	{
		if (sm_LaDatabase != null)
		{
			++m_ProfileDataListIdx;
			
			while(m_ProfileDataListIdx < m_IteratorProfileDataList.Count)
			{
				
				var kvp = m_IteratorProfileDataList[m_ProfileDataListIdx];
				
				var profData = kvp.Value;
				
				if (profData != null)
				{
					if(profData.ProfileDeleted == false)
					{
						return true;
					}
				}
				else
				{
					Debug.LogWarning("Profile Data null in iterator! " + kvp.Key);
				}
				
				++m_ProfileDataListIdx;
			}
			
			// The loop above ends only when the index has reached the end, so this comparison is
			// false here.
			return (m_ProfileDataListIdx < m_IteratorProfileDataList.Count);
			
		}
		return false;
	}
	
	/// <summary>
	/// Reads the entry at the current position without moving; an index out of range or null data
	/// gives ERROR.
	/// </summary>
	public static string ProfileIteratorGetName()
	{
		// Get first WITHOUT incrementing...
		if (sm_LaDatabase != null)
		{
			if (m_ProfileDataListIdx < m_IteratorProfileDataList.Count)
			{
				var kvp = m_IteratorProfileDataList[m_ProfileDataListIdx];
				
				var profData = kvp.Value;
				if(profData != null)
				{
					return profData.ProfileName;
				}
			}
		}
		
		PERSISTANTCONTROL.AndroidDebugLog("Error in ProfileIterator");
		
		return "ERROR";
	}
	
	/// <summary>
	/// Reads the ID at the current position without moving; out of range gives ERROR.
	/// </summary>
	public static string ProfileIteratorGetID()
	{
		// Get first WITHOUT incrementing...
		if (sm_LaDatabase != null)
		{
			if (m_ProfileDataListIdx < m_IteratorProfileDataList.Count)
			{
				return m_IteratorProfileDataList[m_ProfileDataListIdx].Value.ProfileID;
			}
		}
		return "ERROR";
	}

	/// <summary>
	/// Start-up scan. Each subfolder whose name lacks deleted_ and holds exactly one .prd file is
	/// read for ID and name only and added under its folder name, and corrupt profiles are deleted
	/// on the spot. It then loads the global file, which sets the main profile ID and the global
	/// high scores.
	/// </summary>
	public void EnumerateProfiles(bool bOutputVerbose = false)
	{
		doverbose("EnumerateProfiles", bOutputVerbose, false, "_Verbose");
		DirectoryInfo diProfiles;
		DirectoryInfo[] dirsProfiles;
		try
		{
			// GetDirectories throws when the profile directory is missing. That is taken as no
			// profiles, and in that case the global file is not loaded either.
			diProfiles = new DirectoryInfo(m_sProfileDataDirectory);
			dirsProfiles = diProfiles.GetDirectories();
		}
		catch
		{
			tabstring("Could not enumerate profiles.. Assuming none");
			closeverbose();
			return;
		}
		
		// Entries are added with Add and m_Profiles is not cleared here, so this scan expects the
		// dictionary not to hold these IDs already.
		++tabulation;
		tabstring("Processing " + dirsProfiles.Length + " Profile Director" + (dirsProfiles.Length == 1 ? "y" : "ies"));
		
		foreach (var pDir in dirsProfiles)
		{
			// Folders whose names contain deleted_ are left on disk and never loaded.
			if (pDir.Name.Contains("deleted_"))
			{
				tabstring("Skipping deleted profile " + pDir.Name);
				continue;
			}
			
			tabstring("Directory " + pDir.FullName + " Contains");
			++tabulation;
			FileInfo[] fiFiles = pDir.GetFiles("*.prd");
			// With no .prd file or several, the folder is reported and skipped, not deleted.
			if (fiFiles.Length != 1)
			{
				tabstring("Incorrect structure: Found " + fiFiles.Length + " prd file(s) in " + pDir.FullName);
			}
			else
			{
				tabstring(fiFiles[0].Name);
				PROFILEDATA pd = new PROFILEDATA();
				// Only the player details block is read, filling pd directly through the ref
				// parameter.
				bool bLoaded = LoadProfileBasics(fiFiles[0].FullName, ref pd, true);
				
				if (! bLoaded)
				{
					tabstring("Corrupt profile found! Deleting");
					Debug.LogWarning("Deleting Corrupt Profile " + pDir.Name);
					// Removes the whole folder. The entry was never added, so the Remove inside
					// DeleteProfile finds nothing and does nothing.
					DeleteProfile(pDir.Name, true);
				}
				else
				{
					// deleted or not, we want this little info (so we can actually delete it)
					m_Profiles.Add(pDir.Name, pd);
				}
				--tabulation;
			}
		}
		tabstring("Done Processing Profile Directories");
		--tabulation;
		
		// The global file sits beside the profile folder. It holds a GLOBAL_DATA_FILE block whose
		// children are the main profile ID and the global high scores.
		string gld = m_sGlobalDataDirectory + "CircusChallenge.gld";
		tabstring("Loading Global Data " + gld);
		bool bGlb = LoadDataFromFile(gld, bOutputVerbose);
		// A failed read gets a fresh, empty score table instead of keeping whatever part was read.
		if (!bGlb)
		{
			tabstring("Corrupt global data found!");
			Debug.LogWarning("Corrupt global data found!");
			m_GlobalHighScores = new GameScoreList();
		}
		
		closeverbose();
	}
	
	/// <summary>
	/// Variant of the start-up scan used before reading play data. It empties m_Profiles first and
	/// does not skip folders whose names contain deleted_.
	/// </summary>
	private void EnumerateProfilesForPlayData(bool bOutputVerbose = false)
	{
		m_Profiles.Clear();

		doverbose("EnumerateProfilesForPlayData", bOutputVerbose, false, "_Verbose");
		DirectoryInfo diProfiles;
		DirectoryInfo[] dirsProfiles;
		try
		{
			diProfiles = new DirectoryInfo(m_sProfileDataDirectory);
			dirsProfiles = diProfiles.GetDirectories();
		}
		catch
		{
			tabstring("Could not enumerate profiles.. Assuming none");
			closeverbose();
			return;
		}
		
		++tabulation;
		tabstring("Processing " + dirsProfiles.Length + " Profile Director" + (dirsProfiles.Length == 1 ? "y" : "ies"));
		
		foreach (var pDir in dirsProfiles)
		{
			tabstring("Directory " + pDir.FullName + " Contains");
			++tabulation;
			FileInfo[] fiFiles = pDir.GetFiles("*.prd");
			if (fiFiles.Length != 1)
			{
				tabstring("Incorrect structure: Found " + fiFiles.Length + " prd file(s) in " + pDir.FullName);
			}
			else
			{
				tabstring(fiFiles[0].Name);
				PROFILEDATA pd = new PROFILEDATA();
				bool bLoaded = LoadProfileBasics(fiFiles[0].FullName, ref pd, true);
				
				if (! bLoaded)
				{
					tabstring("Corrupt profile found! Deleting");
					Debug.LogWarning("Deleting Corrupt Profile " + pDir.Name);
					DeleteProfile(pDir.Name, true);
				}
				else
				{
					// deleted or not, we want this little info (so we can actually delete it)
					m_Profiles.Add(pDir.Name, pd);
				}
				--tabulation;
			}
		}
		tabstring("Done Processing Profile Directories");
		--tabulation;
		
		string gld = m_sGlobalDataDirectory + "CircusChallenge.gld";
		tabstring("Loading Global Data " + gld);
		bool bGlb = LoadDataFromFile(gld, bOutputVerbose);
		if (!bGlb)
		{
			tabstring("Corrupt global data found!");
			Debug.LogWarning("Corrupt global data found!");
			m_GlobalHighScores = new GameScoreList();
		}
		
		closeverbose();
	}
	
	public void LoadPlayDataInformation()
	{
		EnumerateProfilesForPlayData(true);
		foreach (string sk in m_Profiles.Keys)
		{
			// LoadProfile points m_CurrProfile at this profile, and the .pld reads below append to
			// whatever m_CurrProfile is, so this call must come first.
			LoadProfile(sk, true);
			// Cleared before reading so that repeated calls do not add the same attempts twice.
			m_CurrProfile.PlayDataListLoaded.Clear();
			
			// FilePath was set from m_sCurrReading when the PROFILE_DATA_FILE block was read.
			string playDataDir = Path.GetDirectoryName(m_CurrProfile.FilePath) + "/PlayData";
			DirectoryInfo diPlayData;
			DirectoryInfo[] dirsPlayData;
			try
			{
				diPlayData = new DirectoryInfo(playDataDir);
				dirsPlayData = diPlayData.GetDirectories();
			}
			catch
			{
				// A profile with no PlayData folder just adds no attempts.
				PERSISTANTCONTROL.AndroidDebugLog("Could not get play data folders.. Assuming none");
				continue;
			}
			foreach (DirectoryInfo dateDir in dirsPlayData)
			{
				DirectoryInfo diPlayDataDate;
				FileInfo[] fiDataFiles;
				
				try
				{
					diPlayDataDate = new DirectoryInfo(dateDir.FullName);
					fiDataFiles = diPlayDataDate.GetFiles("*.pld");
				}
				catch
				{
					PERSISTANTCONTROL.AndroidDebugLog("Fail so give up on this one!");
					continue;
				}
				foreach (FileInfo pldfi in fiDataFiles)
				{
					// Each call clears the read error first, so a bad file affects only itself;
					// the return value is ignored and the next file is read.
					LoadDataFromFile(pldfi.FullName);
				}
			}
		}
	}

	/// <summary>
	/// Returns the live dictionary, so callers see, and can change, the database's own entries.
	/// </summary>
	public Dictionary<string, PROFILEDATA> GetAllProfileData()
	{
		return m_Profiles;
	}

	/// <summary>
	/// Only records the ID; SetupForMainProfile does the loading.
	/// </summary>
	public void SetMainProfile(string ID)
	{
		m_MainProfileID = ID;
	}

	/// <summary>
	/// Loads the main profile through SetupForProfileID. On success it becomes main, and its music
	/// and effect volumes and tilt smoothing are pushed to PERSISTANTCONTROL; on failure the main
	/// ID and profile are cleared.
	/// </summary>
	public bool SetupForMainProfile()
	{
		if (SetupForProfileID(m_MainProfileID, true))
		{
			m_MainProfile = m_CurrProfile;
			PERSISTANTCONTROL.SetMusicVolumeLevel(m_MainProfile.MusicVolume);
			PERSISTANTCONTROL.SetFXVolumeLevel(m_MainProfile.FXVolume);
			PERSISTANTCONTROL.TiltSmoothing = m_MainProfile.TiltSmoothing;
			return true;
		}
		else
		{
			m_MainProfileID = string.Empty;
			m_MainProfile = null;
			return false;
		}
	}

	/// <summary>
	/// Generates an ID from the name and the current time, adds an in-memory profile under it and
	/// returns the ID; nothing is written until the next save.
	/// </summary>
	public string CreateNewProfile(string ProfileName, bool bOutputVerbose = false)
	{
		doverbose("CreateNewProfile", bOutputVerbose, true);
		string ID = GenerateProfileID(ProfileName);
		
		CreateProfile(ProfileName, ID, bOutputVerbose);
		
		closeverbose();
		return ID;
	}

	/// <summary>
	/// The new profile is marked loaded, so SaveLoadedProfileData will write it. m_CurrProfile
	/// points at it only while CheckAllLocks runs and is then restored.
	/// </summary>
	private void CreateProfile(string ProfileName, string ProfileID, bool bOutputVerbose = false)
	{
		doverbose(ProfileName, bOutputVerbose, true, "_CreateProfile");
		PROFILEDATA pd = new PROFILEDATA();
		pd.ProfileID = ProfileID;
		pd.ProfileName = ProfileName;
		pd.ProfileLoaded = true;

		// Add throws ArgumentException when the ID is already present.
		m_Profiles.Add(ProfileID, pd);

		pd.ProfileLoaded = true;
		
		tabstring("Added profile " + ProfileID + ", " + ProfileName);
		
		PROFILEDATA oldcurr = m_CurrProfile;
		m_CurrProfile = pd;
		pd.ProfileUnlocks.CheckAllLocks(true, false);
		m_CurrProfile = oldcurr;
		
		closeverbose();
	}
	
	/// <summary>
	/// Cheap read used by the directory scans. It walks the top-level blocks to PROFILE_DATA_FILE,
	/// then that block's children to PROFILE_PLAYER_DETAILS, and reads only that block into entry.
	/// Other blocks are skipped by seeking past them, using each header's size.
	/// </summary>
	private bool LoadProfileBasics(string path, ref PROFILEDATA entry, bool bOutputVerbose = true)
	{
		m_bReadError = false;
		doverbose(path, bOutputVerbose, false, "_BasicsVerbose");
		tabstring("Loading Basics For " + path);
		// A wrong extension only raises a warning; the read still goes ahead.
		if (Path.GetExtension(path).ToLower() != ".prd")
		{
			Debug.LogWarning ("Extension not .prd (" + Path.GetExtension(path).ToLower() + ")");
			tabstring("WARNING: Extension is not .prd");
		}
		++tabulation;
		FileStream fs = OpenFileRead (path, true);
		if (fs != null)
		{
			m_sCurrReading = path;
			BinaryReader br = new BinaryReader(fs);

			tabstring("Finding PROFILE_DATA_FILE...");
			++tabulation;
			// Constructing BLOCKHEADER reads a header from the stream; read_error reports a header
			// that could not be read.
			BLOCKHEADER header = new BLOCKHEADER(br);
			if (header.read_error)
			{
				tabstring("Error with block header. Cannot load " + path);
				closeverbose();
				br.Close();
				m_bReadError = true;
				return false;
			}
			
			tabstring("First Header encountered " + (BLOCKTYPE)header.type);
			// Top-level blocks before the profile container are skipped whole.
			while(header.type != (uint)BLOCKTYPE.PROFILE_DATA_FILE)
			{
				tabstring("Skipping " + ((BLOCKTYPE)header.type).ToString());
				// block_size counts the header too, so once a header is read the rest of its block
				// is block_size - header_size bytes; a 120-byte block with a 12-byte header is
				// skipped by 108.
				br.BaseStream.Position += header.block_size - header.header_size;
				header.Read(br);
				if (header.read_error)
				{
					tabstring("Error with block header. Cannot load " + path);
					closeverbose();
					br.Close();
					m_bReadError = true;
					return false;
				}
			}
			--tabulation;
			tabstring("Finding PROFILE_PLAYER_DETAILS...");
			++tabulation;
			// Right after the PROFILE_DATA_FILE header the stream sits at that block's first
			// child, so this reads a child header, not a sibling's.
			header.Read(br);
			if (header.read_error)
			{
				tabstring("Error with block header. Cannot load " + path);
				closeverbose();
				br.Close();
				m_bReadError = true;
				return false;
			}
			tabstring("First Header encountered " + (BLOCKTYPE)header.type);
			while(header.type != (uint)BLOCKTYPE.PROFILE_PLAYER_DETAILS)
			{
				tabstring("Skipping " + (BLOCKTYPE)header.type);
				br.BaseStream.Position += header.block_size - header.header_size;
				header.Read(br);
				if (header.read_error)
				{
					tabstring("Error with block header. Cannot load " + path);
					closeverbose();
					br.Close();
					m_bReadError = true;
					return false;
				}
			}
			--tabulation;
			tabstring("Read Block..");
			
			// ReadBlock writes into m_CurrProfile, so entry is lent to it for this one block.
			m_CurrProfile = entry;
			// Steps back over the header just read, so ReadBlock reads it again and runs its usual
			// version and size checks.
			br.BaseStream.Position -= (long)header.header_size;
			ReadBlock(br);
			// m_CurrProfile is null after this method, whatever it held before.
			m_CurrProfile = null;
			tabstring("Done..");
		
			br.Close();
			m_sCurrReading = string.Empty;
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
		else
		{
			tabstring("File could not be loaded " + path);
			closeverbose();
			return false;
		}
		
		// Set when ReadBlock met a bad header, an unknown block or the end of the data too early.
		if (m_bReadError)
		{
			tabstring("There was an error while loading " + path);
			Debug.LogError("There was an error while loading " + path);
			closeverbose();
			return false;
		}
		
		--tabulation;
		closeverbose();
		return true;
	}

	/// <summary>
	/// Reads the profile's whole ProfileData.prd into its existing entry, marks it loaded and
	/// passes its high scores to m_GlobalHighScores.CopyBetter. An unknown ID fails without
	/// touching m_CurrProfile.
	/// </summary>
	public bool LoadProfile(string ProfileID, bool bOutptVerbose = false)
	{
		doverbose(ProfileID, bOutptVerbose, false, "_LoadProfile");

		// The path is built from the ID, not from the FilePath of any earlier read.
		string path = m_sProfileDataDirectory + ProfileID + Path.DirectorySeparatorChar + "ProfileData.prd";
		tabstring("Loading Profile Data " + path);
		if (!m_Profiles.ContainsKey(ProfileID))
		{
			tabstring("ERROR LOADING ProfileID. " + ProfileID + " Does Not Exist");
			closeverbose();
			return false;
		}
		
		// m_CurrProfile stays on this profile after return, also when the read fails.
		m_CurrProfile = m_Profiles[ProfileID];
		
		if (!LoadDataFromFile(path, bOutptVerbose))
		{
			tabstring("Could not load profile " + ProfileID + "!");
			closeverbose();
			return false;
		}
		
		// If the entire thing was loaded, then we should get that info....
		m_CurrProfile.ProfileLoaded = true;
		
		tabstring("Loading Done!!");
		m_GlobalHighScores.CopyBetter(m_CurrProfile.ProfileHighScores);
		closeverbose();
		return true;
	}

	/// <summary>
	/// Reads one block from a byte array into whatever m_CurrProfile, global fields or levelling
	/// objects the block type targets. The fixed label replaces a path in error messages.
	/// </summary>
	public bool LoadDataFromMemory(byte[] data, bool bOutptVerbose = false)
	{
		m_bReadError = false;
		doverbose("LoadFromMemory", bOutptVerbose, false);
		
		MemoryStream ms = new MemoryStream(data);
		if (ms != null)
		{
			m_sCurrReading = "Memory Location";
			BinaryReader br = new BinaryReader(ms);
			// Only the first top-level block is read; any bytes after it are ignored.
			ReadBlock (br);
			br.Close();
			m_sCurrReading = string.Empty;
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
		else
		{
			tabstring("Memory data could not be loaded");
			closeverbose();
			m_bReadError = true;
			return false;
		}
		
		if (m_bReadError)
		{
			tabstring("There was an error while loading from memory");
			Debug.LogError("There was an error while loading from memory");
			closeverbose();
			return false;
		}
		
		closeverbose();
		return true;
	}

	/// <summary>
	/// Only flags the profile. The folder is removed at the next quit, pause or scene load, and the
	/// static iterator skips the profile until then.
	/// </summary>
	public void MarkProfileDeleted(string ProfileID)
	{
		if (m_Profiles.ContainsKey(ProfileID))
		{
			m_Profiles[ProfileID].ProfileDeleted = true;
		}
	}

	private void DeleteMarkedProfiles(bool bOutptVerbose = false)
	{
		doverbose("DeleteMarkedProfiles", bOutptVerbose, true);
		// Keys are copied first because DeleteProfile removes entries, and changing a dictionary
		// while enumerating its Keys throws InvalidOperationException.
		List<string> IDs = new List<string>();
		foreach(string sk in m_Profiles.Keys)
		{
			IDs.Add(sk);
		}
		
		foreach(string sk in IDs)
		{
			if (m_Profiles[sk].ProfileDeleted)
			{
				DeleteProfile(sk, bOutptVerbose);
			}
		}
		closeverbose();
	}
	
	/// <summary>
	/// Deletes the profile's whole folder, play data included, then drops the entry. If the
	/// deletion throws, the method returns early and the entry stays.
	/// </summary>
	private void DeleteProfile (string ProfileID, bool bOutptVerbose = false)
	{
		doverbose(ProfileID, bOutptVerbose, true, "_DeleteProfile");
		
		string path = m_sProfileDataDirectory + ProfileID + Path.DirectorySeparatorChar + "ProfileData.prd";
		tabstring("Deleting Profile " + path);
		
		++tabulation;
		
		try
		{
			// A missing folder is not an error; the entry is still removed.
			if (Directory.Exists(m_sProfileDataDirectory + ProfileID))
				Directory.Delete (m_sProfileDataDirectory + ProfileID, true);
			tabstring ("Deleted Directory " + m_sProfileDataDirectory + ProfileID);
		}
		catch (Exception e)
		{
			tabstring ("Could not Delete directory: " + e.Message);
			closeverbose ();
			return;
		}
		
		tabstring("Removed from list");
		m_Profiles.Remove (ProfileID);

		--tabulation;
		tabstring("Done");

		closeverbose();
		
		return;
	}

	/// <summary>
	/// Opens the file and reads its one top-level block with ReadBlock; which object is filled
	/// depends on that block and on m_CurrProfile. Returns false when the file cannot be opened or
	/// any nested read set the error flag.
	/// </summary>
	private bool LoadDataFromFile(string path, bool bOutputVerbose = false)
	{
		m_bReadError = false;
		doverbose(path, bOutputVerbose, false);
		FileStream fs = OpenFileRead(path, true);
		if (fs != null)
		{
			m_sCurrReading = path;
			BinaryReader br = new BinaryReader(fs);
			// Only the first top-level block is read, as with memory loads.
			ReadBlock(br);
			br.Close();
			m_sCurrReading = string.Empty;
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
		else
		{
			tabstring("File could not be loaded " + path);
			closeverbose();
			m_bReadError = true;
			return false;
		}
		
		if (m_bReadError)
		{
			tabstring("There was an error while loading " + path);
			Debug.LogError("There was an error while loading " + path);
			closeverbose();
			return false;
		}
		
		closeverbose();
		
		return true;
	}

	/// <summary>
	/// Writes the profile file, then the session's play attempts to a dated, numbered .pld file.
	/// m_CurrProfile is borrowed for the writes and restored at the end.
	/// </summary>
	public void SaveProfile(string ProfileID, bool bOutputVerbose = false)
	{
		doverbose(ProfileID, bOutputVerbose, true, "_SaveProfile");

		string path = m_sProfileDataDirectory + ProfileID + Path.DirectorySeparatorChar + "ProfileData.prd";
		tabstring("Saving Profile Data " + path);
		PROFILEDATA curProf = m_CurrProfile;

		if (! m_Profiles.ContainsKey(ProfileID)) {
						Debug.LogError ("LADatabase doesn't contain: " + ProfileID);
				}
		
		m_CurrProfile = m_Profiles[ProfileID];
		if (!SaveProfileData(path, true))
		{
			tabstring("Could not save profile " + ProfileID + "!");
		}		
		else
		{
			tabstring("Saving Done!!");
		}
		
		// Play data goes under PlayData/<dd-MM-yyyy>/, one folder per calendar day of saving.
		string dir = m_sProfileDataDirectory + ProfileID + Path.DirectorySeparatorChar + "PlayData" +
		             Path.DirectorySeparatorChar + GetDateString(DateTime.Now) + Path.DirectorySeparatorChar;
		string strInc;
		try
		{
			DirectoryInfo di = new DirectoryInfo(dir);
			// The file number is one more than the count of PlayData*.pld files already in today's
			// folder, padded to three digits: with two files present the next is PlayData003.pld.
			int i = di.GetFiles("PlayData*.pld").Length + 1;
			strInc = String.Format("{0:000}", i);
		}
		catch (Exception)
		{
			// GetFiles throws when today's folder does not exist yet, which means this is the
			// day's first file.
			strInc = "001";
		}
		string playDataFlle = dir + "PlayData" + strInc + ".pld";
		if (!SavePlayData(playDataFlle, true))
		{
			tabstring("Could not save playdata for " + ProfileID + "!");
		}		
		else
		{
			tabstring("Saving Done!!");
			// Saved attempts are dropped from the session list so that the next save does not
			// write them again.
			m_CurrProfile.PlayDataList.Clear();
		}
		
		// Puts back whichever profile was current before the save.
		m_CurrProfile = curProf;
		
		closeverbose();
	}
	
	/// <summary>
	/// Replaces the file at path with one PROFILE_DATA_FILE block built from m_CurrProfile; false
	/// only when the file cannot be created.
	/// </summary>
	private bool SaveProfileData(string path, bool bOutputVerbose = false)
	{
		doverbose(path, bOutputVerbose, true);
		FileStream fs = CreateFile(path, bOutputVerbose);
		if (fs != null)
		{
			BinaryWriter bw = new BinaryWriter(fs);
			++tabulation;
			WriteBlock (BLOCKTYPE.PROFILE_DATA_FILE, bw);
			--tabulation;
			// Closing the writer also closes the FileStream it wraps.
			bw.Close ();
			GC.Collect ();
			GC.WaitForPendingFinalizers ();
		}
		else
		{
			tabstring("File could not be created " + path);
			closeverbose();
			return false;
		}
		
		closeverbose();
		return true;
	}
	
	public bool SavePlayData(string path, bool bOutputVerbose = false)
	{
		return true;
	}

	/// <summary>
	/// Saves every fully loaded profile. Profiles known only by ID and name from the start-up scan
	/// are skipped, so their files are not overwritten with partly filled data.
	/// </summary>
	public void SaveLoadedProfileData(bool bOutputVerbose = false)
	{
		foreach(KeyValuePair<string, PROFILEDATA> kvp in m_Profiles)
		{
			if (kvp.Value.ProfileLoaded)
			{
				SaveProfile(kvp.Key);
			}
		}
	}

	/// <summary>
	/// Writes the main profile ID and the global high-score table to CircusChallenge.gld, replacing
	/// the previous file; false only when the file cannot be created.
	/// </summary>
	public bool SaveGlobalData(bool bOutputVerbose = false)
	{
		doverbose("SaveGlobalData", bOutputVerbose, true);
		string gld = m_sGlobalDataDirectory + "CircusChallenge.gld";
		tabstring("Saving Global Data " + gld);
		FileStream fs = CreateFile(gld, bOutputVerbose);
		if (fs != null)
		{
			BinaryWriter bw = new BinaryWriter(fs);
			++tabulation;
			WriteBlock (BLOCKTYPE.GLOBAL_DATA_FILE, bw);
			--tabulation;
			bw.Close ();
			GC.Collect ();
			GC.WaitForPendingFinalizers ();
		}
		else
		{
			tabstring("File could not be created " + gld);
			closeverbose();
			return false;
		}
		closeverbose();
		return true;
	}


	/// <summary>
	/// Reads child blocks of a container until the position reaches blockstart + blocksize.
	/// blockstart is the container's own start, so its header counts toward the size: for a
	/// container at 200 with block_size 100, children are read until position 300.
	/// </summary>
	private void ReadBlocks(BinaryReader br, long blockstart, long blocksize)
	{
		if (br.BaseStream.Position < br.BaseStream.Length)	
		{
			for (long currpos = br.BaseStream.Position; currpos - blockstart < blocksize ; currpos = br.BaseStream.Position)
			{
				// ReadBlock returns without moving when it fails, so checking the flag on each
				// pass is what ends the loop.
				if (m_bReadError)
				{
					tabstring("Read Error Occured, aborting.");
					return;
				}
				ReadBlock(br);
			}
		}
		else
		{
			// At exactly the end of the stream nothing more is read and no error is raised; only a
			// position past the end counts as a failure.
			if (br.BaseStream.Position > br.BaseStream.Length)
			{
				m_bReadError = true;
				Debug.LogError("Unexpected EOF! " + br.BaseStream.Position + " / " + br.BaseStream.Length
					+ " in file :-\n" + m_sCurrReading);
			}
		}
	}

	/// <summary>
	/// Reads one block at the current position: header, then either the current-version body or
	/// ReadLegacyBlock, then a correction that leaves the stream exactly at the block's end.
	/// Container types recurse through ReadBlocks; leaf types fill m_CurrProfile,
	/// m_GlobalHighScores, m_MainProfileID, m_Scoring or levelling objects fetched from
	/// PERSISTANTCONTROL.
	/// </summary>
	private void ReadBlock(BinaryReader br)
	{
		if (m_bReadError)
		{
			tabstring("Read Error Occured, aborting.");
			return;
		}
		// A block cannot start at or past the end of the data, so this is flagged as truncated
		// input.
		if (br.BaseStream.Position >= br.BaseStream.Length)
		{
			m_bReadError = true;
			Debug.LogError("Unexpected EOF! " + br.BaseStream.Position + " / " + br.BaseStream.Length
				+ " in file :-\n" + m_sCurrReading);
			return;
		}
		if (m_CurrProfile == null)
		{
			tabstring("WARNING m_CurrProfile is null");
		}
		++tabulation;
		// Recorded before the header is read, so blockstart + block_size is where the next block
		// begins.
		long blockstart = br.BaseStream.Position;
		BLOCKHEADER header = new BLOCKHEADER(br);
		if (header.read_error)
		{
			tabstring("Error with block header.");
			closeverbose();
			m_bReadError = true;
			return;
		}
		tabstring("Reading " + (BLOCKTYPE)header.type);
		// Any mismatch, older or newer, takes the legacy path; ReadLegacyBlock handles only the
		// type and version pairs it lists.
		if (header.block_version != m_BlockVersions[(BLOCKTYPE)header.type])
		{
			tabstring("!##! Legacy block detected! Calling legacy function for " + (BLOCKTYPE)header.type + " version " + header.block_version);
			ReadLegacyBlock(header, br, blockstart);
		}
		else
		{
			++tabulation;
		switch ((BLOCKTYPE)header.type)
		{
		// Records where this profile came from; LoadPlayDataInformation later looks for PlayData
		// beside it.
		case BLOCKTYPE.PROFILE_DATA_FILE:
			m_CurrProfile.FilePath = m_sCurrReading;
			ReadBlocks (br, blockstart, header.block_size);
			break;
		case BLOCKTYPE.PROFILE_HIGHSCORES:
			ReadBlocks (br, blockstart, header.block_size);
			break;
		case BLOCKTYPE.PROFILE_PURCHASES:
			ReadBlocks(br, blockstart, header.block_size);
			break;
		case BLOCKTYPE.PRODUCT_ID:
			// Matches BinaryWriter.Write(string): a length prefix followed by the encoded
			// characters.
			m_ProductID = br.ReadString();
			m_CurrProfile.ProfilePurchases.Add(m_ProductID);
			tabstring("Reading Purchased Product ID " + m_ProductID);
			break;
		case BLOCKTYPE.GLOBAL_HIGHSCORES:
			tabstring("Reading Global HighScores");
			// Global scores use the same result blocks as profile scores, and those write into
			// m_CurrProfile. A throwaway profile collects them, its table is copied into
			// m_GlobalHighScores, and the real current profile is then restored.
			PROFILEDATA tmp = m_CurrProfile;
			m_CurrProfile = new PROFILEDATA();
			ReadBlocks (br, blockstart, header.block_size);
			m_GlobalHighScores.Copy(m_CurrProfile.ProfileHighScores);
			m_CurrProfile = tmp;
			break;
		case BLOCKTYPE.GLOBAL_MAINPROFILEID:
			// The main profile ID is only stored here; SetupForMainProfile loads that profile
			// later.
			m_MainProfileID = br.ReadString();
			tabstring("Reading Global Main Profile ID (" + m_MainProfileID + ")");
			break;
		// Pure containers: all their data sits in their child blocks.
		case BLOCKTYPE.KNIFETHROW_RESULT_LIST:
		case BLOCKTYPE.PLATESPIN_RESULT_LIST:
		case BLOCKTYPE.HIGHDIVE_RESULT_LIST:
		case BLOCKTYPE.JUGGLING_RESULT_LIST:
		case BLOCKTYPE.TEETERBOARD_RESULT_LIST:
		case BLOCKTYPE.TRAPEZE_RESULT_LIST:
		case BLOCKTYPE.CLOWNINGAROUND_RESULT_LIST:
		case BLOCKTYPE.BALLOONMODELLING_RESULT_LIST:
		case BLOCKTYPE.TIGERTRAINING_RESULT_LIST:
		case BLOCKTYPE.ROLLINGGLOBE_RESULT_LIST:
		case BLOCKTYPE.PROFILE_UNLOCKS:
		case BLOCKTYPE.PROFILE_SETTINGS:
		case BLOCKTYPE.GAME_SETUP_FILE:
		case BLOCKTYPE.GAME_LEVELLING:
		case BLOCKTYPE.GAME_SCORING:
		case BLOCKTYPE.GLOBAL_DATA_FILE:
		case BLOCKTYPE.PLAY_DATA_FILE:
			ReadBlocks (br, blockstart, header.block_size);
			break;
		case BLOCKTYPE.KNIFETHROW_RESULT:
		case BLOCKTYPE.PLATESPIN_RESULT:
		case BLOCKTYPE.HIGHDIVE_RESULT:
		case BLOCKTYPE.JUGGLING_RESULT:
		case BLOCKTYPE.TEETERBOARD_RESULT:
		case BLOCKTYPE.TRAPEZE_RESULT:
		case BLOCKTYPE.CLOWNINGAROUND_RESULT:
		case BLOCKTYPE.BALLOONMODELLING_RESULT:
		case BLOCKTYPE.TIGERTRAINING_RESULT:
		case BLOCKTYPE.ROLLINGGLOBE_RESULT:
			// m_BlockToGame picks the game from the block type and AllocGameResult the subclass,
			// so rs.Read consumes that game's layout.
			GAMERESULT rs = AllocGameResult(m_BlockToGame[(BLOCKTYPE)header.type]);
			rs.Read(br);
			// The slot is chosen from the game, difficulty and level of the result just read, not
			// from any outer loop.
			m_CurrProfile.ProfileHighScores[rs.Game, rs.Difficulty, rs.Level].Copy(rs);

			tabstring("Game:       " + rs.Game);
			tabstring("Difficulty: " + rs.Difficulty);
			tabstring("Level:      " + rs.Level);
			tabstring("Score:      " + rs.TotalScore);
			tabstring("Rating:     " + rs.Rating);
			break;
		case BLOCKTYPE.SETTINGS_VOLUMES:
			m_CurrProfile.MusicVolume = br.ReadSingle();
			m_CurrProfile.FXVolume = br.ReadSingle();
			tabstring("Music Volume: " + m_CurrProfile.MusicVolume);
			tabstring("FX Volume:    " + m_CurrProfile.FXVolume);
			break;
		case BLOCKTYPE.SETTINGS_AIMING:
			m_CurrProfile.TiltSensitivity = br.ReadSingle();
			m_CurrProfile.TiltSmoothing = br.ReadSingle();
			m_CurrProfile.TiltInvertX = br.ReadBoolean();
			m_CurrProfile.TiltInvertY = br.ReadBoolean();
			// Calibration is three floats in x, y, z order, matching the SETTINGS_AIMING writer.
			m_CurrProfile.TiltCalibration = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
			tabstring("Tilt Sensitivity " + m_CurrProfile.TiltSensitivity);
			tabstring("Tilt Smoothing   " + m_CurrProfile.TiltSmoothing);
			tabstring("Tilt Invert X    " + m_CurrProfile.TiltInvertX);
			tabstring("Tilt Invert Y    " + m_CurrProfile.TiltInvertY);
			tabstring("Tilt Calibration " + m_CurrProfile.TiltCalibration);
			break;
		case BLOCKTYPE.SETTINGS_SEENTUTORIALS:
			// Ten booleans in a fixed game order; the writer uses the same order, and reordering
			// either side shifts every flag.
			m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_KNIFETHROW] = br.ReadBoolean();
			m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_PLATESPIN] = br.ReadBoolean();
			m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_HIGHDIVE] = br.ReadBoolean();
			m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_JUGGLING] = br.ReadBoolean();
			m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_TEETERBOARD] = br.ReadBoolean();
			m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_TRAPEZE] = br.ReadBoolean();
			m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_CLOWNINGAROUND] = br.ReadBoolean();
			m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_BALLOONMODELLING] = br.ReadBoolean();
			m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_TIGERTRAINING] = br.ReadBoolean();
			m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_ROLLINGGLOBE] = br.ReadBoolean();
			tabstring("Seen Instructions:- ");
			tabstring("KNIFETHROW:       " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_KNIFETHROW]);
			tabstring("PLATESPIN:        " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_PLATESPIN]);
			tabstring("HIGHDIVE:         " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_HIGHDIVE]);
			tabstring("JUGGLING:         " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_JUGGLING]);
			tabstring("TEETERBOARD:      " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_TEETERBOARD]);
			tabstring("TRAPEZE:          " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_TRAPEZE]);
			tabstring("CLOWNINGAROUND:   " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_CLOWNINGAROUND]);
			tabstring("BALLOONMODELLING: " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_BALLOONMODELLING]);
			tabstring("TIGERTRAINING:    " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_TIGERTRAINING]);
			tabstring("ROLLINGGLOBE:     " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_ROLLINGGLOBE]);
			break;
		case BLOCKTYPE.SETTINGS_DEFAULTGAME:
			// Stored as a raw int and cast back to GAMETYPE.
			m_CurrProfile.LastGamePlayed = (GAMETYPE)br.ReadInt32();
			tabstring("Last Game Played:- " + m_CurrProfile.LastGamePlayed);		
			break;
		case BLOCKTYPE.PROFILE_PLAYER_DETAILS:
			// ID first, then name, both as length-prefixed strings; LoadProfileBasics reads only
			// this block.
			m_CurrProfile.ProfileID = br.ReadString();
			m_CurrProfile.ProfileName = br.ReadString();
			tabstring("Reading ID   " + m_CurrProfile.ProfileID);
			tabstring("Reading Name " + m_CurrProfile.ProfileName);
			break;
		case BLOCKTYPE.PLAYER_DETAILS_GAMETOTALS:
			// Nothing inside this block is tagged, so the field order must match the writer
			// exactly: app time as float, ten per-game uint times, a 64-bit score total, the event
			// counters, then the dexterity date as six ints.
			m_CurrProfile.TotalAppRunTime = br.ReadSingle();
			m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_KNIFETHROW] = br.ReadUInt32();
			m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_PLATESPIN] = br.ReadUInt32();
			m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_HIGHDIVE] = br.ReadUInt32();
			m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_JUGGLING] = br.ReadUInt32();
			m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TEETERBOARD] = br.ReadUInt32();
			m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TRAPEZE] = br.ReadUInt32();
			m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_CLOWNINGAROUND] = br.ReadUInt32();
			m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_BALLOONMODELLING] = br.ReadUInt32();
			m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TIGERTRAINING] = br.ReadUInt32();
			m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_ROLLINGGLOBE] = br.ReadUInt32();

			m_CurrProfile.TotalScoreEarned = br.ReadUInt64();

			m_CurrProfile.TotalBalloonModels = br.ReadUInt32();
			m_CurrProfile.TotalBalloonsReleased = br.ReadUInt32();
			m_CurrProfile.TotalTeeterTricks = br.ReadUInt32();
			m_CurrProfile.TotalPiesThrown = br.ReadUInt32();
			m_CurrProfile.TotalClownsHit = br.ReadUInt32();
			m_CurrProfile.TotalPerfectHighDives = br.ReadUInt32();
			m_CurrProfile.TotalTrapezeTricks = br.ReadUInt32();
			m_CurrProfile.TotalJugglingTricks = br.ReadUInt32();
			m_CurrProfile.TotalGlobeTricks = br.ReadUInt32();
			m_CurrProfile.TotalGlobeFalls = br.ReadUInt32();
			m_CurrProfile.TotalGlobeDistance = br.ReadSingle();
			m_CurrProfile.TotalTigerTricks = br.ReadUInt32();
			m_CurrProfile.TotalTigerFeeds = br.ReadUInt32();
			m_CurrProfile.TotalTigersBored = br.ReadUInt32();
			m_CurrProfile.TotalPlateSpinTime = br.ReadSingle();
			m_CurrProfile.TotalPlatesSmashed = br.ReadUInt32();
			m_CurrProfile.TotalKnivesThrown = br.ReadUInt32();
			m_CurrProfile.TotalBalloonsBurst = br.ReadUInt32();

			// Six ints in year, month, day, hour, minute, second order go straight to the DateTime
			// constructor, which throws ArgumentOutOfRangeException when they do not form a valid
			// date.
			m_CurrProfile.LastDexterityTestTaken = new System.DateTime(br.ReadInt32(), 	// year
				br.ReadInt32(), 	// month
				br.ReadInt32(),  	// day
				br.ReadInt32(),  	// hour
				br.ReadInt32(),  	// min
				br.ReadInt32()); 	// sec

			tabstring("PELRORIA_TOTAL      time = " + m_CurrProfile.TotalAppRunTime);
			tabstring("GAME_KNIFETHROW       time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_KNIFETHROW]);
            tabstring("GAME_PLATESPIN        time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_PLATESPIN]);
			tabstring("GAME_HIGHDIVE         time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_HIGHDIVE]);
			tabstring("GAME_JUGGLING         time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_JUGGLING]);
			tabstring("GAME_TEETERBOARD      time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TEETERBOARD]);
			tabstring("GAME_TRAPEZE          time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TRAPEZE]);
			tabstring("GAME_CLOWNINGAROUND   time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_CLOWNINGAROUND]);
			tabstring("GAME_BALLOONMODELLING time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_BALLOONMODELLING]);
			tabstring("GAME_TIGERTRAINING    time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TIGERTRAINING]);
			tabstring("GAME_ROLLINGGLOBE     time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_ROLLINGGLOBE]);
			tabstring("TOTAL SCORE EARNED         = " + m_CurrProfile.TotalScoreEarned);
			tabstring("TOTAL BALLOON MODELS       = " + m_CurrProfile.TotalBalloonModels);
			tabstring("TOTAL BALLOONS RELEASED    = " + m_CurrProfile.TotalBalloonsReleased);
			tabstring("TOTAL TEETER TRICKS        = " + m_CurrProfile.TotalTeeterTricks);
			tabstring("TOTAL PIES THROWN          = " + m_CurrProfile.TotalPiesThrown);
			tabstring("TOTAL CLOWNS HIT           = " + m_CurrProfile.TotalClownsHit);
			tabstring("TOTAL PERFECT HIGH DIVES   = " + m_CurrProfile.TotalPerfectHighDives);
			tabstring("TOTAL TRAPEZE TRICKS       = " + m_CurrProfile.TotalTrapezeTricks);
			tabstring("TOTAL JUGGLING TRICKS      = " + m_CurrProfile.TotalJugglingTricks);
			tabstring("TOTAL GLOBE TRICKS         = " + m_CurrProfile.TotalGlobeTricks);
			tabstring("TOTAL GLOBE FALLS          = " + m_CurrProfile.TotalGlobeFalls);
			tabstring("TOTAL GLOBE DISTANCE       = " + m_CurrProfile.TotalGlobeDistance);
			tabstring("TOTAL TIGER TRICKS         = " + m_CurrProfile.TotalTigerTricks);
			tabstring("TOTAL TIGER FEEDS          = " + m_CurrProfile.TotalTigerFeeds);
			tabstring("TOTAL TIGER BOREDS         = " + m_CurrProfile.TotalTigersBored);
			tabstring("TOTAL PLATE SPIN TIME      = " + m_CurrProfile.TotalPlateSpinTime);
			tabstring("TOTAL PLATES SMASHED       = " + m_CurrProfile.TotalPlatesSmashed);
			tabstring("TOTAL KNIVES THROWN        = " + m_CurrProfile.TotalKnivesThrown);
			tabstring("TOTAL BALLOONS BURST       = " + m_CurrProfile.TotalBalloonsBurst);
			tabstring("TOTAL TIME LEFT HANDED     = " + m_CurrProfile.TotalTimeLeftHanded);
			tabstring("TOTAL TIME RIGHT HANDED    = " + m_CurrProfile.TotalTimeRightHanded);
			tabstring("LAST DEXTERITY TEST        = " + m_CurrProfile.LastDexterityTestTaken.ToString("dd/MM/yy HH:mm:ss"));
			break;
		case BLOCKTYPE.PLAY_DATA_ATTEMPT:
			// Load da date
			DateTime attemptDateTime = new DateTime(br.ReadInt32() /* ATTEMPT YEAR */, 
					br.ReadInt32(), // ATTEMPT MONTH
					br.ReadInt32(), // ATTEMPT DAY
					br.ReadInt32(), // ATTEMPT HOURS
					br.ReadInt32(), // ATTEMPT MINUTES
					br.ReadInt32()); // ATTEMPT SECONDS
			// After the six-int date come duration, completion flag, game, difficulty, level,
			// score and rating: 49 bytes of body in all.
			uint attemptDuration = br.ReadUInt32();	// ATTEMPT DURATION (IN SECONDS)
			bool attemptCompleted = br.ReadBoolean();	// COMPLETED?
			GAMETYPE attemptGame = (GAMETYPE)br.ReadInt32(); // GAME TYPE ENUM
			GAMERESULT attemptResult = AllocGameResult(attemptGame);
			attemptResult.Game = attemptGame;
			attemptResult.Difficulty = (DIFFICULTY)br.ReadInt32(); // DIFFICULTY ENUM
			attemptResult.Level = br.ReadInt32(); // LEVEL INT
			attemptResult.TotalScore = br.ReadUInt32();// SCORE
			attemptResult.Rating = (RATING)br.ReadInt32(); // RATING
			m_PlayData = new PLAYDATA(attemptDateTime, attemptDuration, attemptResult, attemptCompleted);
			// Loaded attempts go to PlayDataListLoaded, kept apart from PlayDataList, which holds
			// the unsaved attempts of this session.
			m_CurrProfile.PlayDataListLoaded.Add(m_PlayData);
			 
			tabstring("Attempt Date       = " + m_PlayData.GameAttemptDateTime.Day.ToString("00") + "-" 
			          + m_PlayData.GameAttemptDateTime.Month.ToString("00") + "-"
			          + m_PlayData.GameAttemptDateTime.Year.ToString("0000") + " "
			          + m_PlayData.GameAttemptDateTime.Hour.ToString("00") + ":"
			          + m_PlayData.GameAttemptDateTime.Minute.ToString("00") + ":"
			          + m_PlayData.GameAttemptDateTime.Second.ToString("00") );
			tabstring("Attempt Time       = " + m_PlayData.GameAttemptDuration);
			tabstring("Attempt Complete   = " + m_PlayData.Completed);
			tabstring("Attempt Game       = " + m_PlayData.GameAttemptResult.Game);
			tabstring("Attempt Difficulty = " + m_PlayData.GameAttemptResult.Difficulty);
			tabstring("Attempt Level      = " + m_PlayData.GameAttemptResult.Level);
			tabstring("Attempt Score      = " + m_PlayData.GameAttemptResult.TotalScore);
			tabstring("Attempt Rating     = " + m_PlayData.GameAttemptResult.Rating);
			break;
		case BLOCKTYPE.PROFILE_GAME_UNLOCK:
			// The game key is read and stored in m_GameVal inside the indexer expression, and the
			// unlock state's own bytes follow it.
			m_UnlockState = m_CurrProfile.ProfileUnlocks[m_GameVal = ((GAMETYPE)br.ReadInt32())];
			m_UnlockState.Read(br);
			tabstring(m_GameVal + ":");
			tabstring("Unlocked    = " + m_UnlockState.IsUnlocked());
			tabstring("Unlock Date = " + m_UnlockState.TimeStamp.Day.ToString("00") + "-" 
			          + m_UnlockState.TimeStamp.Month.ToString("00") + "-"
			          + m_UnlockState.TimeStamp.Year.ToString("0000") + " "
			          + m_UnlockState.TimeStamp.Hour.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Minute.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Second.ToString("00") );
			break;
		case BLOCKTYPE.PROFILE_DIFF_UNLOCK:
			// Game then difficulty keys, in the order the PROFILE_DIFF_UNLOCK writer puts them.
			m_UnlockState = m_CurrProfile.ProfileUnlocks[
				m_GameVal = ((GAMETYPE)br.ReadInt32()), 
				m_DiffVal = ((DIFFICULTY)br.ReadInt32())];
			m_UnlockState.Read(br);
			tabstring(m_GameVal + ", " + m_DiffVal + ":"); 
			tabstring("Unlocked    = " + m_UnlockState.IsUnlocked()); 
			tabstring("Unlock Date = " + m_UnlockState.TimeStamp.Day.ToString("00") + "-" 
			          + m_UnlockState.TimeStamp.Month.ToString("00") + "-"
			          + m_UnlockState.TimeStamp.Year.ToString("0000") + " "
			          + m_UnlockState.TimeStamp.Hour.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Minute.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Second.ToString("00") );
			break;
		case BLOCKTYPE.PROFILE_LEVEL_UNLOCK:
			// Game, difficulty and level keys come before the state; level is the 1-based value
			// written from m_LevelVal.
			m_UnlockState = m_CurrProfile.ProfileUnlocks[
				m_GameVal = ((GAMETYPE)br.ReadInt32()), 
				m_DiffVal = ((DIFFICULTY)br.ReadInt32()), 
				m_LevelVal = br.ReadInt32()];
			m_UnlockState.Read(br);            
			tabstring(m_GameVal + ", " + m_DiffVal + ", " + m_LevelVal + ":"); 
			tabstring("Unlocked    = " + m_UnlockState.IsUnlocked()); 
			tabstring("Unlock Date = " + m_UnlockState.TimeStamp.Day.ToString("00") + "-" 
			          + m_UnlockState.TimeStamp.Month.ToString("00") + "-"
			          + m_UnlockState.TimeStamp.Year.ToString("0000") + " "
			          + m_UnlockState.TimeStamp.Hour.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Minute.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Second.ToString("00") );
			break;
		case BLOCKTYPE.PROFILE_ACHIEVEMENT_UNLOCK:            
			// Achievement key as an int, then the state.
			m_UnlockState = m_CurrProfile.ProfileUnlocks[m_AchvmntVal = ((ACHIEVEMENTTYPE)br.ReadInt32())];
			m_UnlockState.Read(br);
			tabstring(m_AchvmntVal + ":"); 
			tabstring("Unlocked    = " + m_UnlockState.IsUnlocked()); 
			tabstring("Unlock Date = " + m_UnlockState.TimeStamp.Day.ToString("00") + "-" 
			          + m_UnlockState.TimeStamp.Month.ToString("00") + "-"
			          + m_UnlockState.TimeStamp.Year.ToString("0000") + " "
			          + m_UnlockState.TimeStamp.Hour.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Minute.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Second.ToString("00") );
			break;
		case BLOCKTYPE.KNIFETHROW_LEVELLING:
			//added in v2
			KNIFETHROW_LEVELS kl = PERSISTANTCONTROL.GetGameLevellingData<KNIFETHROW_LEVELS>();
			// When no levelling object is available the body is not read, and the end-of-block
			// correction below seeks past its bytes.
			if (!kl)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				// Values from the file replace those held by the levelling object from
				// PERSISTANTCONTROL.
				kl.PointsPerBalloon         = br.ReadInt32();
				kl.PointsPerBonus           = br.ReadInt32();
				kl.PointsPerSecondRemain    = br.ReadInt32();

				// Ten levels, each with a balloon count, three board motions and a board count,
				// then three groups of seconds, knives and a counted list of patterns.
				kl.m_LevelLookUp = new KNIFETHROWLEVEL[10];
				KNIFETHROWLEVEL levelStruct;
				int i, ii, iii;
				for (i = 0; i < 10; i++)
				{
					kl.m_LevelLookUp[i] = new KNIFETHROWLEVEL();
					levelStruct = kl.m_LevelLookUp[i];
					
					levelStruct.m_LevelNumBalloons     = br.ReadInt32();
					levelStruct.m_LevelBoardMotion[0]  = (BOARDMOTION)br.ReadInt32();
					levelStruct.m_LevelBoardMotion[1]  = (BOARDMOTION)br.ReadInt32();
					levelStruct.m_LevelBoardMotion[2]  = (BOARDMOTION)br.ReadInt32();
					levelStruct.m_NumBoards             = br.ReadInt32();
					levelStruct.m_LollyPatterns = new LOLLYPATTERNLIST[3];
					int nPatterns;
					for (ii = 0; ii < 3; ii++)
					{
						levelStruct.m_LevelNumSeconds[ii]   = br.ReadInt32();
						levelStruct.m_LevelNumKnives[ii]    = br.ReadInt32();
						// The count comes from the file and sizes the array; a count of 0 gives an
						// empty array, and the next field follows at once.
						nPatterns                          = br.ReadInt32();
						levelStruct.m_LollyPatterns[ii] = new LOLLYPATTERNLIST();
						levelStruct.m_LollyPatterns[ii].m_Patterns = new LOLLIPOPPATTERN[nPatterns];
						for(iii = 0; iii < nPatterns; iii++)
						{
							levelStruct.m_LollyPatterns[ii].m_Patterns[iii] = new LOLLIPOPPATTERN();
							levelStruct.m_LollyPatterns[ii].m_Patterns[iii].eLollyType 	= (LOLLYTYPE)br.ReadInt32();
							levelStruct.m_LollyPatterns[ii].m_Patterns[iii].iWhichBoard	= br.ReadInt32();
							levelStruct.m_LollyPatterns[ii].m_Patterns[iii].fWhenOut 		= br.ReadSingle();
							levelStruct.m_LollyPatterns[ii].m_Patterns[iii].fTimeOut 		= br.ReadSingle();
							levelStruct.m_LollyPatterns[ii].m_Patterns[iii].fAngle 		= br.ReadSingle();
						}
					}
				}
			}
			break;
		case BLOCKTYPE.PLATESPIN_LEVELLING:
			PLATESPIN_LEVELS ps = PERSISTANTCONTROL.GetGameLevellingData<PLATESPIN_LEVELS>();
			if (!ps)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				// Plate spinning has no header values: ten levels of a stack position followed by
				// three groups of seconds, cane count and plate drag.
				ps.m_LevelLookUp = new PLATESPINLEVEL[10];
				PLATESPINLEVEL levelStruct;
				int i, ii;
				for (i = 0; i < 10; i++)
				{
					ps.m_LevelLookUp[i] = new PLATESPINLEVEL();
					levelStruct = ps.m_LevelLookUp[i];
					levelStruct.m_LevelStackPos = (PLATESTACKPOS)br.ReadInt32();
				
					for (ii = 0; ii < 3; ii++)
					{
						levelStruct.m_LevelNumSeconds[ii] = br.ReadInt32();
						levelStruct.m_LevelNumCanes[ii] = br.ReadInt32();
						levelStruct.m_LevelPlateDrag[ii] = br.ReadSingle();
					}
				}
			}
			break;
		case BLOCKTYPE.HIGHDIVE_LEVELLING:
			HIGHDIVE_LEVELS hd = PERSISTANTCONTROL.GetGameLevellingData<HIGHDIVE_LEVELS>();
			if (!hd)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				// Points for jump and entry, then three seconds-per-trick values, come before the
				// ten levels.
				hd.PointsForJump         = br.ReadInt32();
				hd.PointsForEntry        = br.ReadInt32();				
				for (int i = 0; i < 3; i++)
				{
					hd.SecondsPerTrick[i]   = br.ReadInt32();
				}

				hd.m_LevelLookUp = new HIGHDIVE_LEVEL[10];
				HIGHDIVE_LEVEL l;
				int ii, iii;
				for (int i = 0; i < 10; i++)
				{
					hd.m_LevelLookUp[i] = new HIGHDIVE_LEVEL();
					l = hd.m_LevelLookUp[i];
					for (ii = 0; ii < 3; ii++)
					{
						l.NumberDives[ii]        = br.ReadInt32();
						l.NumberTricks[ii]       = br.ReadInt32();
						// The count sizes the trick list; each trick is a stunt type, a required
						// gesture and a score.
						int nDives               = br.ReadInt32();
						l.TrickDetails[ii] = new TRICK_LIST();
						l.TrickDetails[ii].Details = new TRICK_DETAIL[nDives];
						for (iii = 0; iii < nDives; iii++)
						{
							l.TrickDetails[ii].Details[iii] = new TRICK_DETAIL();
							l.TrickDetails[ii].Details[iii].StuntType        = br.ReadInt32();
							l.TrickDetails[ii].Details[iii].RequiredMovement = (TRICKGESTURE)br.ReadInt32();
							l.TrickDetails[ii].Details[iii].ScoreOnSuccess   = br.ReadInt32();
						}
					}
				}
			}
			break;
		case BLOCKTYPE.JUGGLING_LEVELLING:
			JUGGLING_LEVELS jl = PERSISTANTCONTROL.GetGameLevellingData<JUGGLING_LEVELS>();
			if (!jl)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}	
			else
			{
				// Same trick-list shape as high dive, plus a double-tap flag, spawn interval and
				// juggles per bar in each group. Version 1 had one int where the first two now sit
				// and is read by ReadLegacyBlock.
				for (int i = 0; i < 3; i++)
				{
					jl.SecondsPerTrick[i]   = br.ReadInt32();
				}
				jl.m_LevelLookUp = new JUGGLE_LEVEL[10];
				JUGGLE_LEVEL l;
				int ii, iii;
				for (int i = 0; i < 10; i++)
				{
					jl.m_LevelLookUp[i] = new JUGGLE_LEVEL();
					l = jl.m_LevelLookUp[i];
					for (ii = 0; ii < 3; ii++)
					{
						l.SecondsPerLevel[ii] = br.ReadInt32();
						l.DoubleTaps[ii]      = br.ReadBoolean();
						l.SpawnInterval[ii]   = br.ReadSingle();
						l.JugglesPerBar[ii]   = br.ReadInt32();
						l.NumberTricks[ii]    = br.ReadInt32();
						int nDives            = br.ReadInt32();
						l.TrickDetails[ii]    = new TRICK_LIST();
						l.TrickDetails[ii].Details = new TRICK_DETAIL[nDives];
						for (iii = 0; iii < nDives; iii++)
						{
							l.TrickDetails[ii].Details[iii] = new TRICK_DETAIL();
							l.TrickDetails[ii].Details[iii].StuntType        = br.ReadInt32();
							l.TrickDetails[ii].Details[iii].RequiredMovement = (TRICKGESTURE)br.ReadInt32();
							l.TrickDetails[ii].Details[iii].ScoreOnSuccess   = br.ReadInt32();
						}
					}
				}
			}
			break;
		case BLOCKTYPE.TEETERBOARD_LEVELLING:
			TEETER_LEVELS t = PERSISTANTCONTROL.GetGameLevellingData<TEETER_LEVELS>();
			if (!t)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				// Teeterboard uses the plain layout: seconds per level, trick count and trick
				// details in each group.
				for (int i = 0; i < 3; i++)
				{
					t.SecondsPerTrick[i]   = br.ReadInt32();
				}
				t.m_LevelLookUp = new TEETER_LEVEL[10];
				TEETER_LEVEL l;
				int ii, iii;
				for (int i = 0; i < 10; i++)
				{
					t.m_LevelLookUp[i] = new TEETER_LEVEL();
					l = t.m_LevelLookUp[i];
					for (ii = 0; ii < 3; ii++)
					{
						l.SecondsPerLevel[ii] = br.ReadInt32();
						l.NumberTricks[ii]    = br.ReadInt32();
						int nDives            = br.ReadInt32();
						l.TrickDetails[ii]    = new TRICK_LIST();
						l.TrickDetails[ii].Details = new TRICK_DETAIL[nDives];
						for (iii = 0; iii < nDives; iii++)
						{
							l.TrickDetails[ii].Details[iii] = new TRICK_DETAIL();
							l.TrickDetails[ii].Details[iii].StuntType        = br.ReadInt32();
							l.TrickDetails[ii].Details[iii].RequiredMovement = (TRICKGESTURE)br.ReadInt32();
							l.TrickDetails[ii].Details[iii].ScoreOnSuccess   = br.ReadInt32();
						}
					}
				}	
			}
			break;
		
		case BLOCKTYPE.TRAPEZE_LEVELLING:
			TRAPEZE_LEVELS tr = PERSISTANTCONTROL.GetGameLevellingData<TRAPEZE_LEVELS>();
			if (!tr)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}	
			else
			{
				for (int i = 0; i < 3; i++)
				{
					tr.SecondsPerTrick[i]   = br.ReadInt32();
				}
				tr.m_LevelLookUp = new TRAPEZE_LEVEL[10];
				TRAPEZE_LEVEL l;
				int ii, iii;
				for (int i = 0; i < 10; i++)
				{
					tr.m_LevelLookUp[i] = new TRAPEZE_LEVEL();
					l = tr.m_LevelLookUp[i];
					for (ii = 0; ii < 3; ii++)
					{
						// Trapeze adds seconds per bar and swings per bar ahead of the trick list.
						l.SecondsPerLevel[ii] = br.ReadInt32();
						l.SecondsPerBar[ii]   = br.ReadInt32();
						l.SwingsPerBar[ii]    = br.ReadInt32();
						l.NumberTricks[ii]    = br.ReadInt32();
						int nDives            = br.ReadInt32();
						l.TrickDetails[ii]    = new TRICK_LIST();
						l.TrickDetails[ii].Details = new TRICK_DETAIL[nDives];
						for (iii = 0; iii < nDives; iii++)
						{
							l.TrickDetails[ii].Details[iii] = new TRICK_DETAIL();
							l.TrickDetails[ii].Details[iii].StuntType        = br.ReadInt32();
							l.TrickDetails[ii].Details[iii].RequiredMovement = (TRICKGESTURE)br.ReadInt32();
							l.TrickDetails[ii].Details[iii].ScoreOnSuccess   = br.ReadInt32();
						}
					}
				}
			}
			break;
		case BLOCKTYPE.CLOWNINGAROUND_LEVELLING:
			CLOWNAROUND_LEVELS ca = PERSISTANTCONTROL.GetGameLevellingData<CLOWNAROUND_LEVELS>();
			if (!ca)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				// Four float multipliers and five int point values, then three layer multipliers,
				// come before the levels.
				ca.WalkerMultiplier    = br.ReadSingle();
				ca.RunnerMultiplier    = br.ReadSingle();
				ca.UnicycleMultiplier  = br.ReadSingle();
				ca.TrapezeMultiplier   = br.ReadSingle();
				ca.HeadPoints          = br.ReadInt32();
				ca.ArmPoints           = br.ReadInt32();
				ca.BodyPoints          = br.ReadInt32();
				ca.LegPoints           = br.ReadInt32();
				ca.FootPoints          = br.ReadInt32();
				for (int i = 0; i < 3; i++)
				{
					ca.LayerMultipliers[i] = br.ReadSingle();
				}
				ca.m_LevelLookUp = new CLOWNAROUNDLEVEL[10];
				CLOWNAROUNDLEVEL l;
				int ii, iii;
				for (int i = 0; i < 10; i++)
				{
					ca.m_LevelLookUp[i] = new CLOWNAROUNDLEVEL();
					l = ca.m_LevelLookUp[i];
					l.m_Spawns = new SPAWN_LIST[3];
					for (ii = 0; ii < 3; ii++)
					{
						l.m_LevelNumPies[ii]  = br.ReadInt32();
						l.m_NumberOfSpawns[ii] = br.ReadInt32();
						// Each spawn is a time, a target type and a start position; bSpawned
						// starts false on every load.
						int nSpawns            = br.ReadInt32();

						l.m_Spawns[ii] = new SPAWN_LIST();
						l.m_Spawns[ii].Details = new CLOWNAROUNDSPAWN[nSpawns];
						for (iii = 0; iii < nSpawns; iii++)
						{
							l.m_Spawns[ii].Details[iii] = new CLOWNAROUNDSPAWN();
							l.m_Spawns[ii].Details[iii].TimeToSpawn = br.ReadInt32();
							l.m_Spawns[ii].Details[iii].Type = (CA_TARGETTYPELIST)br.ReadInt32();
							l.m_Spawns[ii].Details[iii].StartPos     = (CA_TARGET.STARTPOS)br.ReadInt32();
							l.m_Spawns[ii].Details[iii].bSpawned = false;
						}
					}
				}
			}
			break;
		case BLOCKTYPE.TIGERTRAINING_LEVELLING:
			TIGERTRAINING_LEVELS tt = PERSISTANTCONTROL.GetGameLevellingData<TIGERTRAINING_LEVELS>();
			if (!tt)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}	
			else
			{
				// Tiger training starts with three hunger-bar values instead of seconds per trick.
				for (int i = 0; i < 3; i++)
				{
					tt.SecondsPerHungerBar[i] = br.ReadInt32();
				}
				tt.m_LevelLookUp = new TIGERTRAINING_LEVEL[10];
				TIGERTRAINING_LEVEL l;
				int ii, iii;
				for (int i = 0; i < 10; i++)
				{
					tt.m_LevelLookUp[i] = new TIGERTRAINING_LEVEL();
					l = tt.m_LevelLookUp[i];
					for (ii = 0; ii < 3; ii++)
					{
						l.SecondsPerLevel[ii] = br.ReadInt32();
						l.NumberTigers[ii]    = br.ReadInt32();
						l.NumberTricks[ii]    = br.ReadInt32();
						int nDives            = br.ReadInt32();
						l.TrickDetails[ii] = new TRICK_LIST();
						l.TrickDetails[ii].Details = new TRICK_DETAIL[nDives];
						for (iii = 0; iii < nDives; iii++)
						{
							l.TrickDetails[ii].Details[iii] = new TRICK_DETAIL();
							l.TrickDetails[ii].Details[iii].StuntType        = br.ReadInt32();
							l.TrickDetails[ii].Details[iii].RequiredMovement = (TRICKGESTURE)br.ReadInt32();
							l.TrickDetails[ii].Details[iii].ScoreOnSuccess   = br.ReadInt32();
						}
					}
				}	
			}
			break;
		case BLOCKTYPE.BALLOONMODELLING_LEVELLING:
			BLNMDLNG_LEVELS bl = PERSISTANTCONTROL.GetGameLevellingData<BLNMDLNG_LEVELS>();
			if (!bl)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				// Balloon modelling groups hold balloon, stretch, blow and stage counts, then
				// stage details of gesture and score only.
				for (int i = 0; i < 3; i++)
				{
					bl.SecondsPerTrick[i]   = br.ReadInt32();
				}
				bl.m_LevelLookUp = new BLNMDLNG_LEVEL[10];
				BLNMDLNG_LEVEL l;
				int ii, iii;
				for (int i = 0; i < 10; i++)
				{
					bl.m_LevelLookUp[i] = new BLNMDLNG_LEVEL();
					l = bl.m_LevelLookUp[i];
					l.StageDetails = new STAGE_LIST[3];
					for (ii = 0; ii < 3; ii++)
					{
						l.NumBalloons[ii] = br.ReadInt32();
						l.NumStretches[ii] = br.ReadInt32();
						l.NumBlows[ii] = br.ReadInt32();
						l.NumStages[ii] = br.ReadInt32();
						int nStages = br.ReadInt32();
						l.StageDetails[ii] = new STAGE_LIST();
						l.StageDetails[ii].Details = new STAGE_DETAIL[nStages];
						for (iii = 0; iii < nStages; iii++)
						{
							l.StageDetails[ii].Details[iii] = new STAGE_DETAIL();
							l.StageDetails[ii].Details[iii].RequiredMovement = (TRICKGESTURE)br.ReadInt32();
							l.StageDetails[ii].Details[iii].ScoreOnSuccess = br.ReadInt32();
						}
					}
				}
			}	
			break;
		case BLOCKTYPE.ROLLINGGLOBE_LEVELLING:
			ROLLINGGLOBE_LEVELS rg = PERSISTANTCONTROL.GetGameLevellingData<ROLLINGGLOBE_LEVELS>();
			if (!rg)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}	
			else
			{
				// Rolling globe adds a balance count ahead of the trick list.
				for (int i = 0; i < 3; i++)
				{
					rg.SecondsPerTrick[i] = br.ReadInt32();
				}
				rg.m_LevelLookUp = new ROLLINGGLOBE_LEVEL[10];
				ROLLINGGLOBE_LEVEL l;
				int ii, iii;
				for (int i = 0; i < 10; i++)
				{
					rg.m_LevelLookUp[i] = new ROLLINGGLOBE_LEVEL();
					l = rg.m_LevelLookUp[i];
					for (ii = 0; ii < 3; ii++)
					{
						l.SecondsPerLevel[ii] = br.ReadInt32();
						l.NumberBalances[ii] = br.ReadInt32();
						l.NumberTricks[ii]    = br.ReadInt32();
						int nDives            = br.ReadInt32();
						l.TrickDetails[ii]    = new TRICK_LIST();
						l.TrickDetails[ii].Details = new TRICK_DETAIL[nDives];
						for (iii = 0; iii < nDives; iii++)
						{
							l.TrickDetails[ii].Details[iii] = new TRICK_DETAIL();
							l.TrickDetails[ii].Details[iii].StuntType        = br.ReadInt32();
							l.TrickDetails[ii].Details[iii].RequiredMovement = (TRICKGESTURE)br.ReadInt32();
							l.TrickDetails[ii].Details[iii].ScoreOnSuccess   = br.ReadInt32();
						}
					}
				}
			}
			break;
		case BLOCKTYPE.KNIFETHROW_SCORING:
			KNIFETHROW_LEVELS gl_kl = PERSISTANTCONTROL.GetGameLevellingData<KNIFETHROW_LEVELS>();
			if (!gl_kl)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				// A new ten-level array is filled by the nested SCORING_LIST block through
				// m_Scoring, then handed to the levelling object, and m_Scoring is null again
				// afterwards.
				m_Scoring = new SCORING[10];
				ReadBlocks(br, blockstart, header.block_size);
				gl_kl.m_Scoring = m_Scoring;
				m_Scoring = null;
			}
			break;
		case BLOCKTYPE.PLATESPIN_SCORING:
			PLATESPIN_LEVELS gl_ps = PERSISTANTCONTROL.GetGameLevellingData<PLATESPIN_LEVELS>();
			if (!gl_ps)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				// Plate spinning fills its existing m_Scoring array in place rather than a new
				// one, and m_Scoring keeps pointing at it afterwards.
				m_Scoring = gl_ps.m_Scoring;
				ReadBlocks(br, blockstart, header.block_size);
			}
			break;
		case BLOCKTYPE.HIGHDIVE_SCORING:
			HIGHDIVE_LEVELS gl_hd = PERSISTANTCONTROL.GetGameLevellingData<HIGHDIVE_LEVELS>();
			if (!gl_hd)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				m_Scoring = new SCORING[10];
				ReadBlocks(br, blockstart, header.block_size);
				gl_hd.m_Scoring = m_Scoring;
				m_Scoring = null;
			}
			break;
		case BLOCKTYPE.JUGGLING_SCORING:
			JUGGLING_LEVELS gl_jl = PERSISTANTCONTROL.GetGameLevellingData<JUGGLING_LEVELS>();
			if (!gl_jl)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				m_Scoring = new SCORING[10];
				ReadBlocks(br, blockstart, header.block_size);
				gl_jl.m_Scoring = m_Scoring;
				m_Scoring = null;
			}
			break;
		case BLOCKTYPE.TEETERBOARD_SCORING:
			TEETER_LEVELS gl_tb = PERSISTANTCONTROL.GetGameLevellingData<TEETER_LEVELS>();
			if (!gl_tb)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				m_Scoring = new SCORING[10];
				ReadBlocks(br, blockstart, header.block_size);
				gl_tb.m_Scoring = m_Scoring;
				m_Scoring = null;
			}
			break;
		case BLOCKTYPE.TRAPEZE_SCORING:
			TRAPEZE_LEVELS gl_tr = PERSISTANTCONTROL.GetGameLevellingData<TRAPEZE_LEVELS>();
			if (!gl_tr)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				m_Scoring = new SCORING[10];
				ReadBlocks(br, blockstart, header.block_size);
				gl_tr.m_Scoring = m_Scoring;
				m_Scoring = null;
			}
			break;
		case BLOCKTYPE.CLOWNINGAROUND_SCORING:
			CLOWNAROUND_LEVELS gl_ca = PERSISTANTCONTROL.GetGameLevellingData<CLOWNAROUND_LEVELS>();
			if (!gl_ca)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				m_Scoring = new SCORING[10];
				ReadBlocks(br, blockstart, header.block_size);
				gl_ca.m_Scoring = m_Scoring;
				m_Scoring = null;
			}	
			break;
		case BLOCKTYPE.BALLOONMODELLING_SCORING:
			BLNMDLNG_LEVELS gl_bl = PERSISTANTCONTROL.GetGameLevellingData<BLNMDLNG_LEVELS>();
			if (!gl_bl)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				m_Scoring = new SCORING[10];
				ReadBlocks(br, blockstart, header.block_size);
				gl_bl.m_Scoring = m_Scoring;
				m_Scoring = null;
			}
			break;
		case BLOCKTYPE.TIGERTRAINING_SCORING:
			TIGERTRAINING_LEVELS gl_tt = PERSISTANTCONTROL.GetGameLevellingData<TIGERTRAINING_LEVELS>();
			if (!gl_tt)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				m_Scoring = new SCORING[10];
				ReadBlocks(br, blockstart, header.block_size);
				gl_tt.m_Scoring = m_Scoring;
				m_Scoring = null;
			}
			break;
		case BLOCKTYPE.ROLLINGGLOBE_SCORING:
			ROLLINGGLOBE_LEVELS gl_rg = PERSISTANTCONTROL.GetGameLevellingData<ROLLINGGLOBE_LEVELS>();
			if (!gl_rg)
			{
				tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
			}
			else
			{
				m_Scoring = new SCORING[10];
				ReadBlocks(br, blockstart, header.block_size);
				gl_rg.m_Scoring = m_Scoring;
				m_Scoring = null;
			}
			break;
		case BLOCKTYPE.SCORING_LIST:
			// Fills the ten levels of m_Scoring, which the enclosing scoring block must have set.
			// Each level holds three INT3 rows of three ints: 90 ints, or 360 bytes of body.
			for (int i = 0; i < 10; i++)
			{
				m_Scoring[i] = new SCORING();
				
				for (int ii = 0; ii < 3; ii++)
				{
					m_Scoring[i].scores[ii] = new INT3();
					for (int iii = 0; iii < 3; iii++)
					{
						m_Scoring[i].scores[ii].val[iii] = br.ReadInt32();
					}
				}
			}
			break;
			
		// Reached by types that have a version entry but no case here, such as the streaming
		// blocks; the error flag stops the rest of the load.
		default:
			tabstring("Unknown Block Type (" + (BLOCKTYPE)header.type + "(" + header.type + "))! Critical error.");
			Debug.LogError("Unknown Block Type (" + (BLOCKTYPE)header.type + "(" + header.type + "))! Critical error.");
			m_bReadError = true;
			break;				
		}
			--tabulation;
		}
		// Weve read the entire block (there are some inconsistencies in old levelling data, this is the temporary correction
		long tmppos = br.BaseStream.Position;
		// Lines the stream up again after any reader that used too much or too little, including
		// skipped levelling blocks and unhandled legacy versions. A block at 500 with block_size
		// 40 that stopped at 536 is moved to 540.
		if ((uint)(tmppos - blockstart) != header.block_size)
		{
			// The subtraction is done in long arithmetic, so a negative difference is reported as
			// an under-read.
			tabstring("Block " + ((tmppos - blockstart - header.block_size > 0) ? "Over" : "Under") + "read occured for " + (BLOCKTYPE)header.type);
			Debug.LogWarning("Block " + ((tmppos - blockstart - header.block_size > 0) ? "Over" : "Under") + "read occured for " + (BLOCKTYPE)header.type);
			br.BaseStream.Position = blockstart + (long)header.block_size;
		}
		tabstring("Finished " + (BLOCKTYPE)header.type + " (" + header.block_size + " bytes)");
		--tabulation;
	}


	/// <summary>
	/// Handles blocks whose stored version differs from m_BlockVersions by converting the old
	/// layout into the current in-memory fields. Unknown type and version pairs are logged without
	/// setting the read error, and ReadBlock's end-of-block correction then skips them.
	/// </summary>
	private void ReadLegacyBlock(BLOCKHEADER header, BinaryReader br, long blockstart)
	{
		if (m_bReadError)
		{
			tabstring("Read Error Occured, aborting.");
			return;
		}
		++tabulation;
		switch ((BLOCKTYPE)header.type)
		{
		case BLOCKTYPE.PLAY_DATA_ATTEMPT:
			switch(header.block_version)
			{
			// Version 1 stored day, month, year, hour and minute in that order with no seconds;
			// they are reordered for the DateTime constructor, with seconds set to 0.
			case 1:                
				// Load da date
				int ATTEMPT_DAY			 		= br.ReadInt32();
				int ATTEMPT_MONTH		 		= br.ReadInt32();
				int ATTEMPT_YEAR		 		= br.ReadInt32();
				int ATTEMPT_HOUR		 		= br.ReadInt32();
				int ATTEMPT_MINUTE		 		= br.ReadInt32();
				DateTime legacyDateTime 	= new DateTime( ATTEMPT_YEAR, 
					ATTEMPT_MONTH,
					ATTEMPT_DAY,
					ATTEMPT_HOUR,
					ATTEMPT_MINUTE,
					0);

				uint legacyDuration		= br.ReadUInt32();
				bool legacyCompleted	= br.ReadBoolean();
				GAMETYPE legacyGame		= (GAMETYPE)br.ReadInt32();
				GAMERESULT legacyResult = AllocGameResult(legacyGame);
				legacyResult.Game = legacyGame;
				legacyResult.Difficulty = (DIFFICULTY)br.ReadInt32(); // DIFFICULTY ENUM
				legacyResult.Level = br.ReadInt32(); // LEVEL INT
				legacyResult.TotalScore = br.ReadUInt32();// SCORE
				legacyResult.Rating = (RATING)br.ReadInt32(); // RATING
				m_PlayData = new PLAYDATA(legacyDateTime, legacyDuration, legacyResult, legacyCompleted);
				m_CurrProfile.PlayDataListLoaded.Add(m_PlayData);
				tabstring("Attempt Date       = " + m_PlayData.GameAttemptDateTime.Day.ToString("00") + "-" 
				          + m_PlayData.GameAttemptDateTime.Month.ToString("00") + "-"
				          + m_PlayData.GameAttemptDateTime.Year.ToString("0000") + " "
				          + m_PlayData.GameAttemptDateTime.Hour.ToString("00") + ":"
				          + m_PlayData.GameAttemptDateTime.Minute.ToString("00") + ":"
				          + m_PlayData.GameAttemptDateTime.Second.ToString("00") );
				tabstring("Attempt Time       = " + m_PlayData.GameAttemptDuration);
				tabstring("Attempt Complete   = " + m_PlayData.Completed);
				tabstring("Attempt Game       = " + m_PlayData.GameAttemptResult.Game);
				tabstring("Attempt Difficulty = " + m_PlayData.GameAttemptResult.Difficulty);
				tabstring("Attempt Level      = " + m_PlayData.GameAttemptResult.Level);
				tabstring("Attempt Score      = " + m_PlayData.GameAttemptResult.TotalScore);
				tabstring("Attempt Rating     = " + m_PlayData.GameAttemptResult.Rating);
				break;
			default:
				tabstring("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				Debug.LogError("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				break;				
			}
			break;
		case BLOCKTYPE.PLAYER_DETAILS_GAMETOTALS:
			switch(header.block_version)
			{
			// Versions 1 to 10 share one reader that gates each field on the version. Version 10
			// is current, so in practice only 1 to 9 arrive here.
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			case 9: 
			case 10: 
				// Before version 9 the app run time was a uint, widened here to float.
				if (header.block_version < 9)
				{
					m_CurrProfile.TotalAppRunTime = (float)br.ReadUInt32();
				}
				else
				{
					m_CurrProfile.TotalAppRunTime = br.ReadSingle();
				}
				m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_KNIFETHROW] = br.ReadUInt32();
				m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_PLATESPIN] = br.ReadUInt32();
				m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_HIGHDIVE] = br.ReadUInt32();
				m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_JUGGLING] = br.ReadUInt32();
				m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TEETERBOARD] = br.ReadUInt32();
				m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TRAPEZE] = br.ReadUInt32();
				m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_CLOWNINGAROUND] = br.ReadUInt32();
				m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_BALLOONMODELLING] = br.ReadUInt32();
				m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TIGERTRAINING] = br.ReadUInt32();
				m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_ROLLINGGLOBE] = br.ReadUInt32();

				// Every counter is zeroed first, so fields that an old version never stored read
				// as 0 rather than keeping earlier values.
				m_CurrProfile.TotalScoreEarned = 0;
				m_CurrProfile.TotalBalloonModels = 0;
				m_CurrProfile.TotalBalloonsReleased = 0;
				m_CurrProfile.TotalTeeterTricks = 0;
				m_CurrProfile.TotalPiesThrown = 0;
				m_CurrProfile.TotalClownsHit = 0;
				m_CurrProfile.TotalPerfectHighDives = 0;
				m_CurrProfile.TotalTrapezeTricks = 0;
				m_CurrProfile.TotalJugglingTricks = 0;
				m_CurrProfile.TotalGlobeTricks = 0;
				m_CurrProfile.TotalGlobeFalls = 0;
				m_CurrProfile.TotalGlobeDistance = 0;
				m_CurrProfile.TotalTigerTricks = 0;
				m_CurrProfile.TotalTigerFeeds = 0;
				m_CurrProfile.TotalTigersBored = 0;
				m_CurrProfile.TotalPlateSpinTime = 0;
				m_CurrProfile.TotalPlatesSmashed = 0;
				m_CurrProfile.TotalKnivesThrown = 0; 
				m_CurrProfile.TotalBalloonsBurst = 0;
				// Versions 2 to 7 stored a 32-bit score and a growing set of counters in an older
				// order. From version 3: knives, balloons burst, trapeze, teeter (from version 5),
				// juggling, dives. Plates smashed follows from version 4, and the left- and
				// right-handed times from version 6.
				if (header.block_version < 8)
				{
					if (header.block_version >= 2)
					{
						if (header.block_version >= 10)
						{
							m_CurrProfile.TotalScoreEarned = br.ReadUInt64();
						}
						else
						{
							m_CurrProfile.TotalScoreEarned = br.ReadUInt32();
						}
					}
					if (header.block_version >= 3)
					{
						m_CurrProfile.TotalKnivesThrown = br.ReadUInt32(); 
						m_CurrProfile.TotalBalloonsBurst = br.ReadUInt32();
						m_CurrProfile.TotalTrapezeTricks = br.ReadUInt32();
						if (header.block_version >= 5)
						{
							m_CurrProfile.TotalTeeterTricks = br.ReadUInt32();
						}
						m_CurrProfile.TotalJugglingTricks = br.ReadUInt32();
						m_CurrProfile.TotalPerfectHighDives = br.ReadUInt32();	
					}
					if (header.block_version >= 4)
					{						
						m_CurrProfile.TotalPlatesSmashed = br.ReadUInt32();
					}
					if (header.block_version >= 6)
					{
						m_CurrProfile.TotalTimeLeftHanded = br.ReadUInt32();
						m_CurrProfile.TotalTimeRightHanded = br.ReadUInt32();
					}
				}
				else if (header.block_version >= 8)
				{
					// Versions 8 and 9 stored the full counter list in today's order, but with a
					// 32-bit score total.
					m_CurrProfile.TotalScoreEarned = br.ReadUInt32();
					m_CurrProfile.TotalBalloonModels = br.ReadUInt32();
					m_CurrProfile.TotalBalloonsReleased = br.ReadUInt32();
					m_CurrProfile.TotalTeeterTricks = br.ReadUInt32();
					m_CurrProfile.TotalPiesThrown = br.ReadUInt32();
					m_CurrProfile.TotalClownsHit = br.ReadUInt32();
					m_CurrProfile.TotalPerfectHighDives = br.ReadUInt32();
					m_CurrProfile.TotalTrapezeTricks = br.ReadUInt32();
					m_CurrProfile.TotalJugglingTricks = br.ReadUInt32();
					m_CurrProfile.TotalGlobeTricks = br.ReadUInt32();
					m_CurrProfile.TotalGlobeFalls = br.ReadUInt32();
					m_CurrProfile.TotalGlobeDistance = br.ReadSingle();
					m_CurrProfile.TotalTigerTricks = br.ReadUInt32();
					m_CurrProfile.TotalTigerFeeds = br.ReadUInt32();
					m_CurrProfile.TotalTigersBored = br.ReadUInt32();
					m_CurrProfile.TotalPlateSpinTime = br.ReadSingle();
					m_CurrProfile.TotalPlatesSmashed = br.ReadUInt32();
					m_CurrProfile.TotalKnivesThrown = br.ReadUInt32(); 
					m_CurrProfile.TotalBalloonsBurst = br.ReadUInt32();
				}
				// The dexterity test date exists from version 7; earlier versions leave it
				// unchanged.
				if (header.block_version >= 7)
				{
					m_CurrProfile.LastDexterityTestTaken = new System.DateTime(br.ReadInt32(), 	// year
						br.ReadInt32(), 	// month
						br.ReadInt32(),  	// day
						br.ReadInt32(),  	// hour
						br.ReadInt32(),  	// min
						br.ReadInt32()); 	// sec
				}

				tabstring("PELRORIA_TOTAL      time = " + m_CurrProfile.TotalAppRunTime);
				tabstring("GAME_KNIFETHROW       time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_KNIFETHROW]);
                tabstring("GAME_PLATESPIN        time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_PLATESPIN]);
				tabstring("GAME_HIGHDIVE         time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_HIGHDIVE]);
				tabstring("GAME_JUGGLING         time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_JUGGLING]);
				tabstring("GAME_TEETERBOARD      time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TEETERBOARD]);
				tabstring("GAME_TRAPEZE          time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TRAPEZE]);
				tabstring("GAME_CLOWNINGAROUND   time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_CLOWNINGAROUND]);
				tabstring("GAME_BALLOONMODELLING time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_BALLOONMODELLING]);
				tabstring("GAME_TIGERTRAINING    time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TIGERTRAINING]);
				tabstring("GAME_ROLLINGGLOBE     time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_ROLLINGGLOBE]);
				tabstring("TOTAL SCORE EARNED         = " + m_CurrProfile.TotalScoreEarned);
				tabstring("TOTAL BALLOON MODELS       = " + m_CurrProfile.TotalBalloonModels);
				tabstring("TOTAL BALLOONS RELEASED    = " + m_CurrProfile.TotalBalloonsReleased);
				tabstring("TOTAL TEETER TRICKS        = " + m_CurrProfile.TotalTeeterTricks);
				tabstring("TOTAL PIES THROWN          = " + m_CurrProfile.TotalPiesThrown);
				tabstring("TOTAL CLOWNS HIT           = " + m_CurrProfile.TotalClownsHit);
				tabstring("TOTAL PERFECT HIGH DIVES   = " + m_CurrProfile.TotalPerfectHighDives);
				tabstring("TOTAL TRAPEZE TRICKS       = " + m_CurrProfile.TotalTrapezeTricks);
				tabstring("TOTAL JUGGLING TRICKS      = " + m_CurrProfile.TotalJugglingTricks);
				tabstring("TOTAL GLOBE TRICKS         = " + m_CurrProfile.TotalGlobeTricks);
				tabstring("TOTAL GLOBE FALLS          = " + m_CurrProfile.TotalGlobeFalls);
				tabstring("TOTAL GLOBE DISTANCE       = " + m_CurrProfile.TotalGlobeDistance);
				tabstring("TOTAL TIGER TRICKS         = " + m_CurrProfile.TotalTigerTricks);
				tabstring("TOTAL TIGER FEEDS          = " + m_CurrProfile.TotalTigerFeeds);
				tabstring("TOTAL TIGER BOREDS         = " + m_CurrProfile.TotalTigersBored);
				tabstring("TOTAL PLATE SPIN TIME      = " + m_CurrProfile.TotalPlateSpinTime);
				tabstring("TOTAL PLATES SMASHED       = " + m_CurrProfile.TotalPlatesSmashed);
				tabstring("TOTAL KNIVES THROWN        = " + m_CurrProfile.TotalKnivesThrown);
				tabstring("TOTAL BALLOONS BURST       = " + m_CurrProfile.TotalBalloonsBurst);
				tabstring("TOTAL TIME LEFT HANDED     = " + m_CurrProfile.TotalTimeLeftHanded);
				tabstring("TOTAL TIME RIGHT HANDED    = " + m_CurrProfile.TotalTimeRightHanded);
				tabstring("LAST DEXTERITY TEST        = " + m_CurrProfile.LastDexterityTestTaken.ToString("dd/MM/yy HH:mm:ss"));
				break;
			default:
				tabstring("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				Debug.LogError("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				break;
			}
			break;
		case BLOCKTYPE.JUGGLING_LEVELLING:
			switch(header.block_version)
			{
			// Version 1 had a single int where the double-tap flag and spawn interval now sit; it
			// is read and discarded, and those fields get false and 1.0.
			case 1:
				JUGGLING_LEVELS jl = PERSISTANTCONTROL.GetGameLevellingData<JUGGLING_LEVELS>();
				if (!jl)
				{
					tabstring("Skipping block as the levelling doesn't exist on the prefab ("  + (BLOCKTYPE)header.type + ")");
				}
				else
				{
					for (int i = 0; i < 3; i++)
					{
						jl.SecondsPerTrick[i]   = br.ReadInt32();
					}
					jl.m_LevelLookUp = new JUGGLE_LEVEL[10];
					JUGGLE_LEVEL l;
					int ii, iii;
					for (int i = 0; i < 10; i++)
					{
						jl.m_LevelLookUp[i] = new JUGGLE_LEVEL();
						l = jl.m_LevelLookUp[i];
						for (ii = 0; ii < 3; ii++)
						{
							l.SecondsPerLevel[ii] = br.ReadInt32();
							int tmp = br.ReadInt32();
							l.DoubleTaps[ii]      = false;
							l.SpawnInterval[ii]   = 1.0f;
							l.JugglesPerBar[ii]   = br.ReadInt32();
							l.NumberTricks[ii]    = br.ReadInt32();
							int nDives            = br.ReadInt32();
							l.TrickDetails[ii]    = new TRICK_LIST();
							l.TrickDetails[ii].Details = new TRICK_DETAIL[nDives];
							for (iii = 0; iii < nDives; iii++)
							{
								l.TrickDetails[ii].Details[iii] = new TRICK_DETAIL();
								l.TrickDetails[ii].Details[iii].StuntType        = br.ReadInt32();
								l.TrickDetails[ii].Details[iii].RequiredMovement = (TRICKGESTURE)br.ReadInt32();
								l.TrickDetails[ii].Details[iii].ScoreOnSuccess   = br.ReadInt32();
							}
						}
					}
				}
				break;
			default:
				tabstring("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				Debug.LogError("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				break;				
			}
			break;
		case BLOCKTYPE.KNIFETHROW_LEVELLING:
			//added in v2
			switch(header.block_version)
			{
			// Version 1 had a single board motion per level instead of three; the rest of its
			// layout matches the current reader.
			case 1:
				KNIFETHROW_LEVELS kl = PERSISTANTCONTROL.GetGameLevellingData<KNIFETHROW_LEVELS>();
				{
					kl.PointsPerBalloon         = br.ReadInt32();
					kl.PointsPerBonus           = br.ReadInt32();
					kl.PointsPerSecondRemain    = br.ReadInt32();
					
					kl.m_LevelLookUp = new KNIFETHROWLEVEL[10];
					KNIFETHROWLEVEL levelStruct;
					int i, ii, iii;
					for (i = 0; i < 10; i++)
					{
						kl.m_LevelLookUp[i] = new KNIFETHROWLEVEL();
						levelStruct = kl.m_LevelLookUp[i];
						
						levelStruct.m_LevelNumBalloons     = br.ReadInt32();
						levelStruct.m_LevelBoardMotion[0]  = (BOARDMOTION)br.ReadInt32();
						// This was made to be the same for difficulties if called with older format files
						levelStruct.m_LevelBoardMotion[1]  = levelStruct.m_LevelBoardMotion[0];	
						levelStruct.m_LevelBoardMotion[2]  = levelStruct.m_LevelBoardMotion[0];
						levelStruct.m_NumBoards             = br.ReadInt32();
						levelStruct.m_LollyPatterns = new LOLLYPATTERNLIST[3];
						int nPatterns;
						for (ii = 0; ii < 3; ii++)
						{
							levelStruct.m_LevelNumSeconds[ii]   = br.ReadInt32();
							levelStruct.m_LevelNumKnives[ii]    = br.ReadInt32();
							nPatterns                          = br.ReadInt32();
							levelStruct.m_LollyPatterns[ii] = new LOLLYPATTERNLIST();
							levelStruct.m_LollyPatterns[ii].m_Patterns = new LOLLIPOPPATTERN[nPatterns];
							for(iii = 0; iii < nPatterns; iii++)
							{
								levelStruct.m_LollyPatterns[ii].m_Patterns[iii] = new LOLLIPOPPATTERN();
								levelStruct.m_LollyPatterns[ii].m_Patterns[iii].eLollyType 	= (LOLLYTYPE)br.ReadInt32();
								levelStruct.m_LollyPatterns[ii].m_Patterns[iii].iWhichBoard	= br.ReadInt32();
								levelStruct.m_LollyPatterns[ii].m_Patterns[iii].fWhenOut 		= br.ReadSingle();
								levelStruct.m_LollyPatterns[ii].m_Patterns[iii].fTimeOut 		= br.ReadSingle();
								levelStruct.m_LollyPatterns[ii].m_Patterns[iii].fAngle 		= br.ReadSingle();
							}
						}
					}
				}
				break;
			default:
				tabstring("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				Debug.LogError("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				break;				
			}
			break;
		case BLOCKTYPE.BALLOONMODELLING_LEVELLING:
			//added in v2
			switch(header.block_version)
			{
			case 1:
				BLNMDLNG_LEVELS bl = PERSISTANTCONTROL.GetGameLevellingData<BLNMDLNG_LEVELS>();
				{
					for (int i = 0; i < 3; i++)
					{
						// Version 1 files carry no seconds-per-trick values, so fixed ones are
						// used: 5 - i gives 5, 4 and 3.
						bl.SecondsPerTrick[i]   = 5 - i;
					}
					bl.m_LevelLookUp = new BLNMDLNG_LEVEL[10];
					BLNMDLNG_LEVEL l;
					int ii, iii;
					for (int i = 0; i < 10; i++)
					{
						bl.m_LevelLookUp[i] = new BLNMDLNG_LEVEL();
						l = bl.m_LevelLookUp[i];
						l.StageDetails = new STAGE_LIST[3];
						for (ii = 0; ii < 3; ii++)
						{
							l.NumBalloons[ii] = br.ReadInt32();
							l.NumStretches[ii] = br.ReadInt32();
							l.NumBlows[ii] = br.ReadInt32(); 
							l.NumStages[ii] = br.ReadInt32();
							int nStages = br.ReadInt32();
							l.StageDetails[ii] = new STAGE_LIST();
							l.StageDetails[ii].Details = new STAGE_DETAIL[nStages];
							for (iii = 0; iii < nStages; iii++)
							{
								l.StageDetails[ii].Details[iii] = new STAGE_DETAIL();
								l.StageDetails[ii].Details[iii].RequiredMovement = (TRICKGESTURE)br.ReadInt32();
								l.StageDetails[ii].Details[iii].ScoreOnSuccess = br.ReadInt32();
							}
						}
					}
				}	
				break;
			default:
				tabstring("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				Debug.LogError("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				break;				
			}
			break;
		case BLOCKTYPE.ROLLINGGLOBE_LEVELLING:
			//added in v2
			switch(header.block_version)
			{
			case 1:
				ROLLINGGLOBE_LEVELS rg = PERSISTANTCONTROL.GetGameLevellingData<ROLLINGGLOBE_LEVELS>();
				{
					for (int i = 0; i < 3; i++)
					{
						// Same fixed 5, 4, 3 fill as balloon modelling, because version 1 stored
						// none.
						rg.SecondsPerTrick[i] = 5 - i;
					}
					rg.m_LevelLookUp = new ROLLINGGLOBE_LEVEL[10];
					ROLLINGGLOBE_LEVEL l;
					int ii, iii;
					for (int i = 0; i < 10; i++)
					{
						rg.m_LevelLookUp[i] = new ROLLINGGLOBE_LEVEL();
						l = rg.m_LevelLookUp[i];
						for (ii = 0; ii < 3; ii++)
						{
							l.SecondsPerLevel[ii] = br.ReadInt32();
							l.NumberBalances[ii] = br.ReadInt32();
							l.NumberTricks[ii]    = br.ReadInt32();
							int nDives            = br.ReadInt32();
							l.TrickDetails[ii]    = new TRICK_LIST();
							l.TrickDetails[ii].Details = new TRICK_DETAIL[nDives];
							for (iii = 0; iii < nDives; iii++)
							{
								l.TrickDetails[ii].Details[iii] = new TRICK_DETAIL();
								l.TrickDetails[ii].Details[iii].StuntType        = br.ReadInt32();
								l.TrickDetails[ii].Details[iii].RequiredMovement = (TRICKGESTURE)br.ReadInt32();
								l.TrickDetails[ii].Details[iii].ScoreOnSuccess   = br.ReadInt32();
							}
						}
					}
				}
				break;
			default:
				tabstring("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				Debug.LogError("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				break;				
			}
			break;
		case BLOCKTYPE.TIGERTRAINING_LEVELLING:
			switch(header.block_version)
			{
			case 1:
				TIGERTRAINING_LEVELS tt = PERSISTANTCONTROL.GetGameLevellingData<TIGERTRAINING_LEVELS>();
				{
					for (int i = 0; i < 3; i++)
					{
						// Version 1 did not store hunger-bar values, so they get the same 5, 4, 3
						// fill.
						tt.SecondsPerHungerBar[i] = 5 - i;
					}
					tt.m_LevelLookUp = new TIGERTRAINING_LEVEL[10];
					TIGERTRAINING_LEVEL l;
					int ii, iii;
					for (int i = 0; i < 10; i++)
					{
						tt.m_LevelLookUp[i] = new TIGERTRAINING_LEVEL();
						l = tt.m_LevelLookUp[i];
						for (ii = 0; ii < 3; ii++)
						{
							l.SecondsPerLevel[ii] = br.ReadInt32();
							l.NumberTigers[ii]    = br.ReadInt32();
							l.NumberTricks[ii]    = br.ReadInt32();
							int nDives            = br.ReadInt32();
							l.TrickDetails[ii] = new TRICK_LIST();
							l.TrickDetails[ii].Details = new TRICK_DETAIL[nDives];
							for (iii = 0; iii < nDives; iii++)
							{
								l.TrickDetails[ii].Details[iii] = new TRICK_DETAIL();
								l.TrickDetails[ii].Details[iii].StuntType        = br.ReadInt32();
								l.TrickDetails[ii].Details[iii].RequiredMovement = (TRICKGESTURE)br.ReadInt32();
								l.TrickDetails[ii].Details[iii].ScoreOnSuccess   = br.ReadInt32();
							}
						}
					}	
				}
				break;
			default:
				tabstring("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				Debug.LogError("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				break;				
			}
			break;
		// Unlock blocks before version 3 are not converted. Jumping to the block's end discards
		// them and keeps the in-memory states.
		case BLOCKTYPE.PROFILE_GAME_UNLOCK:
		case BLOCKTYPE.PROFILE_DIFF_UNLOCK:
		case BLOCKTYPE.PROFILE_LEVEL_UNLOCK:
		case BLOCKTYPE.PROFILE_ACHIEVEMENT_UNLOCK:
			tabstring("Ignoring Legacy Block (" + (BLOCKTYPE)header.type + " version " + header.block_version + ")");
			br.BaseStream.Position = blockstart + (long)header.block_size;
			break;
		case BLOCKTYPE.SETTINGS_AIMING:
			switch (header.block_version)
			{
			// Version 1 aiming held only sensitivity and smoothing, so inversion is off and
			// calibration defaults to (0, 0, -1).
			case 1:
				m_CurrProfile.TiltSensitivity = br.ReadSingle();
				m_CurrProfile.TiltSmoothing = br.ReadSingle();
				m_CurrProfile.TiltInvertX = false;
				m_CurrProfile.TiltInvertY = false;
				m_CurrProfile.TiltCalibration = new Vector3(0, 0, -1);
				tabstring("Tilt Sensitivity " + m_CurrProfile.TiltSensitivity);
				tabstring("Tilt Smoothing   " + m_CurrProfile.TiltSmoothing);
				tabstring("Tilt Invert X    " + m_CurrProfile.TiltInvertX);
				tabstring("Tilt Invert Y    " + m_CurrProfile.TiltInvertY);
				tabstring("Tilt Calibration " + m_CurrProfile.TiltCalibration);
				break;
			default:
				tabstring("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				Debug.LogError("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
				break;	
			}
			break;
		default:
			tabstring("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
			Debug.LogError("Unknown Block Legacy Type! (" + (BLOCKTYPE)header.type + "(" + header.type + ")) version " + header.block_version + "! Critical error.");
			break;				
		}
		--tabulation;
	}

	/// <summary>
	/// Writes one block. It reserves a header, writes the body (often by recursing for child
	/// blocks), then seeks back to fill the header with the type, current version and total size.
	/// Body content comes from m_CurrProfile and the shared context fields, which container cases
	/// set before each nested call.
	/// </summary>
	private void WriteBlock(BLOCKTYPE type, BinaryWriter bw)
	{
		if (m_CurrProfile == null)
		{
			tabstring("WARNING m_CurrProfile is null");
		}
		long headerblockpos = bw.BaseStream.Position;
		BLOCKHEADER header = new BLOCKHEADER ();
		// The back-patch below relies on WriteBlank reserving exactly as many bytes as
		// header.Write later writes.
		header.WriteBlank(bw);
		tabstring("Writing " + type);
		++tabulation;
		switch (type)
		{
		// This child order is the file layout. LoadProfileBasics searches this container's direct
		// children for PROFILE_PLAYER_DETAILS, so that block must stay a direct child.
		case BLOCKTYPE.PROFILE_DATA_FILE:
			WriteBlock(BLOCKTYPE.PROFILE_PLAYER_DETAILS, bw);
			WriteBlock(BLOCKTYPE.PROFILE_SETTINGS, bw);
			WriteBlock(BLOCKTYPE.PLAYER_DETAILS_GAMETOTALS, bw);
			WriteBlock(BLOCKTYPE.PROFILE_HIGHSCORES, bw);
			WriteBlock(BLOCKTYPE.PROFILE_UNLOCKS, bw);
			WriteBlock(BLOCKTYPE.PROFILE_PURCHASES, bw);
			break;
		case BLOCKTYPE.PLAY_DATA_FILE:
			// WRITE DATA BLOCKS THAT WE STORED IN THIS SESSION!
			if (m_CurrProfile != null)				
			{
				// Each attempt reaches the nested write through m_PlayData; i only numbers the
				// attempts from 1 for tracing.
				int i = 1;
				foreach (PLAYDATA pd in m_CurrProfile.PlayDataList)
				{
					tabstring("Writing PlayData " + i++);
					m_PlayData = pd;
					WriteBlock(BLOCKTYPE.PLAY_DATA_ATTEMPT, bw);
				}
			}
			else 
			{
				Debug.LogError("CurrProfile Not Set!");
			}
			break;
		// The reader dispatches each child by its tagged type, so these two children are found in
		// either order.
		case BLOCKTYPE.GLOBAL_DATA_FILE:
			tabstring("Writing Global Data File");
			WriteBlock(BLOCKTYPE.GLOBAL_MAINPROFILEID, bw);
			WriteBlock(BLOCKTYPE.GLOBAL_HIGHSCORES, bw);
			break;
		case BLOCKTYPE.PROFILE_PURCHASES:
			tabstring("Writing Profile Purchases");
			if (m_CurrProfile != null)
			{	
				// One PRODUCT_ID child per purchase, passed through m_ProductID.
				foreach (string PID in m_CurrProfile.ProfilePurchases)
				{
					m_ProductID = PID;
					WriteBlock(BLOCKTYPE.PRODUCT_ID, bw);
				}
			}
			break;
		case BLOCKTYPE.PRODUCT_ID:
			tabstring("Writing Purchased item " + m_ProductID);
			bw.Write(m_ProductID);
			break;
		case BLOCKTYPE.PROFILE_HIGHSCORES:
			// The loop sets m_GameVal before each list write, which is how the list and result
			// cases below know the game.
			for (GAMETYPE t = GAMETYPE.GAME_KNIFETHROW; t < GAMETYPE.GAME_NUMGAMES; ++t)
			{
				WriteBlock (m_GameToBlockList[m_GameVal = t], bw);
			}
			break;
		case BLOCKTYPE.GLOBAL_MAINPROFILEID:
			tabstring("Writing Global Main Profile ID");
			bw.Write(m_MainProfileID);
			break;
		case BLOCKTYPE.GLOBAL_HIGHSCORES:
			tabstring("Writing Global HighScores");
			// Reuses the profile score writers by swapping in a blank profile whose table is a
			// copy of the global one; m_CurrProfile is restored afterwards.
			PROFILEDATA tmp = m_CurrProfile;
			m_CurrProfile = new PROFILEDATA();
			m_CurrProfile.ProfileHighScores.Copy(m_GlobalHighScores);
			for (GAMETYPE t = GAMETYPE.GAME_KNIFETHROW; t < GAMETYPE.GAME_NUMGAMES; ++t)
			{
				WriteBlock (m_GameToBlockList[m_GameVal = t], bw);
			}
			m_CurrProfile = tmp;
			break;
		case BLOCKTYPE.KNIFETHROW_RESULT_LIST:
		case BLOCKTYPE.PLATESPIN_RESULT_LIST:
		case BLOCKTYPE.HIGHDIVE_RESULT_LIST:
		case BLOCKTYPE.JUGGLING_RESULT_LIST:
		case BLOCKTYPE.TEETERBOARD_RESULT_LIST:
		case BLOCKTYPE.TRAPEZE_RESULT_LIST:
		case BLOCKTYPE.CLOWNINGAROUND_RESULT_LIST:
		case BLOCKTYPE.BALLOONMODELLING_RESULT_LIST:
		case BLOCKTYPE.TIGERTRAINING_RESULT_LIST:
		case BLOCKTYPE.ROLLINGGLOBE_RESULT_LIST:
			// Walks every difficulty and levels 1 to 10 for the game in m_GameVal, one result
			// block per slot; with three difficulties that is 30 result blocks per game.
			for (m_DiffVal = DIFFICULTY.EASY; m_DiffVal < DIFFICULTY.NUM_DIFFICULTIES; ++m_DiffVal)
			{
				for (m_LevelVal = 1; m_LevelVal <= 10; m_LevelVal++)	
				{
					WriteBlock(m_GameToBlock[m_GameVal], bw);	
				}
			}
			break;
		case BLOCKTYPE.KNIFETHROW_RESULT:
		case BLOCKTYPE.PLATESPIN_RESULT:
		case BLOCKTYPE.HIGHDIVE_RESULT:
		case BLOCKTYPE.JUGGLING_RESULT:
		case BLOCKTYPE.TEETERBOARD_RESULT:
		case BLOCKTYPE.TRAPEZE_RESULT:
		case BLOCKTYPE.CLOWNINGAROUND_RESULT:
		case BLOCKTYPE.BALLOONMODELLING_RESULT:
		case BLOCKTYPE.TIGERTRAINING_RESULT:
		case BLOCKTYPE.ROLLINGGLOBE_RESULT:
			// On load the slot is taken from the fields of the result that was read back, not from
			// a loop position.
			GAMERESULT rs = m_CurrProfile.ProfileHighScores[m_GameVal, m_DiffVal, m_LevelVal];
			rs.Write(bw);
			tabstring("Game:       " + rs.Game);
			tabstring("Difficulty: " + rs.Difficulty);
			tabstring("Level:      " + rs.Level);
			tabstring("Score:      " + rs.TotalScore);
			tabstring("Rating:     " + rs.Rating);
			break;
		// Settings children go out in a fixed order, and each leaf case mirrors its ReadBlock case
		// field for field.
		case BLOCKTYPE.PROFILE_SETTINGS:
			WriteBlock(BLOCKTYPE.SETTINGS_VOLUMES, bw);
			WriteBlock(BLOCKTYPE.SETTINGS_AIMING, bw);
			WriteBlock(BLOCKTYPE.SETTINGS_SEENTUTORIALS, bw);
			WriteBlock(BLOCKTYPE.SETTINGS_DEFAULTGAME, bw);
			break;
		case BLOCKTYPE.SETTINGS_VOLUMES:
			bw.Write(m_CurrProfile.MusicVolume);
			bw.Write(m_CurrProfile.FXVolume);
			tabstring("Music Vol " + m_CurrProfile.MusicVolume);
			tabstring("FX Vol    " + m_CurrProfile.FXVolume);
			break;
		case BLOCKTYPE.SETTINGS_AIMING:
			bw.Write(m_CurrProfile.TiltSensitivity);
			bw.Write(m_CurrProfile.TiltSmoothing);
			bw.Write(m_CurrProfile.TiltInvertX);
			bw.Write(m_CurrProfile.TiltInvertY);
			bw.Write(m_CurrProfile.TiltCalibration.x);
			bw.Write(m_CurrProfile.TiltCalibration.y);
			bw.Write(m_CurrProfile.TiltCalibration.z);
			tabstring("Tilt Sensitivity " + m_CurrProfile.TiltSensitivity);
			tabstring("Tilt Smoothing   " + m_CurrProfile.TiltSmoothing);
			tabstring("Tilt Invert X    " + m_CurrProfile.TiltInvertX);
			tabstring("Tilt Invert Y    " + m_CurrProfile.TiltInvertY);
			tabstring("Tilt Calibration " + m_CurrProfile.TiltCalibration);
			break;
		case BLOCKTYPE.SETTINGS_SEENTUTORIALS:
			bw.Write(m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_KNIFETHROW]);
			bw.Write(m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_PLATESPIN]);
			bw.Write(m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_HIGHDIVE]);
			bw.Write(m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_JUGGLING]);
			bw.Write(m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_TEETERBOARD]);
			bw.Write(m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_TRAPEZE]);
			bw.Write(m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_CLOWNINGAROUND]);
			bw.Write(m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_BALLOONMODELLING]);
			bw.Write(m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_TIGERTRAINING]);
			bw.Write(m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_ROLLINGGLOBE]);
			tabstring("Seen Instructions:- ");
			tabstring("KNIFETHROW:       " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_KNIFETHROW]);
			tabstring("PLATESPIN:        " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_PLATESPIN]);
			tabstring("HIGHDIVE:         " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_HIGHDIVE]);
			tabstring("JUGGLING:         " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_JUGGLING]);
			tabstring("TEETERBOARD:      " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_TEETERBOARD]);
			tabstring("TRAPEZE:          " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_TRAPEZE]);
			tabstring("CLOWNINGAROUND:   " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_CLOWNINGAROUND]);
			tabstring("BALLOONMODELLING: " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_BALLOONMODELLING]);
			tabstring("TIGERTRAINING:    " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_TIGERTRAINING]);
			tabstring("ROLLINGGLOBE:     " + m_CurrProfile.InstructionsSeen[GAMETYPE.GAME_ROLLINGGLOBE]);
			break;
		case BLOCKTYPE.SETTINGS_DEFAULTGAME:
			bw.Write((int)m_CurrProfile.LastGamePlayed);
			tabstring("Last Game Played:- " + m_CurrProfile.LastGamePlayed);		
			break;
		case BLOCKTYPE.PROFILE_PLAYER_DETAILS:
			bw.Write(m_CurrProfile.ProfileID);
			bw.Write(m_CurrProfile.ProfileName);
			tabstring("Writing ID   " + m_CurrProfile.ProfileID);
			tabstring("Writing Name " + m_CurrProfile.ProfileName);
			break;
		case BLOCKTYPE.PLAYER_DETAILS_GAMETOTALS:
			// The order must match the PLAYER_DETAILS_GAMETOTALS reader; the left- and
			// right-handed times are not part of the current layout.
			bw.Write(m_CurrProfile.TotalAppRunTime);
			bw.Write(m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_KNIFETHROW]);
            bw.Write(m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_PLATESPIN]);
			bw.Write(m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_HIGHDIVE]);
			bw.Write(m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_JUGGLING]);
			bw.Write(m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TEETERBOARD]);
			bw.Write(m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TRAPEZE]);
			bw.Write(m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_CLOWNINGAROUND]);
			bw.Write(m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_BALLOONMODELLING]);
			bw.Write(m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TIGERTRAINING]);
			bw.Write(m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_ROLLINGGLOBE]);

			bw.Write(m_CurrProfile.TotalScoreEarned);
			bw.Write(m_CurrProfile.TotalBalloonModels);
			bw.Write(m_CurrProfile.TotalBalloonsReleased);
			bw.Write(m_CurrProfile.TotalTeeterTricks);
			bw.Write(m_CurrProfile.TotalPiesThrown);
			bw.Write(m_CurrProfile.TotalClownsHit);
			bw.Write(m_CurrProfile.TotalPerfectHighDives);
			bw.Write(m_CurrProfile.TotalTrapezeTricks);
			bw.Write(m_CurrProfile.TotalJugglingTricks);
			bw.Write(m_CurrProfile.TotalGlobeTricks);
			bw.Write(m_CurrProfile.TotalGlobeFalls);
			bw.Write(m_CurrProfile.TotalGlobeDistance);
			bw.Write(m_CurrProfile.TotalTigerTricks);
			bw.Write(m_CurrProfile.TotalTigerFeeds);
			bw.Write(m_CurrProfile.TotalTigersBored);
			bw.Write(m_CurrProfile.TotalPlateSpinTime);
			bw.Write(m_CurrProfile.TotalPlatesSmashed);
			bw.Write(m_CurrProfile.TotalKnivesThrown);
			bw.Write(m_CurrProfile.TotalBalloonsBurst);
			// The dexterity date is split into six ints so the reader can rebuild it with the
			// DateTime constructor.
			bw.Write(m_CurrProfile.LastDexterityTestTaken.Year);
			bw.Write(m_CurrProfile.LastDexterityTestTaken.Month);
			bw.Write(m_CurrProfile.LastDexterityTestTaken.Day);
			bw.Write(m_CurrProfile.LastDexterityTestTaken.Hour);
			bw.Write(m_CurrProfile.LastDexterityTestTaken.Minute);
			bw.Write(m_CurrProfile.LastDexterityTestTaken.Second);
			tabstring("PELRORIA_TOTAL      time = " + m_CurrProfile.TotalAppRunTime);
			tabstring("GAME_KNIFETHROW       time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_KNIFETHROW]);
            tabstring("GAME_PLATESPIN        time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_PLATESPIN]);
			tabstring("GAME_HIGHDIVE         time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_HIGHDIVE]);
			tabstring("GAME_JUGGLING         time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_JUGGLING]);
			tabstring("GAME_TEETERBOARD      time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TEETERBOARD]);
			tabstring("GAME_TRAPEZE          time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TRAPEZE]);
			tabstring("GAME_CLOWNINGAROUND   time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_CLOWNINGAROUND]);
			tabstring("GAME_BALLOONMODELLING time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_BALLOONMODELLING]);
			tabstring("GAME_TIGERTRAINING    time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_TIGERTRAINING]);
			tabstring("GAME_ROLLINGGLOBE     time = " + m_CurrProfile.TotalGamePlayTime[GAMETYPE.GAME_ROLLINGGLOBE]);
			tabstring("TOTAL SCORE EARNED         = " + m_CurrProfile.TotalScoreEarned);
			tabstring("TOTAL BALLOON MODELS       = " + m_CurrProfile.TotalBalloonModels);
			tabstring("TOTAL BALLOONS RELEASED    = " + m_CurrProfile.TotalBalloonsReleased);
			tabstring("TOTAL TEETER TRICKS        = " + m_CurrProfile.TotalTeeterTricks);
			tabstring("TOTAL PIES THROWN          = " + m_CurrProfile.TotalPiesThrown);
			tabstring("TOTAL CLOWNS HIT           = " + m_CurrProfile.TotalClownsHit);
			tabstring("TOTAL PERFECT HIGH DIVES   = " + m_CurrProfile.TotalPerfectHighDives);
			tabstring("TOTAL TRAPEZE TRICKS       = " + m_CurrProfile.TotalTrapezeTricks);
			tabstring("TOTAL JUGGLING TRICKS      = " + m_CurrProfile.TotalJugglingTricks);
			tabstring("TOTAL GLOBE TRICKS         = " + m_CurrProfile.TotalGlobeTricks);
			tabstring("TOTAL GLOBE FALLS          = " + m_CurrProfile.TotalGlobeFalls);
			tabstring("TOTAL GLOBE DISTANCE       = " + m_CurrProfile.TotalGlobeDistance);
			tabstring("TOTAL TIGER TRICKS         = " + m_CurrProfile.TotalTigerTricks);
			tabstring("TOTAL TIGER FEEDS          = " + m_CurrProfile.TotalTigerFeeds);
			tabstring("TOTAL TIGER BOREDS         = " + m_CurrProfile.TotalTigersBored);
			tabstring("TOTAL PLATE SPIN TIME      = " + m_CurrProfile.TotalPlateSpinTime);
			tabstring("TOTAL PLATES SMASHED       = " + m_CurrProfile.TotalPlatesSmashed);
			tabstring("TOTAL KNIVES THROWN        = " + m_CurrProfile.TotalKnivesThrown);
			tabstring("TOTAL BALLOONS BURST       = " + m_CurrProfile.TotalBalloonsBurst);
			tabstring("TOTAL TIME LEFT HANDED     = " + m_CurrProfile.TotalTimeLeftHanded);
			tabstring("TOTAL TIME RIGHT HANDED    = " + m_CurrProfile.TotalTimeRightHanded);
			tabstring("LAST DEXTERITY TEST        = " + m_CurrProfile.LastDexterityTestTaken.ToString("dd/MM/yy HH:mm:ss"));
			break;
		case BLOCKTYPE.PLAY_DATA_ATTEMPT:
			// Date fields go year first, then duration, completion flag and the result's enums as
			// ints, in the order the version 2 reader expects.
			bw.Write(m_PlayData.GameAttemptDateTime.Year);
			bw.Write(m_PlayData.GameAttemptDateTime.Month);
			bw.Write(m_PlayData.GameAttemptDateTime.Day);
			bw.Write(m_PlayData.GameAttemptDateTime.Hour);
			bw.Write(m_PlayData.GameAttemptDateTime.Minute);
			bw.Write(m_PlayData.GameAttemptDateTime.Second);
			bw.Write(m_PlayData.GameAttemptDuration);
			bw.Write(m_PlayData.Completed);
			bw.Write((int)m_PlayData.GameAttemptResult.Game);
			bw.Write((int)m_PlayData.GameAttemptResult.Difficulty);
			bw.Write(m_PlayData.GameAttemptResult.Level);
			// Score is cast to int, while the reader uses ReadUInt32. Both are four bytes and the
			// cast keeps the bits, so every uint score comes back unchanged.
			bw.Write((int)m_PlayData.GameAttemptResult.TotalScore);
			bw.Write((int)m_PlayData.GameAttemptResult.Rating);
			tabstring("Attempt Date       = " + m_PlayData.GameAttemptDateTime.Day.ToString("00") + "-" 
			          + m_PlayData.GameAttemptDateTime.Month.ToString("00") + "-"
			          + m_PlayData.GameAttemptDateTime.Year.ToString("0000") + " "
			          + m_PlayData.GameAttemptDateTime.Hour.ToString("00") + ":"
			          + m_PlayData.GameAttemptDateTime.Minute.ToString("00") + ":"
			          + m_PlayData.GameAttemptDateTime.Second.ToString("00") );
			tabstring("Attempt Time       = " + m_PlayData.GameAttemptDuration);
			tabstring("Attempt Complete   = " + m_PlayData.Completed);
			tabstring("Attempt Game       = " + m_PlayData.GameAttemptResult.Game);
			tabstring("Attempt Difficulty = " + m_PlayData.GameAttemptResult.Difficulty);
			tabstring("Attempt Level      = " + m_PlayData.GameAttemptResult.Level);
			tabstring("Attempt Score      = " + m_PlayData.GameAttemptResult.TotalScore);
			tabstring("Attempt Rating     = " + m_PlayData.GameAttemptResult.Rating);
			break;
		// Writes one game block, then for each difficulty one difficulty block followed by level
		// blocks 1 to 10, using the context fields as loop variables; with three difficulties that
		// is 34 blocks per game. Achievement blocks follow for the range starting at
		// GAMECOMPLETE_EASY_PLATESPIN.
		case BLOCKTYPE.PROFILE_UNLOCKS:
			for (m_GameVal = GAMETYPE.GAME_KNIFETHROW; m_GameVal < GAMETYPE.GAME_NUMGAMES; ++m_GameVal)
			{
				WriteBlock(BLOCKTYPE.PROFILE_GAME_UNLOCK, bw);
				for (m_DiffVal = DIFFICULTY.EASY; m_DiffVal < DIFFICULTY.NUM_DIFFICULTIES; ++m_DiffVal)
				{
					WriteBlock(BLOCKTYPE.PROFILE_DIFF_UNLOCK, bw);
					for (m_LevelVal = 1; m_LevelVal <= 10; m_LevelVal++)
					{					
						WriteBlock(BLOCKTYPE.PROFILE_LEVEL_UNLOCK, bw);
					}
				}
			}
			for (m_AchvmntVal = ACHIEVEMENTTYPE.GAMECOMPLETE_EASY_PLATESPIN; m_AchvmntVal < ACHIEVEMENTTYPE.ACHVMNT_NUMACHIEVEMENTS; ++m_AchvmntVal)
			{
				WriteBlock(BLOCKTYPE.PROFILE_ACHIEVEMENT_UNLOCK, bw);
			}
			break;
		case BLOCKTYPE.PROFILE_GAME_UNLOCK:
			bw.Write((int)m_GameVal);
			// The key ints are written before the state, so that the reader can find the entry
			// before reading into it.
			m_UnlockState = m_CurrProfile.ProfileUnlocks[m_GameVal];
			m_UnlockState.Write(bw);
			tabstring(m_GameVal + ":");
			tabstring("Unlocked    = " + m_UnlockState.IsUnlocked());
			tabstring("Unlock Date = " + m_UnlockState.TimeStamp.Day.ToString("00") + "-" 
			          + m_UnlockState.TimeStamp.Month.ToString("00") + "-"
			          + m_UnlockState.TimeStamp.Year.ToString("0000") + " "
			          + m_UnlockState.TimeStamp.Hour.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Minute.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Second.ToString("00") );
			break;
		case BLOCKTYPE.PROFILE_DIFF_UNLOCK:
			bw.Write((int)m_GameVal);
			bw.Write((int)m_DiffVal);
			m_UnlockState = m_CurrProfile.ProfileUnlocks[m_GameVal, m_DiffVal];
			m_UnlockState.Write(bw);
			tabstring(m_GameVal + ", " + m_DiffVal + ":"); 
			tabstring("Unlocked    = " + m_UnlockState.IsUnlocked()); 
			tabstring("Unlock Date = " + m_UnlockState.TimeStamp.Day.ToString("00") + "-" 
			          + m_UnlockState.TimeStamp.Month.ToString("00") + "-"
			          + m_UnlockState.TimeStamp.Year.ToString("0000") + " "
			          + m_UnlockState.TimeStamp.Hour.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Minute.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Second.ToString("00") );
			break;
		case BLOCKTYPE.PROFILE_LEVEL_UNLOCK:
			bw.Write((int)m_GameVal);
			bw.Write((int)m_DiffVal);
			bw.Write(m_LevelVal);
			m_UnlockState = m_CurrProfile.ProfileUnlocks[m_GameVal, m_DiffVal, m_LevelVal];
			m_UnlockState.Write(bw);
			tabstring(m_GameVal + ", " + m_DiffVal + ", " + m_LevelVal + ":"); 
			tabstring("Unlocked    = " + m_UnlockState.IsUnlocked()); 
			tabstring("Unlock Date = " + m_UnlockState.TimeStamp.Day.ToString("00") + "-" 
			          + m_UnlockState.TimeStamp.Month.ToString("00") + "-"
			          + m_UnlockState.TimeStamp.Year.ToString("0000") + " "
			          + m_UnlockState.TimeStamp.Hour.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Minute.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Second.ToString("00") );
			break;
		case BLOCKTYPE.PROFILE_ACHIEVEMENT_UNLOCK:
			bw.Write((int)m_AchvmntVal);
			m_UnlockState = m_CurrProfile.ProfileUnlocks[m_AchvmntVal];
			m_UnlockState.Write(bw);
			tabstring(m_AchvmntVal + ":"); 
			tabstring("Unlocked    = " + m_UnlockState.IsUnlocked()); 
			tabstring("Unlock Date = " + m_UnlockState.TimeStamp.Day.ToString("00") + "-" 
			          + m_UnlockState.TimeStamp.Month.ToString("00") + "-"
			          + m_UnlockState.TimeStamp.Year.ToString("0000") + " "
			          + m_UnlockState.TimeStamp.Hour.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Minute.ToString("00") + ":"
			          + m_UnlockState.TimeStamp.Second.ToString("00") );
			break;
		default:
			// Throws for any type without a case, such as the streaming blocks; no header is
			// back-patched for it.
			throw new Exception("Unknown Block Type (" + (BLOCKTYPE)header.type + "(" + header.type + "))! Critical error.");
		}
		--tabulation;
		// The size runs from the header's start, so it includes the header; that is why readers
		// skip by block_size - header_size after reading one.
		long blockendpos = bw.BaseStream.Position;
		header.type = (uint)type;
		header.block_version = m_BlockVersions[type];
		header.block_size = (uint)(blockendpos - headerblockpos);
		bw.BaseStream.Position = headerblockpos;
		header.Write(bw);
		// Returns to the end, so the next block or the caller continues after this one.
		bw.BaseStream.Position = blockendpos;
		tabstring("Finished " + type + " (" + header.block_size + " bytes)");
	}


	private static uint recursionskips = 0;
	private static string dbgstrng;
	private static int tabulation = 0;
	private static bool m_bOutputVerbose = false;
	private static StreamWriter m_swVerboseWriter;
	private static void tabstring(string str)
	{
	}
	private static void doverbose(string path, bool output, bool writing, string suffix = "_Verbose")
	{
	}
	private static void closeverbose()
	{
	}
	/// <summary>
	/// Creates or truncates the file, first creating any missing folders. It returns null rather
	/// than throwing when either step fails, and the save methods check for null.
	/// </summary>
	private static FileStream CreateFile(string path, bool bOutputVerbose = true)
	{
		doverbose(path, bOutputVerbose, true, "_CreateFileVerbose");
		FileStream fs = null;
		try
		{
			// Needed for new profile folders and per-day play-data folders that do not exist yet.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			try
			{
				fs = File.Create(path);
				tabstring("File " + path + " Created");
			}
			catch (Exception te)
			{
				tabstring("ERROR Creating file: " + te.Message);
			}
		}
		catch (Exception e)
		{
			tabstring("ERROR Creating directory: " + e.Message);
		}
		closeverbose();
		return fs;
	}
	/// <summary>
	/// Opens the file for reading and returns null on any failure, such as a missing file; the load
	/// methods treat null as a failed load.
	/// </summary>
	private FileStream OpenFileRead(string path, bool bOutputVerbose = true)
	{
		doverbose(path, bOutputVerbose, false, "_OpenFileVerbose");
		FileStream fs = null;
		try
		{
			fs = File.OpenRead(path);
			tabstring("File " + path + " Opened");
		}
		catch (Exception e)
		{
			tabstring("ERROR Opening File: " + e.Message);
		}
		closeverbose();
		return fs;
	}
}
