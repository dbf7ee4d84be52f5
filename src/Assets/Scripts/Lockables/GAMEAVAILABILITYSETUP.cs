/*
 * Records which games are playable. The static constructor flags each game listed in MobileGames,
 * whose initializer runs before the constructor body, so those six games are available and the
 * rest are not. Any difficulty inside the enum range, and levels 1 to 10, are always available.
 */
using UnityEngine;

public static class GAMEAVAILABILITYSETUP
{
	static GAMEAVAILABILITYSETUP()
	{
		Setup();
	}
	public static void Setup()
	{
		m_Games = new bool[(int)GAMETYPE.GAME_NUMGAMES];
		foreach( GAMETYPE gt in MobileGames)
			m_Games[(int)gt] = true;
	}
	public static bool IsAvailable( GAMETYPE gt)
	{
		return m_Games[(int)gt];
	}
	public static bool IsAvailable( DIFFICULTY diff)
	{
		return diff>=DIFFICULTY.EASY && diff<DIFFICULTY.NUM_DIFFICULTIES;
	}
	public static bool IsAvailable( int level)
	{
		return level>=1 && level<=10;
	}
	
	private static GAMETYPE[] MobileGames = new GAMETYPE[]
	{
		GAMETYPE.GAME_CLOWNINGAROUND,
		GAMETYPE.GAME_JUGGLING,
		GAMETYPE.GAME_PLATESPIN,
		GAMETYPE.GAME_KNIFETHROW,
		GAMETYPE.GAME_HIGHDIVE,
		GAMETYPE.GAME_TIGERTRAINING
	};
	private static bool[] m_Games;
}
