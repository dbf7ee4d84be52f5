/*
 * Component holding ten trapeze level entries and ten scoring slots; Reset fills the level table
 * with fresh entries and replaces m_Scoring with a new ten-slot array.
 */
using UnityEngine;


[System.Serializable]
public class TRAPEZE_LEVELS : MonoBehaviour
	{
	public int[] SecondsPerTrick = new int[3];
	
	public TRAPEZE_LEVEL[] m_LevelLookUp = new TRAPEZE_LEVEL[10];
	public SCORING[] m_Scoring = new SCORING[10];

	void Reset ()
		{
		m_LevelLookUp = new TRAPEZE_LEVEL[10];
		for (int i=0; i< 10; i++)
			m_LevelLookUp[i] = new TRAPEZE_LEVEL();

		m_Scoring = new SCORING[10];

		}
	}
