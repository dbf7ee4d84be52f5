/*
 * Maps game types, difficulties, levels and achievement types to numeric leaderboard and
 * achievement ids. Setup fills the start-id and achievement tables, then raises bIsSetup. Until
 * that flag is set, GetLeaderboardID computes nothing and returns "-1". GetAchievementID reports
 * -1 for any key it lacks. Leaderboard ids are derived by arithmetic from a per-game base rather
 * than looked up, and the total-score board id is the value Setup stores.
 */
using UnityEngine;
using System.Collections.Generic;

public static class OPENFEINTIDS
{
	/// <summary>
	/// Base id for each game. GetLeaderboardID offsets from it, so asking for a game type not added
	/// here makes that lookup throw KeyNotFoundException.
	/// </summary>
	static Dictionary<GAMETYPE,long> m_StartIdLookup = new Dictionary<GAMETYPE,long>();
	static Dictionary<DIFFICULTY, Dictionary<GAMETYPE, Dictionary<int, long>>> m_LeaderboardIDLookup = new Dictionary<
		DIFFICULTY,
		Dictionary<GAMETYPE, Dictionary<int, long>>
		>();

	/// <summary>
	/// Fixed achievement ids keyed by achievement type, read only through GetAchievementID.
	/// </summary>
	static Dictionary<ACHIEVEMENTTYPE, int> m_AchievementIDLookup = new Dictionary<ACHIEVEMENTTYPE, int>();

