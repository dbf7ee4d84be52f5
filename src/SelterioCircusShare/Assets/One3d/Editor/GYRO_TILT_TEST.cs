/*
 * Turns PERSISTANTCONTROL's filtered accelerometer reading into this object's local rotation every
 * frame: the reading is first rotated so the stored calibration vector lands on (0,0,-1), then
 * converted to two angles that are scaled by sensitivity, clamped and optionally inverted.
 */
using UnityEngine;

public class GYRO_TILT_TEST : MonoBehaviour {
	private bool bCalibrationFlipX = false;
	public float xClamp = 45;
	public float yClamp = 45;
	private float AngleAmplitude = 50;
	private Quaternion Calibration = Quaternion.identity;
	
	// Use this for initialization
	void Start () {
		AngleAmplitude = Mathf.Lerp(32, 106, PERSISTANTCONTROL.TiltSensitivity);
		PERSISTANTCONTROL.m_InGameNow = true;
	}
	
	// Update is called once per frame
	void Update () {
		Calibration = Quaternion.FromToRotation(PERSISTANTCONTROL.TiltCalibration, new Vector3(0, 0, -1));
		// Lerp clamps sensitivity to 0..1, giving 32 to 106; for example, 0.5 gives 69.
		AngleAmplitude = Mathf.Lerp(32, 106, PERSISTANTCONTROL.TiltSensitivity);
		Vector3 fixedTilt = Calibration * PERSISTANTCONTROL.AccelerometerFiltered;
		float fDen = fixedTilt.magnitude;

		if (fDen > 0.01f)  // enough gravity to look at?
		{
			float fRotY = Mathf.Clamp(-(Mathf.Asin(fixedTilt.x/-fDen))*AngleAmplitude, -Mathf.Abs(xClamp), Mathf.Abs(xClamp));
			float fRotX = Mathf.Clamp(-(Mathf.Atan2(fixedTilt.y, -fixedTilt.z))*AngleAmplitude, -Mathf.Abs(yClamp), Mathf.Abs(yClamp));
			
			if (bCalibrationFlipX != PERSISTANTCONTROL.TiltInvertX)
				fRotX = -fRotX;
			
			if (PERSISTANTCONTROL.TiltInvertY)
				fRotY = -fRotY;
			
			// fRotY, from sideways tilt, drives the X axis; fRotX drives Y.
			transform.localRotation = Quaternion.Euler(fRotY, fRotX, 0);
			
		}
	
	}
}
