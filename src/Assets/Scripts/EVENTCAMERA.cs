/*
 * Tilts this object's local rotation from the filtered accelerometer each frame unless user input
 * is disabled. The reading is rotated so the calibration vector maps to (0,0,-1), then turned into
 * pitch and yaw angles. These are scaled by a sensitivity-driven amplitude, clamped, and
 * optionally mirrored.
 */
using UnityEngine;

public class EVENTCAMERA : MonoBehaviour
{
	public float xClamp = 12;
	public float yClamp = 18;
	private float AngleAmplitude = 50;
	
	private Quaternion Calibration = Quaternion.identity;
	
	private bool bCalibrationFlipX = false;

	public bool m_bDisableUserInput = false;

	void Update()
	{
		if( ! m_bDisableUserInput)
		{
			Calibration = Quaternion.FromToRotation(PERSISTANTCONTROL.TiltCalibration, new Vector3(0,0,-1));
			// Sensitivity 0 to 1 maps the amplitude from 32 to 106, so 0.5 gives 69.
			AngleAmplitude = Mathf.Lerp(32.0f,106.0f,PERSISTANTCONTROL.TiltSensitivity);
		
			Vector3 input = Calibration * PERSISTANTCONTROL.AccelerometerFiltered;
	
			float len = input.magnitude;
	
			// Near-zero readings keep the previous rotation, which also avoids dividing by zero
			// inside the arcsine.
			if (len > 0.01f)
			{
				float x = Mathf.Clamp(-Mathf.Asin(input.x / -len) * AngleAmplitude, -Mathf.Abs(xClamp), +Mathf.Abs(xClamp));
				float y = Mathf.Clamp(-Mathf.Atan2(input.y, -input.z) * AngleAmplitude, -Mathf.Abs(yClamp), +Mathf.Abs(yClamp));
				
				if (bCalibrationFlipX != PERSISTANTCONTROL.TiltInvertX)
				{
					y = -y;
				}
				
				if (PERSISTANTCONTROL.TiltInvertY)
				{
					x = -x;
				}
		
				transform.localRotation = Quaternion.Euler(x, y, 0);
			}
		}
	}
}
