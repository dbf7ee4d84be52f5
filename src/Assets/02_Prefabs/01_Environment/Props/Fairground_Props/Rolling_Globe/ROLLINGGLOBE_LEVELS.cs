using UnityEngine;

// NOTE: INT3 and SCORING are defined and used in KNIFETHROWING
// BONUS POINTS ARE NOT USED

[System.Serializable]
public class ROLLINGGLOBE_LEVEL
{
	public int[] SecondsPerLevel = new int[3];
	public int[] NumberBalances = new int[3];
	public int[] NumberTricks = new int[3];
	public TRICK_LIST[] TrickDetails = new TRICK_LIST[3];
}

[System.Serializable]
public class ROLLINGGLOBE_LEVELS : MonoBehaviour
{
	public int[] SecondsPerTrick = new int[3];

	public ROLLINGGLOBE_LEVEL[] m_LevelLookUp = new ROLLINGGLOBE_LEVEL[10];
	public SCORING[] m_Scoring = new SCORING[10];

	public void Reset()
	{
		m_LevelLookUp = new ROLLINGGLOBE_LEVEL[10];
		for (int i = 0; i < 10; ++i)
		{
			m_LevelLookUp[i] = new ROLLINGGLOBE_LEVEL();
		}

		// Reset the scoring array
		m_Scoring = new SCORING[10];
	}
}
