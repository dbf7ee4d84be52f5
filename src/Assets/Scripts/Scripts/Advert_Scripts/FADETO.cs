/*
 * After Run, pulses the renderer colour from the start colour to the peak over the fade-in time
 * and back over the fade-out time. Meanwhile it scales from the original scale toward a uniform
 * m_fScaleValue over m_fScaleTime. When the fade-out ends it restores the original scale and
 * stops.
 */
using UnityEngine;

public class FADETO : MonoBehaviour {

	bool m_bActivated = false;
	float m_fStartTime = 0.0f;

	public float m_fFadeInTime = 0.1f;
	public Color m_cStartColor = new Color(1,1,1,0);
	public Color m_cPeakColor = Color.red;
	public float m_fFadeOutTime = 0.5f;

	public float m_fScaleValue = 3.0f;
	public float m_fScaleTime = 1.0f;

	Vector3 m_OriginalScale = Vector3.one;
	Vector3 m_NewScale = Vector3.one;

	// Use this for initialization
	void Awake () {
		// Captured in Awake so later Run calls always scale from the object's authored size.
		m_OriginalScale = transform.localScale;
	}

	public void Run(){
		m_fStartTime = Time.time;
		m_bActivated = true;
		m_NewScale = new Vector3(m_fScaleValue, m_fScaleValue, m_fScaleValue);
	}
	
	// Update is called once per frame
	void Update () {
	
		if(m_bActivated)
		{
			float mtime = Time.time - m_fStartTime;

			Color c;
			Vector3 s = Vector3.one;

			MYMATH.LerpNoNew(m_OriginalScale, m_NewScale, mtime/m_fScaleTime, ref s);

			if(mtime <=m_fFadeInTime)
			{
				float t = (mtime/m_fFadeInTime);
				c = Color.Lerp(m_cStartColor, m_cPeakColor, t);
			}
			else
			{
				// With a fade-in of 0.1 and a fade-out of 0.5, at 0.35 s t = 0.5, halfway back to
				// the start colour.
				float t = (mtime-m_fFadeInTime)/m_fFadeOutTime;
				c = Color.Lerp(m_cPeakColor, m_cStartColor, t);

				if(t >= 1.0f)
				{
					m_bActivated = false;
					s = m_OriginalScale;
				}
			}
			transform.renderer.material.color = c;
			transform.localScale = s;
		}

	}
}
