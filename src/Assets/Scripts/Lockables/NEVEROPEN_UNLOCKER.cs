/*
 * An unlock condition that can never be met.
 */
using UnityEngine;

public class NEVEROPEN_UNLOCKER : UNLOCKER
{
	public override bool IsSatisfied()
	{
		return false;
	}
}
