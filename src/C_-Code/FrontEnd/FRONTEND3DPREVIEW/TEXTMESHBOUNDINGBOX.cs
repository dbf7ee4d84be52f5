/*
 * Keeps a BoxCollider fitted to a TextMesh's rendered text, adding the collider at start if none
 * exists, and rebuilds it in Update only when the text string changes.
 */
using UnityEngine;

public class TEXTMESHBOUNDINGBOX : MonoBehaviour 
{
    TextMesh m_TextMesh;
    Renderer m_Renderer;
    BoxCollider m_BoxCollider;

    public Vector3 BoxScale = new Vector3(0.97f, 0.59f, 1.0f);
    public Vector3 BoxOffset = new Vector3(-0.61f, 0.24f, 0);

    string m_CurrentSetup = string.Empty;

	// Use this for initialization
	void Start () 
    {
        m_TextMesh = GetComponent<TextMesh>();
        m_Renderer = GetComponent<Renderer>();
        m_BoxCollider = GetComponent<BoxCollider>();
        
        if (!m_BoxCollider)
        {
            m_BoxCollider = gameObject.AddComponent<BoxCollider>();
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (m_TextMesh.text != m_CurrentSetup)
        {
            m_CurrentSetup = m_TextMesh.text;
            // Renderer bounds are world-space, so the center is brought into local space and each
            // size axis is divided by the lossy scale; e.g. text 2 units wide under scale 2 gives
            // local width 1, times BoxScale.x 0.97.
            m_BoxCollider.center = transform.InverseTransformPoint(m_Renderer.bounds.center) + BoxOffset;

            Vector3 newsize = new Vector3(
                (m_Renderer.bounds.size.x / transform.lossyScale.x) * BoxScale.x,
                (m_Renderer.bounds.size.y / transform.lossyScale.y) * BoxScale.y,
                (m_Renderer.bounds.size.z / transform.lossyScale.z) * BoxScale.z);

            m_BoxCollider.size = newsize;
        }
	}
}
