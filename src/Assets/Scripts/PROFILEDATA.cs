/*
 * Holds one player profile's settings, lifetime statistics, scores, play records and purchases as
 * public fields with defaults. The constructor seeds both per-game dictionaries with an entry for
 * each of ten game types. It then sets the purchase list to its starting state through
 * ResetPurchases, so a new instance is usable before anything is loaded into it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PROFILEDATA
{
	public string FilePath = string.Empty;

	public string ProfileID = string.Empty;

	public string ProfileName = string.Empty;

	public bool ProfileLoaded;

	public bool ProfileDeleted;

	public float MusicVolume = 1f;

	public float FXVolume = 1f;

	public bool TiltInvertX;

	public bool TiltInvertY;

	public float TiltSensitivity = 0.5f;

	public float TiltSmoothing = 0.5f;

	/// <summary>
	/// Normalizing (-0.7, 0, -0.7) gives about (-0.707, 0, -0.707), a unit-length vector.
	/// </summary>
	public Vector3 TiltCalibration = new Vector3(-0.7f, 0f, -0.7f).normalized;

	public UNLOCKDATA ProfileUnlocks = new UNLOCKDATA();

	/// <summary>
	/// Reading a GAMETYPE key that the constructor did not add throws KeyNotFoundException through
	/// the indexer; the constructor adds ten keys.
	/// </summary>
	public Dictionary<GAMETYPE, uint> TotalGamePlayTime = new Dictionary<GAMETYPE, uint>();

	public float TotalAppRunTime;

	public ulong TotalScoreEarned;

	public uint TotalBalloonModels;

	public uint TotalBalloonsReleased;

	public uint TotalTeeterTricks;

	public uint TotalPiesThrown;

	public uint TotalClownsHit;

	public uint TotalPerfectHighDives;

	public uint TotalTrapezeTricks;

	public uint TotalJugglingTricks;

	public uint TotalGlobeTricks;

	public uint TotalGlobeFalls;

	public float TotalGlobeDistance;

	public uint TotalTigerTricks;

	public uint TotalTigerFeeds;

	public uint TotalTigersBored;

	public float TotalPlateSpinTime;

	public uint TotalPlatesSmashed;

	public uint TotalKnivesThrown;

	public uint TotalBalloonsBurst;

	public GameScoreList ProfileHighScores = new GameScoreList();

	public GameScoreList ProfileLastScores = new GameScoreList();

	public List<PLAYDATA> PlayDataList = new List<PLAYDATA>();

	public Dictionary<GAMETYPE, bool> InstructionsSeen = new Dictionary<GAMETYPE, bool>();

	/// <summary>
	/// Starts at DateTime.MinValue, so any real timestamp compares as later.
	/// </summary>
	public DateTime LastDexterityTestTaken = DateTime.MinValue;

	public DateTime LeftyLastRecorded;

	public uint TotalTimeLeftHanded;

	public uint TotalTimeRightHanded;

	public List<PLAYDATA> PlayDataListLoaded = new List<PLAYDATA>();

	public List<string> ProfilePurchases = new List<string>();

	public List<string> PurchaseResponses = new List<string>();

	public GAMETYPE LastGamePlayed = GAMETYPE.GAME_CLOWNINGAROUND;

	/// <summary>
	/// Both dictionaries get the same ten keys, with play time at 0 and instructions unseen; a game
	/// type left out here is absent from both.
	/// </summary>
	public PROFILEDATA()
	{
		TotalGamePlayTime[GAMETYPE.GAME_KNIFETHROW] = 0u;
		TotalGamePlayTime[GAMETYPE.GAME_PLATESPIN] = 0u;
		TotalGamePlayTime[GAMETYPE.GAME_HIGHDIVE] = 0u;
		TotalGamePlayTime[GAMETYPE.GAME_JUGGLING] = 0u;
		TotalGamePlayTime[GAMETYPE.GAME_TEETERBOARD] = 0u;
		TotalGamePlayTime[GAMETYPE.GAME_TRAPEZE] = 0u;
		TotalGamePlayTime[GAMETYPE.GAME_CLOWNINGAROUND] = 0u;
		TotalGamePlayTime[GAMETYPE.GAME_BALLOONMODELLING] = 0u;
		TotalGamePlayTime[GAMETYPE.GAME_TIGERTRAINING] = 0u;
		TotalGamePlayTime[GAMETYPE.GAME_ROLLINGGLOBE] = 0u;
		InstructionsSeen[GAMETYPE.GAME_KNIFETHROW] = false;
		InstructionsSeen[GAMETYPE.GAME_PLATESPIN] = false;
		InstructionsSeen[GAMETYPE.GAME_HIGHDIVE] = false;
		InstructionsSeen[GAMETYPE.GAME_JUGGLING] = false;
		InstructionsSeen[GAMETYPE.GAME_TEETERBOARD] = false;
		InstructionsSeen[GAMETYPE.GAME_TRAPEZE] = false;
		InstructionsSeen[GAMETYPE.GAME_CLOWNINGAROUND] = false;
		InstructionsSeen[GAMETYPE.GAME_BALLOONMODELLING] = false;
		InstructionsSeen[GAMETYPE.GAME_TIGERTRAINING] = false;
		InstructionsSeen[GAMETYPE.GAME_ROLLINGGLOBE] = false;
		ResetPurchases();
	}

	/// <summary>
	/// Clears the list and then adds "free", so after any call the list holds exactly one entry,
	/// "free".
	/// </summary>
	public void ResetPurchases()
	{
		ProfilePurchases.Clear();
		ProfilePurchases.Add("free");
	}

	/// <summary>
	/// Delegates to ResetPurchases, so the list returns to just "free" whatever productID is
	/// passed.
	/// </summary>
	public void CancelPurchase(string productID)
	{
		ResetPurchases();
	}
}
