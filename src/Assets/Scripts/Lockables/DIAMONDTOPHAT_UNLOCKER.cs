/*
 * Reports satisfied once every other currently reachable achievement is unlocked, and reports
 * unsatisfied when no unlock data exists.
 */
using UnityEngine;

public class DIAMONDTOPHAT_UNLOCKER : UNLOCKER
{
	public override bool IsSatisfied()
	{
		UNLOCKDATA unlockData = PERSISTANTCONTROL.GetCurrentUnlockData();
		
		if( unlockData!=null)
		{
			for( ACHIEVEMENTTYPE achvmnt=ACHIEVEMENTTYPE.GAMECOMPLETE_EASY_PLATESPIN; achvmnt<ACHIEVEMENTTYPE.ACHVMNT_NUMACHIEVEMENTS; achvmnt++)
			{
				// An achievement tied to no game (GAME_INVALID) or no difficulty
				// (NUM_DIFFICULTIES) counts as available on that axis. Otherwise
				// GAMEAVAILABILITYSETUP decides, so unavailable content does not block the unlock.
				bool bAvailable = (TYPELOOKUP.AchievementToGameType(achvmnt)==GAMETYPE.GAME_INVALID);
				if( !bAvailable)
					bAvailable = GAMEAVAILABILITYSETUP.IsAvailable( TYPELOOKUP.AchievementToGameType(achvmnt));
				
				bool bDifficultyAvail = (TYPELOOKUP.AchievementToDifficultyType(achvmnt)==DIFFICULTY.NUM_DIFFICULTIES);
				if( !bDifficultyAvail)
					bDifficultyAvail = GAMEAVAILABILITYSETUP.IsAvailable( TYPELOOKUP.AchievementToDifficultyType(achvmnt));
				
				// DIAMOND_TOP_HAT is skipped so this achievement does not wait on itself.
				if( (bAvailable && bDifficultyAvail) && achvmnt!=ACHIEVEMENTTYPE.DIAMOND_TOP_HAT && !unlockData[achvmnt].IsUnlocked()) 
					return false;
			}
			return true;
		}
		return false;
	}
}
