/*
 * Builds and holds the unlock state of every game, difficulty, level and achievement, each pairing
 * a condition with the event raised on unlock. The constructor fills entries per game type first,
 * then achievements in enum order. Indexers give read access by key, and the Check methods re-test
 * conditions and unlock whatever is now satisfied, optionally with a message.
 */
using UnityEngine;
using System.Collections.Generic;

public class UNLOCKDATA
{
	public UNLOCKDATA()
	{
		// Every game type gets entries, available or not. An unavailable game gets a lock that
		// never opens, and an available one an INAPP_PURCHASE_UNLOCKER built from its product ID.
		for( GAMETYPE gt=GAMETYPE.GAME_KNIFETHROW; gt<GAMETYPE.GAME_NUMGAMES; gt++)
		{
			if( GAMEAVAILABILITYSETUP.IsAvailable( gt))
				m_GamesUnlocked[gt] = new UNLOCKSTATE( new INAPP_PURCHASE_UNLOCKER( TYPELOOKUP.InAppPurchaseProductID( gt)), new NO_UNLOCKEVENT());
			else
				m_GamesUnlocked[gt] = new UNLOCKSTATE( new NEVEROPEN_UNLOCKER(), new NO_UNLOCKEVENT());
			
			for( DIFFICULTY diff=DIFFICULTY.EASY; diff<DIFFICULTY.NUM_DIFFICULTIES; diff++)
			{
				// Easy is open from the start; each harder difficulty waits on a
				// GAMEDIFFICULTYRATING_UNLOCKER for the difficulty just below it, diff-1, with
				// argument 2.
				UNLOCKER diffLock = new ALWAYSOPEN_UNLOCKER();
				if( diff!=DIFFICULTY.EASY)
					diffLock = new GAMEDIFFICULTYRATING_UNLOCKER( gt, diff-1, 2);
				m_DiffsUnlocked[(int)gt,(int)diff] = new UNLOCKSTATE( diffLock, new GAMEDIFF_UNLOCKEVENT( gt, diff));
				
				for( int level=1; level<=10; level++)
				{
					// Level 1 is open from the start. Level n opens when level n-1 at the same
					// difficulty has a score and at least a 2-star rating, so level 5 waits on
					// level 4.
					UNLOCKER levelLock = new ALWAYSOPEN_UNLOCKER();
					if( level>1)
						levelLock = new LEVELRATING_UNLOCKER( gt, diff, level-1, 2);
					m_LevelsUnlocked[(int)gt,(int)diff,level-1] = new UNLOCKSTATE( levelLock, new LEVEL_UNLOCKEVENT( gt, diff, level));
				}
			}
		}
		
		// Covers every achievement before CIRUCS_APPRENTICE_25K, each mapped to its game and
		// difficulty. Those before GAMEPERFECT_EASY_PLATESPIN pass 2 as the last argument and the
		// rest pass 3.
		for( ACHIEVEMENTTYPE achvmnt=ACHIEVEMENTTYPE.GAMECOMPLETE_EASY_PLATESPIN; achvmnt<ACHIEVEMENTTYPE.CIRUCS_APPRENTICE_25K; achvmnt++)
		{
			SetAchievement( achvmnt, new GAMEDIFFICULTYRATING_UNLOCKER( TYPELOOKUP.AchievementToGameType( achvmnt),
								TYPELOOKUP.AchievementToDifficultyType( achvmnt), (achvmnt<ACHIEVEMENTTYPE.GAMEPERFECT_EASY_PLATESPIN)?2:3));
		}
		// SetCounts fills consecutive achievements from the one named, one per target. This call
		// sets CIRUCS_APPRENTICE_25K and the four after it to 25000 through 5000000, so each
		// series must sit contiguously in the enum.
		SetCounts( ACHIEVEMENTTYPE.CIRUCS_APPRENTICE_25K, delegate { return PERSISTANTCONTROL.GetCurrentTotalScore(); }, 25000, 250000, 500000, 1000000, 5000000);
		// Time counters are divided by 60, so these targets are minutes: MINUTES_100 is met at
		// 6000 seconds of app time.
		SetCounts( ACHIEVEMENTTYPE.MINUTES_100, delegate { return PERSISTANTCONTROL.GetCurrentAppTime()/60.0f; }, 100, 250, 500, 1000);
		SetCounts( ACHIEVEMENTTYPE.BALMODELSMADE_50, delegate { return PERSISTANTCONTROL.GetCurrentBalloonModels(); }, 50, 100, 250, 500, 1000);
		SetCounts( ACHIEVEMENTTYPE.BALMODELSFAILED_10, delegate { return PERSISTANTCONTROL.GetCurrentBalloonReleases(); }, 10, 25, 50);
		SetCounts( ACHIEVEMENTTYPE.TEETERTRICKS_50, delegate { return PERSISTANTCONTROL.GetCurrentTeeterTricks(); }, 50, 100, 250, 500, 1000);
		SetCounts( ACHIEVEMENTTYPE.PIESTHROWN_50, delegate { return PERSISTANTCONTROL.GetCurrentPiesThrown(); }, 50, 100, 250, 500, 1000);
		SetCounts( ACHIEVEMENTTYPE.CLOWNSHIT_50, delegate { return PERSISTANTCONTROL.GetCurrentClownsHit(); }, 50, 100, 250, 500, 1000);
		SetCounts( ACHIEVEMENTTYPE.PERFECTDIVES_50, delegate { return PERSISTANTCONTROL.GetCurrentPerfectDives(); }, 50, 100, 250, 500, 1000);
		SetCounts( ACHIEVEMENTTYPE.TRAPEZETRICKS_50, delegate { return PERSISTANTCONTROL.GetCurrentTrapezeTricks(); }, 50, 100, 250, 500, 1000);
		SetCounts( ACHIEVEMENTTYPE.JUGGLINGTRICKS_50, delegate { return PERSISTANTCONTROL.GetCurrentJugglingTricks(); }, 50, 100, 250, 500, 1000);
		SetCounts( ACHIEVEMENTTYPE.GLOBETRICKS_50, delegate { return PERSISTANTCONTROL.GetCurrentGlobeTricks(); }, 50, 100, 250, 500, 1000);
		SetCounts( ACHIEVEMENTTYPE.GLOBEDISTANCE_50, delegate { return PERSISTANTCONTROL.GetCurrentGlobeDistance(); }, 50, 100, 250, 500, 1000);
		SetCounts( ACHIEVEMENTTYPE.GLOBEFALLS_10, delegate { return PERSISTANTCONTROL.GetCurrentGlobeFalls(); }, 10, 25, 50);
		SetCounts( ACHIEVEMENTTYPE.TIGERTRICKS_50, delegate { return PERSISTANTCONTROL.GetCurrentTigerTricks(); }, 50, 100, 250, 500, 1000);
		SetCounts( ACHIEVEMENTTYPE.TIGERFEEDS_50, delegate { return PERSISTANTCONTROL.GetCurrentTigerFeeds(); }, 50, 100, 250, 500, 1000);
		SetCounts( ACHIEVEMENTTYPE.TIGERSBORED_10, delegate { return PERSISTANTCONTROL.GetCurrentTigersBored(); }, 10, 25, 50);
		SetCounts( ACHIEVEMENTTYPE.PLATESSMASHED_10, delegate { return PERSISTANTCONTROL.GetCurrentPlatesSmashed(); }, 10, 25, 50);
		SetCounts( ACHIEVEMENTTYPE.PLATESPINTIME_10, delegate { return PERSISTANTCONTROL.GetCurrentPlateSpinTime()/60.0f; }, 10, 30, 60, 90, 120);
		SetCounts( ACHIEVEMENTTYPE.KNIVESTHROWN_50, delegate { return PERSISTANTCONTROL.GetCurrentKnivesThrown(); }, 50, 100, 250, 500, 1000);
		SetCounts( ACHIEVEMENTTYPE.BALLOONSBURST_50, delegate { return PERSISTANTCONTROL.GetCurrentBallonsBurst(); }, 50, 100, 250, 500, 1000);
		SetAchievement( ACHIEVEMENTTYPE.DIAMOND_TOP_HAT, new DIAMONDTOPHAT_UNLOCKER());
	}
	
