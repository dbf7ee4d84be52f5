/*
 * Requires a rating of nStars on levels 1 to 10 of every difficulty of one game, by combining one
 * LEVELRATING_UNLOCKER per difficulty and level.
 */
using UnityEngine;

public class GAMECOMPLETERATING_UNLOCKER : UNLOCKER
{	
	public GAMECOMPLETERATING_UNLOCKER( GAMETYPE gt, int nStars)
	{
		for( DIFFICULTY diff=DIFFICULTY.EASY; diff<DIFFICULTY.NUM_DIFFICULTIES; diff++)
		{
		    for( int level=1; level<11; level++)
		    {
		         // Level 1 goes to column 0 and level 10 to column 9. The array already exists
		         // here because field initializers run before the constructor body.
		         LevelLocks[(int)diff,level-1] = new LEVELRATING_UNLOCKER( gt, diff, level, nStars);   
		    }
		}
	}
	public override bool IsSatisfied()
	{
		foreach( LEVELRATING_UNLOCKER lock__ in LevelLocks)
		{
			if( !lock__.IsSatisfied())
				return false;
		}
		return true;
	}
	
	private LEVELRATING_UNLOCKER[,] LevelLocks = new LEVELRATING_UNLOCKER[(int)DIFFICULTY.NUM_DIFFICULTIES,10];
}
