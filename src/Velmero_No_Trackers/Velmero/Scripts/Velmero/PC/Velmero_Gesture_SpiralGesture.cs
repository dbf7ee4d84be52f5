/*
 * Recognises a clockwise outward spiral drawn around the point where the gesture started. Each
 * Update measures the pointer's angle clockwise from up around that start point and its squared
 * distance from it, and fails on any backward turn. It also keeps a 37-slot buffer of squared
 * radius per 10° sector, so re-entering a sector closer in than on the previous pass counts as
 * crossing the earlier line. OnEnd completes the gesture only if no failure occurred and at least
 * 400 degrees were turned, then leaves the detector FAILED.
 */
using UnityEngine;

[System.Serializable]
public class SPIRALGESTURE : GESTUREDETECTION {
	public enum STATE {
		START = 0,
		SPIRALLING = 1,
		FAILED = 2,
	}
	private STATE m_State;
	
	public Vector2 AngleVec;
	public Vector2 StartPos;
	/// <summary>
	/// Squared distance, 0.05², that the pointer must move from the start before turning is
	/// tracked.
	/// </summary>
	public float fStartDist2 = 0.0025f;
	
	public Vector2 currPos;
	public Vector2 currVec;
	public float currAngle;
	public float currUnWrapAngle;
	public float currRadiusSqr;
	public int currRadiiSqrIdx;
	public int currUnWrapRadiiSqrIdx;
		
	public Vector2 prevPos;
	public Vector2 prevVec;
	public float prevAngle;
	public float[] RadiiSqrRingBuff;
	public int prevRadiiSqrIdx;
	
	public float TotalAngleInrease;
	/// <summary>
	/// In degrees, so more than one full turn is required.
	/// </summary>
	public float fRequiredAngleIncrease = 400;
	
	public string failedcus;
	
	
	public SPIRALGESTURE() {
		m_ID = (int)GESTUREDETECTORID.GESTURE_SPIRAL;
		AngleVec = Vector2.up;
		RadiiSqrRingBuff = new float[37]; //36 plus one for the wrap around so we need one element that we dont get confused about
		for(int i = 0; i < 37; i++) {
			RadiiSqrRingBuff[i] = 0;
		}
		TotalAngleInrease = 0;
	}
	
	public override void Init() {
		StartPos = GESTURES.hnPosition;
		m_State = STATE.START;
		
		failedcus = "Init";
	}
	
	
	public override void Update() {
		currPos = GESTURES.hnPosition;
		currVec = currPos - StartPos;
		// Vector3.Angle only gives 0-180°, so points left of the start are mirrored to 180-360°.
		// This makes the angle run clockwise from up: a point right of the start is at 90, a point
		// left of it at 270.
		currAngle = Vector3.Angle(AngleVec, currVec);
		if(currVec.x < 0) {
			currAngle = 360 - currAngle;
		}
		currUnWrapAngle = MYMATH.UnWrapNum(currAngle, prevAngle, 360f);
		currRadiusSqr = currVec.sqrMagnitude;
		// Rounds to the nearest 10° sector: 14° gives 1 and 356° gives 36.
		currRadiiSqrIdx = Mathf.FloorToInt(currAngle/10f + 0.5f);
		currUnWrapRadiiSqrIdx = MYMATH.UnWrapNum(currRadiiSqrIdx, prevRadiiSqrIdx, 37);
		switch(m_State) {
		case STATE.START:
			if(currVec.sqrMagnitude > fStartDist2) {
				m_State = STATE.SPIRALLING;
			}
			break;
		case STATE.SPIRALLING:
			if(currUnWrapAngle < prevAngle) {
				failedcus = "Wrong Direction";
				m_State = STATE.FAILED;
			} else {
				TotalAngleInrease += currUnWrapAngle - prevAngle;
				// Entering a new sector where an earlier pass recorded a larger radius means the
				// stroke has come back inside itself.
				if(currUnWrapRadiiSqrIdx > prevRadiiSqrIdx && RadiiSqrRingBuff[currRadiiSqrIdx] > currRadiusSqr) {
					failedcus = "Line Collision";
					m_State = STATE.FAILED;
				}
			}
			break;
		case STATE.FAILED:
			break;
		}
		if(currUnWrapRadiiSqrIdx > prevRadiiSqrIdx) {
			// Sectors skipped over in one frame take the previous sector's radius, so later passes
			// still have a value to compare against.
			for(int i = (prevRadiiSqrIdx+1)%37; MYMATH.UnWrapNum(i, currRadiiSqrIdx, 37) < currRadiiSqrIdx; i = (i+1)%37) {
				RadiiSqrRingBuff[i] = RadiiSqrRingBuff[prevRadiiSqrIdx];
			}
			RadiiSqrRingBuff[currRadiiSqrIdx] = currRadiusSqr;
		}
		prevPos = currPos;
		prevVec = currVec;
		prevAngle = currAngle;
		prevRadiiSqrIdx = currRadiiSqrIdx;
	}
	
	
	public override void OnEnd() {
		Update();
		if(m_State != STATE.FAILED) {
			if(TotalAngleInrease >= fRequiredAngleIncrease) {
				failedcus = "Complete!";
				GestureComplete(false);
			} else {
				failedcus = "Not enough total rotation!";
			}
		}
		m_State = STATE.FAILED;
	}
	
	public override GESTUREDETECTION Instantiate() {
		return new SPIRALGESTURE();
	}
}
