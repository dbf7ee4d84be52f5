/*
 * Serializable trapeze level data: trick order flag and three-slot arrays of timings, swings,
 * trick counts and lists.
 */
using UnityEngine;

[System.Serializable]
public class TRAPEZE_LEVEL
	{
	public bool RandomiseTrickOrder;
	public int[] SecondsPerLevel = new int[3];
	public int[] SecondsPerBar = new int[3];
	public int[] SwingsPerBar = new int[3];
	public int[] NumberTricks = new int[3];
	public TRICK_LIST[] TrickDetails = new TRICK_LIST[3];

	
	}
