/*
 * Inspector-edited tuning data for the high dive: scores for jump and entry, three jump region
 * lengths and trick times, and ten level and scoring entries.
 */
using UnityEngine;

[System.Serializable]
public class HIGHDIVE_LEVELS : MonoBehaviour {
    public int PointsForJump = 100;
    public int PointsForEntry = 100;
    public float[] JumpRegionLength = new float[3];
    public int[] SecondsPerTrick = new int[3];
    public HIGHDIVE_LEVEL[] m_LevelLookUp = new HIGHDIVE_LEVEL[10];
    public SCORING[] m_Scoring = new SCORING[10];
	
    /// <summary>
    /// When Unity resets the component, all ten level slots get new objects and the scoring array
    /// is reallocated.
    /// </summary>
    void Reset() {
        m_LevelLookUp = new HIGHDIVE_LEVEL[10];
        for (int i = 0; i < 10;i++) {
            m_LevelLookUp[i] = new HIGHDIVE_LEVEL();
        }

        m_Scoring = new SCORING[10];

    }
}
