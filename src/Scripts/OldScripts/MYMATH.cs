/*
 * Static helpers for wrapped values and indices, text anchor offsets, 2D line intersection,
 * unclamped and allocation-free interpolation, quaternion axes and aiming a projectile under
 * gravity. The LerpNoNew overloads and Divide build their result in static scratch fields that
 * every call overwrites, then hand it back as a copy.
 */
using UnityEngine;

[System.Serializable]
public static class MYMATH {
	
	public static float MoveTowardsWrapped(float curr, float target, float wrap, float maxDelta) 
	{
		// A zero wrap leaves no range to repeat into, so zero is returned.
		if (wrap == 0.0f) return 0.0f;
		float currwrap = Mathf.Repeat(curr, wrap);
		float targetwrap = Mathf.Repeat(target, wrap);
		float distance = Mathf.Abs(targetwrap - currwrap);
		// If the direct gap is over half the range, the target is shifted by one wrap so
		// MoveTowards goes the short way round: wrap 360, curr 350, target 10 gives distance 340,
		// target 370, and a step of 5 gives 355.
		if (distance > wrap*0.5f)
		{
			if (targetwrap > currwrap) targetwrap -= wrap;
			else targetwrap += wrap;
		}
		return Mathf.Repeat(Mathf.MoveTowards(currwrap, targetwrap, maxDelta), wrap);
	}
	
	public static int MODneg(int val, int mod) 
	{
		// The C# remainder keeps the sign of val, so -1 % 5 is -1, and adding mod gives 4.
		int mo = val%mod;
		if (mo<0)
			mo+=mod;
		return mo;
	}
	
	public static void GetAnchorOffset(float width, float height, TextAnchor anchor, out float xOff, out float yOff)
	{
		// Left and Upper anchors keep zero; Center and Middle give half the width or height, Right
		// and Lower the full amount.
		xOff = 0.0f;
		yOff = 0.0f;
		switch (anchor)
		{
		case TextAnchor.UpperCenter:
		case TextAnchor.MiddleCenter:
		case TextAnchor.LowerCenter:
			xOff = width/2.0f;
			break;
		case TextAnchor.UpperRight:
		case TextAnchor.MiddleRight:
		case TextAnchor.LowerRight:
			xOff = width;
			break;
		}
		switch (anchor)
		{
		case TextAnchor.MiddleLeft:
		case TextAnchor.MiddleCenter:
		case TextAnchor.MiddleRight:
			yOff = height/2.0f;
			break;
		case TextAnchor.LowerLeft:
		case TextAnchor.LowerCenter:
		case TextAnchor.LowerRight:
			yOff = height;
			break;
		}
	}
	
	public static bool GetLineLine2D_Intersection(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out Vector2 point)
	{
		float A1 = a2.y-a1.y;
		float B1 = a2.x-a1.x;
		float B2 = b2.x-b1.x;
		float A2 = b2.y-b1.y;
		// Cross product of the two direction vectors; zero means the lines are parallel, and false
		// is returned with a zero point.
		float denominator = A2*B1-B2*A1;
		if (denominator != 0.0f)
		{
			float A1C1 = a1.y-b1.y;
			float A1C2 = a1.x-b1.x;
			// x1 is the parameter along line a, (b1-a1)×db / (da×db), not a coordinate; the lines
			// are infinite, so the point may lie outside either segment.
			float x1 = (B2*A1C1 - A2*A1C2)/denominator;
			point.x = a1.x + x1*B1;
			point.y = a1.y + x1*A1;
			return true;
		}
		point = Vector2.zero;
		return false;
	}
	
	public static Vector2 UnClampedLerp(Vector2 from, Vector2 to, float t)
	{
		// t outside 0..1 extrapolates: from 0, to 10, t 1.5 gives 15.
		Vector2 dif = to-from;
		return from + dif*t;
	}
	public static Vector3 UnClampedLerp(Vector3 from, Vector3 to, float t)
	{
		Vector3 dif = to-from;
		return from + dif*t;
	}
	public static float UnClampedLerp(float from, float to, float t)
	{
		float dif = to-from;
		return from + dif*t;
	}
	
	static Vector3 sVector3 = Vector3.zero;
	public static void LerpNoNew(Vector3 from, Vector3 to, float t, ref Vector3 value) 
	{
		sVector3.x = to.x - from.x;
		sVector3.y = to.y - from.y;
		sVector3.z = to.z - from.z;
		sVector3.x *= t;
		sVector3.y *= t;
		sVector3.z *= t;
		sVector3.x += from.x;
		sVector3.y += from.y;
		sVector3.z += from.z;
		value = sVector3;
	}
	
