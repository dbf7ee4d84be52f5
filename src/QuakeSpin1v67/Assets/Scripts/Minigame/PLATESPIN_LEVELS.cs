/*
 * Holds per-level tuning for the plate-spinning minigame, where each level has a stack position
 * and three-slot tables of seconds, canes and plate drag, alongside a scoring table.
 */
using UnityEngine;

[System.Serializable]
public class PLATESPINLEVEL
{
	public PLATESTACKPOS m_LevelStackPos;
	public int[] m_LevelNumSeconds = new int[3];
	public int[] m_LevelNumCanes = new int[3];
	public float[] m_LevelPlateDrag = new float[3];
}


[System.Serializable]
public class PLATESPIN_LEVELS : MonoBehaviour
{
	public PLATESPINLEVEL[] m_LevelLookUp;
	public SCORING[] m_Scoring = new SCORING[10];
	
	void Reset()
	{
		// Editor reset gives ten fresh level entries and a new ten-slot scoring array.
		m_LevelLookUp = new PLATESPINLEVEL[10];
		for ( int i=0; i<10; i++ )
		{
			m_LevelLookUp[i] = new PLATESPINLEVEL();
		}
		m_Scoring = new SCORING[10];
	}
}
