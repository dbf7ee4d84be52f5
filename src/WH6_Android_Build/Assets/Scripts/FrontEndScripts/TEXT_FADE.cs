/*
 * Crossfades text between the TextMesh children of this object. Each SetText call writes the new
 * string into the next mesh in turn. Update then raises that mesh's alpha from 0 to 1 over the
 * fade time while lowering the previously used mesh by the same amount.
 */
using UnityEngine;

public class TEXT_FADE : MonoBehaviour
{
	TextMesh[] m_TextMeshes;
	
	int m_CurrentTextMesh;
	int m_PreviousTextMesh;
	
	float m_fFadeInTime;
	float m_fCurrentTime;
	
	// Use this for initialization
	void Start ()
	{
		m_TextMeshes = transform.GetComponentsInChildren<TextMesh>();
		
		// Start assumes at least two TextMesh children, and both begin empty and fully
		// transparent.
		m_TextMeshes[0].text = string.Empty;
		m_TextMeshes[1].text = string.Empty;
		
		m_TextMeshes[0].renderer.material.color = new Color(1.0f,1.0f,1.0f,0.0f);
		m_TextMeshes[1].renderer.material.color = new Color(1.0f,1.0f,1.0f,0.0f);
	}
	
	
	public void SetText(string text, float fadeInTime)
	{
		m_PreviousTextMesh = m_CurrentTextMesh;
		
		m_CurrentTextMesh++;
		
		if(m_CurrentTextMesh >= m_TextMeshes.Length)
			m_CurrentTextMesh = 0;
		
		m_fFadeInTime = fadeInTime;
		m_fCurrentTime = 0.0f;
		
		m_TextMeshes[m_CurrentTextMesh].text = text;
	}
	
	// Update is called once per frame
	void Update ()
	{
		m_fCurrentTime += Time.deltaTime;
		// Alpha is elapsed time over fade time, clamped; with a 2 second fade, 0.5 s in gives 0.25
		// on the new mesh and 0.75 on the old one.
		float alpha = Mathf.Clamp01(m_fCurrentTime / m_fFadeInTime);
		
		Color newColour = m_TextMeshes[m_CurrentTextMesh].renderer.material.color;
		newColour.a = alpha;
		m_TextMeshes[m_CurrentTextMesh].renderer.material.color = newColour;
		
		newColour = m_TextMeshes[m_PreviousTextMesh].renderer.material.color;
		newColour.a = 1.0f-alpha;
		m_TextMeshes[m_PreviousTextMesh].renderer.material.color = newColour;
	}
}
