/*
 * Serializable teeter level data: three-slot arrays of seconds, trick counts and trick lists.
 */
using UnityEngine;

[System.Serializable]
public class TEETER_LEVEL
	{
	public int[] SecondsPerLevel = new int[3];
	public int[] NumberTricks = new int[3];
	public TRICK_LIST[] TrickDetails = new TRICK_LIST[3];

	}
