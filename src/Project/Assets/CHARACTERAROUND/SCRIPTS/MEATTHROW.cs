/*
 * Moves thrown meat along a quadratic Bezier and blends its rotation between two rotations. Setup
 * must run before the first Update. At EndTime seconds it shows the tiger's meat and destroys
 * itself.
 */
using UnityEngine;

public class MEATTHROW : MonoBehaviour {
	
	private float	m_fMeatFlyTime = 0;
	private float	m_fMeatAirTime = 0;
	
	private Quaternion m_qStartRot;
	private Quaternion m_qEndRot;
	
	private QUADBEZIER Bezier;

	TIGER m_Tiger;
	
	public void Setup(float CurrentTime, float EndTime, Vector3 BezP0, Vector3 BezP1, Vector3 BezP2, Quaternion StartRot, Quaternion EndRot, TIGER Tiger) {
		m_fMeatFlyTime = CurrentTime;
		m_fMeatAirTime = EndTime;
		Bezier = new QUADBEZIER(BezP0,BezP1,BezP2);
		m_qStartRot = StartRot;
		m_qEndRot = EndRot;
		m_Tiger = Tiger;
	}
	
	// Update is called once per frame
	void Update () {
		
		// Progress starts from CurrentTime. For example, Setup(0.25, 1, ...) starts a quarter of
		// the way along the curve.
		float NormAirTime = (m_fMeatFlyTime / m_fMeatAirTime);
		transform.position = Bezier.GetPointAt(NormAirTime);
		transform.rotation = Quaternion.Lerp(m_qStartRot, m_qEndRot, NormAirTime);
		if(m_fMeatFlyTime >= m_fMeatAirTime) {
			m_Tiger.SetMeatVisible(true);
			Destroy(gameObject);
		}
		m_fMeatFlyTime += Time.deltaTime;
	}
}
