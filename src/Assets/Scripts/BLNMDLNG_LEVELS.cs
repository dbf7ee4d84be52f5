/*
 * Serializable per-level tuning data edited in the inspector. It holds ten level entries. Each
 * entry has three-element arrays of balloon, stretch, blow and stage counts, plus three lists of
 * stage details, each naming a required gesture and its score.
 */
using UnityEngine;
using System;

[System.Serializable]
public class BLNMDLNG_LEVEL
{
	public int[]		NumBalloons = new int[3];
	public int[]		NumStretches= new int[3];
	public int[]		NumBlows= new int[3];
	public int[]		NumStages= new int[3];
	
	public STAGE_LIST[]	StageDetails = new STAGE_LIST[3];
}

[System.Serializable]
public class STAGE_DETAIL
{
	public TRICKGESTURE		RequiredMovement;
	public int				ScoreOnSuccess;
}
[System.Serializable]
public class STAGE_LIST
{
	public STAGE_DETAIL[] Details = new STAGE_DETAIL[0];
}

[System.Serializable]
public class BLNMDLNG_LEVELS : MonoBehaviour
{
	public int[]	SecondsPerTrick = new int[3];
	
	public BLNMDLNG_LEVEL[] m_LevelLookUp = new BLNMDLNG_LEVEL[10];
	public SCORING[]		m_Scoring = new SCORING[ 10 ];
	
	
	/// <summary>
	/// Unity calls Reset when the component is added or reset. It refills all ten level entries
	/// with new objects, while m_Scoring gets ten empty slots.
	/// </summary>
	void Reset( )
	{
		m_LevelLookUp = new BLNMDLNG_LEVEL[10];
		for( int i = 0; i < 10; ++i )
		{
			m_LevelLookUp[i] = new BLNMDLNG_LEVEL();
		}
		
		m_Scoring = new SCORING[10];
		
	}
}