	static Quaternion sQuaternion1 = Quaternion.identity;
	static Quaternion sQuaternion2 = Quaternion.identity;
	public static void LerpNoNew(Quaternion from, Quaternion to, float t, ref Quaternion value) 
	{
		// Blends the four components linearly and then rescales the sum to unit length.
		float dif = 1.0f-t;
		sQuaternion1.x = from.x*dif;
		sQuaternion1.y = from.y*dif;
		sQuaternion1.z = from.z*dif;
		sQuaternion1.w = from.w*dif;
		sQuaternion2.x = to.x*t;
		sQuaternion2.y = to.y*t;
		sQuaternion2.z = to.z*t;
		sQuaternion2.w = to.w*t;
		sQuaternion1.x += sQuaternion2.x;
		sQuaternion1.y += sQuaternion2.y;
		sQuaternion1.z += sQuaternion2.z;
		sQuaternion1.w += sQuaternion2.w;
		float recipMag = sQuaternion1.x*sQuaternion1.x+sQuaternion1.y*sQuaternion1.y+sQuaternion1.z*sQuaternion1.z+sQuaternion1.w*sQuaternion1.w;
		// recipMag holds the squared length here; zero is left as is, and exactly one needs no
		// rescale.
		if (recipMag != 0.0f && recipMag != 1.0f) 
		{
			recipMag = 1.0f/Mathf.Sqrt(recipMag);
			sQuaternion1.x *= recipMag;
			sQuaternion1.y *= recipMag;
			sQuaternion1.z *= recipMag;
			sQuaternion1.w *= recipMag;
		}
		value = sQuaternion1;
	}
	
	static Vector2 sVector2 = Vector3.zero;
	public static Vector2 Divide(Vector2 left, Vector2 right) 
	{
		sVector2.x = left.x/right.x;
		sVector2.y = left.y/right.y;
		return sVector2;
	}
	
	public static void QuatGetAxii(Quaternion quat, ref Vector3 axis_x, ref Vector3 axis_y, ref Vector3 axis_z)
	{
		// Fills the rotated local X, Y and Z axes, the columns of the rotation matrix; the
		// diagonal uses 2w²-1, which equals 1-2y²-2z² only for a unit quaternion.
		float ww = 2.0f * quat.x;
		float xy = 2.0f * quat.y;
		float xz = 2.0f * quat.z;
		float xw = 2.0f * quat.w;
		float yy = xw * quat.w - 1.0f;
		axis_x.x = yy + ww * quat.x;
		axis_x.y = ww * quat.y + xw * quat.z;
		axis_x.z = ww * quat.z + xw * -quat.y;
		axis_y.x = xy * quat.x + xw * -quat.z;
		axis_y.y = yy + xy * quat.y;
		axis_y.z = xy * quat.z + xw * quat.x;
		axis_z.x = xz * quat.x + xw * quat.y;
		axis_z.y = xz * quat.y + xw * -quat.x;
		axis_z.z = yy + xz * quat.z;
	}
	
	public static int UnWrapNum(int val, int respectto, int size) 
	{
		// Shifts val by one size to within half a size of respectto: size 10, respectto 9, val 1
		// gives 11.
		if (Mathf.Abs(val - respectto) > size/2)
		{
			if (val<respectto) 
				return val + size;
			return val - size;
		}
		return val;
	}
	public static float UnWrapNum(float val, float respectto, float size) 
	{
		if (Mathf.Abs(val - respectto) > size/2.0f)
		{
			if (val<respectto) 
				return val + size;
			return val - size;
		}
		return val;
	}
	
	public static bool GetPhysicsAimTrajectory(Vector3 Start, Vector3 End, float initialSpeed, out Vector3 trajectory)
	{
		float angle = 0.0f;
		float heightDif = End.y-Start.y;
		// Flattening both points makes trajectory the unit ground direction and fDistance the
		// horizontal range.
		Start.y = End.y = 0.0f;
		trajectory = End-Start;
		float fDistance = (Start-End).magnitude;
		trajectory.x /= fDistance;
		trajectory.y /= fDistance;
		trajectory.z /= fDistance;
		
		// shorthand for the value of the gravity force on the y-axis
		float g = -Physics.gravity.y;
		
		float s = initialSpeed;
		
		// calculate the angle required to hit the target
		float root = s*s*s*s - g * (g * (fDistance*fDistance) + (2.0f * heightDif * (s*s)));
		
		if (root < 0.0f)
		{
		   angle = 0.0f;
			return false;
		}
		
		float rootsqr = Mathf.Sqrt(root);
		// Takes the flatter of the two solutions, arctan((s² - √root)/(g·d)), negated so the
		// rotation about the horizontal axis perpendicular to the direction tilts it upward; the
		// result stays a unit vector.
		angle = -Mathf.Atan((s*s - rootsqr)/(g*fDistance));
		trajectory = Quaternion.AngleAxis(57.29578f*angle, Vector3.Cross(Vector3.up, trajectory))*trajectory;
		return true;
	}
	
}
