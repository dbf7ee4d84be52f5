/*
 * Serializable per-level settings holding three-entry arrays of dive counts, trick counts and
 * trick lists.
 */
using UnityEngine;

[System.Serializable]
public class HIGHDIVE_LEVEL
{
	public int[]		NumberDives		= new int[ 3 ];
	public int[]		NumberTricks	= new int[ 3 ];

	public TRICK_LIST[]	TrickDetails	= new TRICK_LIST[ 3 ];
}