	/// <summary>
	/// Must run before any leaderboard id is requested. A second call would throw
	/// ArgumentException, because Dictionary.Add rejects keys that are already present.
	/// </summary>
	public static void Setup()
	{
		m_StartIdLookup.Add(GAMETYPE.GAME_KNIFETHROW, 957936);
		m_StartIdLookup.Add(GAMETYPE.GAME_PLATESPIN, 958236);
		m_StartIdLookup.Add(GAMETYPE.GAME_HIGHDIVE, 958566);
		m_StartIdLookup.Add(GAMETYPE.GAME_JUGGLING, 958886);
		m_StartIdLookup.Add(GAMETYPE.GAME_CLOWNINGAROUND, 959186);
		m_StartIdLookup.Add(GAMETYPE.GAME_TIGERTRAINING, 959486);
		
		//total score
		TotalScoreLeaderboard = 0;
		
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.CIRUCS_APPRENTICE_25K, 1355682);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.CIRUCS_JUNIOR_250K, 1355692);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.CIRUCS_SENIOR_500K, 1355702);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.CIRUCS_MASTER_1M, 1355712);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.CIRUCS_LEGEND_5M, 1355722);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.MINUTES_100, 1355732);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.MINUTES_250, 1355742);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.MINUTES_500, 1355752);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.MINUTES_1000, 1355762);
		
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PIESTHROWN_50, 1355772);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PIESTHROWN_100, 1355782);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PIESTHROWN_250, 1355792);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PIESTHROWN_500, 1355802);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PIESTHROWN_1000, 1355812);
		
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.CLOWNSHIT_50, 1355822);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.CLOWNSHIT_100, 1355832);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.CLOWNSHIT_250, 1355842);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.CLOWNSHIT_500, 1355852);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.CLOWNSHIT_1000, 1355862);
		
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PERFECTDIVES_50, 1355872);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PERFECTDIVES_100, 1355882);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PERFECTDIVES_250, 1355892);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PERFECTDIVES_500, 1355902);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PERFECTDIVES_1000, 1355912);
		
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.JUGGLINGTRICKS_50, 1355922);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.JUGGLINGTRICKS_100, 1355942);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.JUGGLINGTRICKS_250, 1355952);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.JUGGLINGTRICKS_500, 1355962);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.JUGGLINGTRICKS_1000, 1355972);
		
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.TIGERTRICKS_50, 1356002);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.TIGERTRICKS_100, 1356022);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.TIGERTRICKS_250, 1356042);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.TIGERTRICKS_500, 1356062);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.TIGERTRICKS_1000, 1356072);
		
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.TIGERFEEDS_50, 1356082);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.TIGERFEEDS_100, 1356092);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.TIGERFEEDS_250, 1356102);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.TIGERFEEDS_500, 1356132);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.TIGERFEEDS_1000, 1356152);
		
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.TIGERSBORED_10, 1356172);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.TIGERSBORED_25, 1356192);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.TIGERSBORED_50, 1356212);
		
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PLATESSMASHED_10, 1356222);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PLATESSMASHED_25, 1356232);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PLATESSMASHED_50, 1356312);
		
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PLATESPINTIME_10, 1356322);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PLATESPINTIME_30, 1356332);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PLATESPINTIME_60, 1356342);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PLATESPINTIME_90, 1356352);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.PLATESPINTIME_120, 1356362);
		
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.KNIVESTHROWN_50, 1356372);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.KNIVESTHROWN_100, 1356382);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.KNIVESTHROWN_250, 1356402);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.KNIVESTHROWN_500, 1356412);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.KNIVESTHROWN_1000, 1356432);
		
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.BALLOONSBURST_50, 1356452);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.BALLOONSBURST_100, 1356472);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.BALLOONSBURST_250, 1356502);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.BALLOONSBURST_500, 1356512);
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.BALLOONSBURST_1000, 1356522);
		
		m_AchievementIDLookup.Add(ACHIEVEMENTTYPE.DIAMOND_TOP_HAT, 1356532);
		
		// Set last, so GetLeaderboardID only proceeds once both tables are filled.
		bIsSetup = true;
	}
	
	/// <summary>
	/// Builds the id as base + 100 × the difficulty's enum value + 10 × level, plus per-game
	/// corrections. For example, knife throw at a difficulty whose value is 1 and level 2 gives
	/// 957936 + 100 + 20 = 958056. Returns "-1" with an error log if Setup has not run.
	/// </summary>
	public static string GetLeaderboardID(GAMETYPE type, DIFFICULTY difficulty, int level)
	{
		
		long id = -1;
		if(bIsSetup)
		{
		
			id = m_StartIdLookup[type];
			id = id + 100*((int) difficulty);
			id = id + 10*level;
			
			// Tiger training moves later boards up one slot of 10: medium from level 2 on, and
			// every hard level.
			if(type == GAMETYPE.GAME_TIGERTRAINING)
			{
				if(difficulty == DIFFICULTY.MEDIUM && level >=2)
				{
					id = id +10;
				}
				if(difficulty == DIFFICULTY.HARD)
				{
					id = id +10;
				}
			}
			
			// High dive moves medium up by 10 from level 3 and by 20 from level 5, and every hard
			// level by 20.
			if(type == GAMETYPE.GAME_HIGHDIVE)
			{
				if(difficulty == DIFFICULTY.MEDIUM)
				{
					if(level >= 3)
					{
						id = id +10;
					}
					if(level >= 5)
					{
						id = id +10;
					}
				}
				
				if(difficulty == DIFFICULTY.HARD)
				{
					id = id +20;
				}
			}
		}
		else
		{
			Debug.LogError("Needs Setup called before accessing ids");
		}
		return id.ToString();
	}
	
	static long TotalScoreLeaderboard = 0;
	/// <summary>
	/// Returns "0", because Setup sets the stored value to zero.
	/// </summary>
	public static string GetTotalScoreLeaderboardID()
	{
		return TotalScoreLeaderboard.ToString();
	}
	
	/// <summary>
	/// Raised only at the end of Setup and read by GetLeaderboardID.
	/// </summary>
	static bool bIsSetup = false;
	
	/// <summary>
	/// Checks ContainsKey first, so an unknown type yields -1 instead of throwing.
	/// </summary>
	public static int GetAchievementID(ACHIEVEMENTTYPE id)
	{
		if(m_AchievementIDLookup.ContainsKey(id))
		{
			return m_AchievementIDLookup[id];
		}
		
		return -1;
	}
}
