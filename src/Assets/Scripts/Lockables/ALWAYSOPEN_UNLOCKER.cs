/*
 * An unlock condition that is met from the start.
 */
using UnityEngine;

public class ALWAYSOPEN_UNLOCKER : UNLOCKER
{
	public override bool IsSatisfied()
	{
		return true;
	}
}
