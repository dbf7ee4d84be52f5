/*
 * Holds the tiger-training level configuration: ten levels, each with per-difficulty arrays of
 * length three. Reset rebuilds the level array with fresh entries and a new scoring array.
 */
using UnityEngine;

[System.Serializable]
public class TIGERTRAINING_LEVELS : MonoBehaviour
{
	public TIGERTRAINING_LEVEL[] m_LevelLookUp = new TIGERTRAINING_LEVEL[10];
    public int[] SecondsPerHungerBar = new int[3];
    public SCORING[] m_Scoring = new SCORING[10];

    public void Reset()
    {
        m_LevelLookUp = new TIGERTRAINING_LEVEL[10];
        for (int i = 0; i < 10; ++i)
        {
            m_LevelLookUp[i] = new TIGERTRAINING_LEVEL();
        }

        m_Scoring = new SCORING[10];
    }
}

[System.Serializable]
public class TIGERTRAINING_LEVEL
{
    /// <summary>
    /// Each array is indexed by (int)DIFFICULTY, for example SecondsPerLevel[(int)DIFFICULTY.EASY].
    /// </summary>
    public int[] SecondsPerLevel = new int[3];
    public int[] NumberTigers = new int[3];
    public int[] NumberTricks = new int[3];

    public TRICK_LIST[] TrickDetails = new TRICK_LIST[3];
}
