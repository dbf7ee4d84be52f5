using UnityEngine;
using System;

[Serializable]
public class KNIFETHROWLEVEL
{
	/// <summary>
	/// Each of these arrays holds three entries, and the int arrays start zero-filled.
	/// </summary>
	public int[] m_LevelNumSeconds = new int[3];
	public int[] m_LevelNumKnives = new int[3];
	public int m_LevelNumBalloons;

	public int m_NumBoards;
	/// <summary>
	/// Both reference arrays start with three null slots that must be filled before use.
	/// </summary>
	public LOLLYPATTERNLIST[] m_LollyPatterns = new LOLLYPATTERNLIST[3];
	public BOARDMOTION[] m_LevelBoardMotion = new BOARDMOTION[3];
}

[Serializable]
public class LOLLIPOPPATTERN
{
	public LOLLYTYPE eLollyType;
	public int iWhichBoard;
	public float fWhenOut;
	public float fTimeOut;
	public float fAngle;
};

[Serializable]
public class BOARDPATTERN
{
	public SWINGARM m_SwingArm;
	public WHEEL m_Wheel;
}

[Serializable]
public class SWINGARM
{
	public float fAmplitude;
	public float fTimeDelta;

	/// <summary>
	/// As a private field without SerializeField, fTime is not saved by Unity, so Time is
	/// runtime-only state starting at zero.
	/// </summary>
	private float fTime;
	public float Time { get { return fTime; } set { fTime = value; } }
};

[Serializable]
public class WHEEL
{
	public enum TYPE
	{ 
		CLOCKWISE = 0,
		COUNTERCLOCKWISE,
		BIDIRECTIONAL
	};

	/// <summary>
	/// Defaults to CLOCKWISE, the zero value, unless set.
	/// </summary>
	public TYPE Type;
	public float fAngle;
	public float fTimeDelta;

	/// <summary>
	/// Like the swing arm's timer, this one is not serialized and starts at zero.
	/// </summary>
	private float fTime;
	public float Time { get { return fTime; } set { fTime = value; } }
};
