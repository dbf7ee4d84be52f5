/*
 * An unlock condition met when the best stored result for one game, difficulty and level has a
 * nonzero score and a rating of at least the given star count's rating at that difficulty.
 */
using UnityEngine;

public class LEVELRATING_UNLOCKER : UNLOCKER
{
	public LEVELRATING_UNLOCKER( GAMETYPE gt, DIFFICULTY diff, int level, int nStars)
	{
		Game = gt;
		Diff = diff;
		Level = level;
		Stars = nStars;
	}
	public override bool IsSatisfied()
	{
		GAMERESULT res = LADATABASE.AllocGameResult( Game);
		res.Difficulty = Diff;
		res.Level = Level;
		PERSISTANTCONTROL.GetHighestGameScore( res);
		return res.TotalScore>0 && res.Rating>=PERSISTANTCONTROL.GetStarredRating( Diff, Stars);
	}
	
	private GAMETYPE Game;
	private DIFFICULTY Diff;
	private int Level;
	private int Stars;
}
