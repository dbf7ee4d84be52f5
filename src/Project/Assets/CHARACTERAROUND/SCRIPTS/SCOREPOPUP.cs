/*
 * Shows a floating score or text popup for the GUI camera. SetOrigin must be called before Start.
 * Start projects that world point onto a plane 0.55 units ahead of the GUI camera, clamps it
 * inside screen margins and puts the parent there, facing along the view ray. Update then raises
 * and enlarges the popup over RaiseTime, fades it over FadeTime and destroys it once both have
 * finished.
 */
using UnityEngine;

public class SCOREPOPUP : MonoBehaviour {
	
	public Vector3 RaiseDist = new Vector3(0, 0.75f, 0);
	public Vector3 ScaleFact = new Vector3(2, 2, 2);
	public float RaiseTime = 0.75f;
	public float FadeTime = 0.75f;
	
	Vector3 m_vWorldPosition = Vector3.zero;
	
	Vector3 m_vStartPos = Vector3.zero;
	Vector3 m_vStartScale = Vector3.zero;
	
	Vector3 m_vCurrentPos = Vector3.zero;
	Vector3 m_vCurrentScale = Vector3.zero;
	Color m_cCurrCol = Color.clear;
	
	float m_fRaiseTimer = 0;
	float m_fFadeTimer = 0;
	
	// Use this for initialization
	void Start () {
		// The plane's normal is fixed to world +Z and is not the camera's forward direction.
		Plane ParrallelPlane = new Plane(new Vector3(0, 0, 1), FRONTENDCONTROLLER.GUICamera.transform.position + FRONTENDCONTROLLER.GUICamera.transform.forward*0.55f);
		Ray ZRay = FRONTENDCONTROLLER.GUICamera.ScreenPointToRay(FRONTENDCONTROLLER.GUICamera.WorldToScreenPoint(m_vWorldPosition));
		float LayerDistance = 0;
		ParrallelPlane.Raycast(ZRay, out LayerDistance);
		
		m_vStartPos = ZRay.origin + ZRay.direction * LayerDistance;
		
		Vector3 ClampScreenPos = FRONTENDCONTROLLER.GUICamera.WorldToScreenPoint(m_vStartPos);
		// Keeps the popup 40 pixels from the left and bottom edges and 60 from the right and top.
		// For example, x 780 on an 800-wide screen becomes 740.
		if(ClampScreenPos.x < 40) ClampScreenPos.x = 40;
		if(ClampScreenPos.x > (Screen.width - 60)) ClampScreenPos.x = Screen.width - 60;
		if(ClampScreenPos.y < 40) ClampScreenPos.y = 40;
		if(ClampScreenPos.y > (Screen.height - 60)) ClampScreenPos.y = Screen.height - 60;
		
		transform.parent.position = FRONTENDCONTROLLER.GUICamera.ScreenToWorldPoint(ClampScreenPos);
		transform.parent.rotation = Quaternion.LookRotation(ZRay.direction, Vector3.up);

		transform.rotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
		
		// Once the parent is placed, the popup moves in local space from the parent's origin.
		m_vStartPos = Vector3.zero;
		m_vStartScale = Vector3.one * 0.5f;
		
		m_fRaiseTimer = 0;
		m_fFadeTimer = 0;
		
		m_cCurrCol = renderer.material.color;
		m_vCurrentPos = m_vStartPos;
		m_vCurrentScale = m_vStartScale;
		transform.localPosition = m_vCurrentPos;
		transform.localScale = m_vCurrentScale;
	}
	
	// Update is called once per frame
	void Update () {
		m_vCurrentPos = m_vStartPos + RaiseDist * Mathf.Clamp01(m_fRaiseTimer/RaiseTime);
		transform.localPosition = m_vCurrentPos;
		
		m_vCurrentScale = m_vStartScale + ScaleFact * Mathf.Clamp01(m_fRaiseTimer/RaiseTime);
		transform.localScale = m_vCurrentScale;
	
		float FadeAmt = Mathf.Clamp01(m_fFadeTimer/FadeTime);
		// Fades quadratically. At half of FadeTime, FadeAmt is 0.5 and alpha is 0.75.
		m_cCurrCol.a = 1 - FadeAmt*FadeAmt;
		renderer.material.color = m_cCurrCol;
		
		// The timers advance after this check, so the last frame is drawn at full rise and zero
		// alpha before the popup is destroyed.
		if(m_fRaiseTimer >= RaiseTime && m_fFadeTimer >= FadeTime)
		{
			Destroy(gameObject);
		}
		
		m_fRaiseTimer += Time.deltaTime;
		m_fFadeTimer += Time.deltaTime;
	}
	
	public void SetScore(uint score) {
		GetComponent<TextMesh>().text = score.ToString();
	}
	
	public void SetText(string text) {
		GetComponent<TextMesh>().text = text;
	}
	
	public void SetOrigin(Vector3 origin) {
		m_vWorldPosition = origin;
	}
}
