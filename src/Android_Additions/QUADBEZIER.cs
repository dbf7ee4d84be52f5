/*
 * Evaluates a quadratic Bezier curve through control points fixed at construction, with t clamped
 * to 0..1. For example, t=0.5 gives 0.25*p0 + 0.5*p1 + 0.25*p2.
 */
using UnityEngine;

public class QUADBEZIER
{
	private Vector3 p0,p1,p2;
	
	private float T,TSqr;
	private float oneMinusT, oneMinusTT2, oneMinusTSqr;
	
	public QUADBEZIER( Vector3 _p0, Vector3 _p1, Vector3 _p2)
	{
		p0 = _p0;
		p1 = _p1;
		p2 = _p2;
	}
	
	public Vector3 GetPointAt( float t)
	{
		T = Mathf.Clamp01(t);
		TSqr = T*T;
		oneMinusT = 1.0f-T;
		oneMinusTT2 = 2.0f*oneMinusT*T;
		oneMinusTSqr = oneMinusT*oneMinusT;
		
		return new Vector3( oneMinusTSqr*p0.x + oneMinusTT2*p1.x + TSqr*p2.x,
							oneMinusTSqr*p0.y + oneMinusTT2*p1.y + TSqr*p2.y,
							oneMinusTSqr*p0.z + oneMinusTT2*p1.z + TSqr*p2.z);
	}
}