	/// <summary>
	/// Games use a dictionary, so an unknown game type throws KeyNotFoundException; the other
	/// indexers use arrays indexed by enum value.
	/// </summary>
	public UNLOCKSTATE this[GAMETYPE gt]
	{
		get { return m_GamesUnlocked[gt]; }
	}
	public UNLOCKSTATE this[GAMETYPE gt, DIFFICULTY diff]
	{
		get { return m_DiffsUnlocked[(int)gt,(int)diff]; }
	}
	/// <summary>
	/// Level is 1-based here; 0 or anything above 10 is out of range.
	/// </summary>
	public UNLOCKSTATE this[GAMETYPE gt, DIFFICULTY diff, int level]
	{
		get { return m_LevelsUnlocked[(int)gt,(int)diff,level-1]; }
	}
	public UNLOCKSTATE this[ACHIEVEMENTTYPE achvmnt]
	{
		get { return m_AchievementsUnlocked[(int)achvmnt]; }
	}
	
	/// <summary>
	/// Unlocks each state whose condition now holds, and CheckLock skips states already unlocked.
	/// Game states with a non-serialisable unlocker are checked only when bIncludeIAP is set.
	/// </summary>
	public void CheckAllLocks( bool bIncludeIAP, bool bDoMessage)
	{
		foreach( UNLOCKSTATE state in m_GamesUnlocked.Values)
		{
			if( bIncludeIAP || state.IsSerialisable())
				state.CheckLock( bDoMessage);
		}
		foreach( UNLOCKSTATE state in m_DiffsUnlocked)
			state.CheckLock( bDoMessage);
		foreach( UNLOCKSTATE state in m_LevelsUnlocked)
			state.CheckLock( bDoMessage);
		foreach( UNLOCKSTATE state in m_AchievementsUnlocked)
			state.CheckLock( bDoMessage);
	}
	/// <summary>
	/// Both ends are inclusive, and unlock messages are always requested.
	/// </summary>
	public void CheckLockRange( ACHIEVEMENTTYPE from, ACHIEVEMENTTYPE to)
	{
		for( ACHIEVEMENTTYPE achvmnt=from; achvmnt<=to; achvmnt++)
			m_AchievementsUnlocked[(int)achvmnt].CheckLock( true);
	}
	/// <summary>
	/// Relocks every game state without a message; CheckIAPLockRange re-tests the same states and
	/// messages each one it unlocks.
	/// </summary>
	public void ResetIAPLockRange()
	{
		foreach( UNLOCKSTATE state in m_GamesUnlocked.Values)
			state.Lock();
	}
	public void CheckIAPLockRange()
	{
		foreach( UNLOCKSTATE state in m_GamesUnlocked.Values)
			state.CheckLock( true);
	}
	
