/*
 * Actions fired when something unlocks. NO_UNLOCKEVENT does nothing, and the other variants post a
 * 4-second popup through POPUPMESSAGE for a difficulty, a level or an achievement.
 */
using UnityEngine;

public abstract class UNLOCKEVENT
{
	public abstract void DoUnlockMessage();
}
public class NO_UNLOCKEVENT : UNLOCKEVENT
{
	public override void DoUnlockMessage()
	{}
}
public class GAMEDIFF_UNLOCKEVENT : UNLOCKEVENT
{
	public GAMEDIFF_UNLOCKEVENT( GAMETYPE gt, DIFFICULTY diff)
	{
		Game = gt;
		Diff = diff;
	}
	public override void DoUnlockMessage()
	{
		// The popup title is the description of the lockable type, and the body joins the
		// difficulty and game names.
		POPUPMESSAGE.AddMessage( TYPELOOKUP.LocakbleTypeToDescription(LOCKABLEITEM.LOCKABLETYPE.LOCKABLE_DIFFICULTY),
								TYPELOOKUP.DifficultyString(Diff)+" mode for "+TYPELOOKUP.GameNameString(Game),
								Game, Diff, 4.0f);
	}
	
	private GAMETYPE Game;
	private DIFFICULTY Diff;
}
public class LEVEL_UNLOCKEVENT : UNLOCKEVENT
{
	public LEVEL_UNLOCKEVENT( GAMETYPE gt, DIFFICULTY diff, int lvl)
	{
		Game = gt;
		Diff = diff;
		Level = lvl;
	}
	public override void DoUnlockMessage()
	{
		// For level 3 the body begins "Level 3 unlocked for ", followed by the difficulty and game
		// names.
		POPUPMESSAGE.AddMessage( TYPELOOKUP.LocakbleTypeToDescription(LOCKABLEITEM.LOCKABLETYPE.LOCKABLE_LEVEL),
								"Level "+Level+" unlocked for "+TYPELOOKUP.DifficultyString(Diff)+" "+TYPELOOKUP.GameNameString(Game),
								Game, Diff, Level, 4.0f);
	}
	
	private GAMETYPE Game;
	private DIFFICULTY Diff;
	private int Level;
}
public class ACHIEVEMENT_UNLOCKEVENT : UNLOCKEVENT
{
	public ACHIEVEMENT_UNLOCKEVENT( ACHIEVEMENTTYPE achvmnt)
	{
		Achvmnt = achvmnt;
	}
	public override void DoUnlockMessage()
	{
	    // The achievement is registered with PERSISTANTCONTROL before the popup is queued.
	    PERSISTANTCONTROL.RegisterOpenFeintAchievement( Achvmnt);
		
		POPUPMESSAGE.AddMessage( TYPELOOKUP.LocakbleTypeToDescription(LOCKABLEITEM.LOCKABLETYPE.LOCKABLE_ACHIEVEMENT),
			   					TYPELOOKUP.AchievementToDescription(Achvmnt),
			   					Achvmnt, 4.0f);
	}
	
	private ACHIEVEMENTTYPE Achvmnt;
}
