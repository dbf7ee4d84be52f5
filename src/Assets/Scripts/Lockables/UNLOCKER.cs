/*
 * A base unlock condition; subclasses test it and are serialisable by default.
 */
using UnityEngine;

public abstract class UNLOCKER
{
	public abstract bool IsSatisfied();
	public virtual bool IsSerialisable()
	{
		return true;
	}
}