	private void SetAchievement( ACHIEVEMENTTYPE achvmnt, UNLOCKER unlocker)
	{
		m_AchievementsUnlocked[(int)achvmnt] = new UNLOCKSTATE( unlocker, new ACHIEVEMENT_UNLOCKEVENT( achvmnt));
	}
	private void SetCounts( ACHIEVEMENTTYPE first, EVENTCOUNT_UNLOCKER.COUNTER counter, params float[] targets)
	{
		for( int i=0; i<targets.Length; i++)
			SetAchievement( first+i, new EVENTCOUNT_UNLOCKER( counter, targets[i]));
	}
	
	public Dictionary<GAMETYPE, UNLOCKSTATE> m_GamesUnlocked = new Dictionary<GAMETYPE, UNLOCKSTATE>();
	private UNLOCKSTATE[,] m_DiffsUnlocked = new UNLOCKSTATE[(int)GAMETYPE.GAME_NUMGAMES,(int)DIFFICULTY.NUM_DIFFICULTIES];
	private UNLOCKSTATE[,,] m_LevelsUnlocked = new UNLOCKSTATE[(int)GAMETYPE.GAME_NUMGAMES,(int)DIFFICULTY.NUM_DIFFICULTIES,10];
	private UNLOCKSTATE[] m_AchievementsUnlocked = new UNLOCKSTATE[(int)ACHIEVEMENTTYPE.ACHVMNT_NUMACHIEVEMENTS];
}
