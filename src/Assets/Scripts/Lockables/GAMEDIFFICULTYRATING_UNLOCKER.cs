/*
 * Requires nStars on each available level 1 to 10 of one game and difficulty. Levels marked
 * unavailable always pass, and if the game or the difficulty is unavailable, every slot never
 * passes.
 */
using UnityEngine;

public class GAMEDIFFICULTYRATING_UNLOCKER : UNLOCKER
{
	public GAMEDIFFICULTYRATING_UNLOCKER( GAMETYPE gt, DIFFICULTY diff, int nStars)
	{
		bool bDiffAvail = GAMEAVAILABILITYSETUP.IsAvailable( diff);
		bool bGameAvail = GAMEAVAILABILITYSETUP.IsAvailable( gt);
		for( int i=1; i<=10; i++)
		{
			if( bDiffAvail && bGameAvail)
			{
				if( GAMEAVAILABILITYSETUP.IsAvailable( i))
					LevelLocks[i-1] = new LEVELRATING_UNLOCKER( gt, diff, i, nStars);
				else
					LevelLocks[i-1] = new ALWAYSOPEN_UNLOCKER();
			}
			else
				LevelLocks[i-1] = new NEVEROPEN_UNLOCKER();
		}
	}
	public override bool IsSatisfied()
	{
		foreach( UNLOCKER lock__ in LevelLocks)
		{
			if( !lock__.IsSatisfied())
				return false;
		}
		return true;
	}

	private UNLOCKER[] LevelLocks = new UNLOCKER[10];
}
