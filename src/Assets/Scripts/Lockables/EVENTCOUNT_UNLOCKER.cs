/*
 * An unlock condition met once the supplied counter reaches or passes a fixed target.
 */
using UnityEngine;

public class EVENTCOUNT_UNLOCKER : UNLOCKER
{
	public delegate float COUNTER();
	
	public EVENTCOUNT_UNLOCKER( COUNTER counter, float target)
	{
		Counter = counter;
		Target = target;
	}
	public override bool IsSatisfied()
	{
		return Counter()>=Target;
	}
	
	private COUNTER Counter;
	private float Target;
}
