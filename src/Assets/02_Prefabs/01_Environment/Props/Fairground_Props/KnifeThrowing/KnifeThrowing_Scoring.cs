/*
 * Serializable data for knife-throwing levels: point values, level entries and scoring grids,
 * where each SCORING holds three INT3 rows of three ints. Reset, Unity's component reset hook,
 * rebuilds ten default level objects.
 */
using UnityEngine;

[System.Serializable]
public class INT3
{
	public int[] val = new int[3];
}

// LEVEL RELATED SCORING
[System.Serializable]
public class SCORING
{
	public INT3[] scores = new INT3[3];
}

[System.Serializable]
public class KNIFETHROW_LEVELS : MonoBehaviour
{
	public KNIFETHROWLEVEL[] m_LevelLookUp = null;
	public int PointsPerBalloon = 100;
	public int PointsPerBonus = 100;
	public int PointsPerSecondRemain = 100;
	public SCORING[] m_Scoring = new SCORING[10];

	void Reset ()
	{
		m_LevelLookUp = new KNIFETHROWLEVEL[10];
		for (int i=0; i<10; ++i)
		{
			m_LevelLookUp[i] = new KNIFETHROWLEVEL();
		}

		// Reset the scoring array
		m_Scoring = new SCORING[10];
	}
}
