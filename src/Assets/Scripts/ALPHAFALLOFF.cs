/*
 * Fades and shrinks an object, then destroys it. After BeginFallOff is called, Update waits
 * FallOffDelay seconds. Over the next FallOffTime seconds it scales the object's size and alpha
 * from their starting values down to 0.02 of them. The faded colour goes to the renderer's
 * material if there is one, otherwise to a GUITexture. Start must run first so the original scale
 * and colour are captured.
 */
using UnityEngine;

public class ALPHAFALLOFF : MonoBehaviour 
{
    public float FallOffTime = 3f;
    public float FallOffDelay = 3f;
    private float m_fFallOffCoef = 1.0f;//between 1 = start and 0 = finish
    private bool m_bFallingOff = false;
    private float m_fFallOffTimer = 0f;

    Vector3 m_OriginScale;
    Color m_OriginColor;
    Color m_FadeColor;

	// Use this for initialization
	void Start () 
    {
        m_OriginScale = transform.localScale;
        if (renderer)
        {
            m_OriginColor = renderer.material.color;
        }
        else if (GetComponent<GUITexture>())
        {
            m_OriginColor = GetComponent<GUITexture>().color;
        }
        m_FadeColor = m_OriginColor;
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (m_bFallingOff)
        {
            m_fFallOffTimer = Mathf.Clamp(m_fFallOffTimer + Time.deltaTime, 0f, FallOffTime + FallOffDelay);
            // This is the time spent fading so far, which stays 0 during the delay. With the
            // defaults of 3 and 3, a timer of 4.5 gives 1.5, so the coefficient is (3 - 1.5) / 3 =
            // 0.5.
            float remainingtime = Mathf.Clamp(m_fFallOffTimer - FallOffDelay, 0f, FallOffTime);
            m_fFallOffCoef = (FallOffTime - remainingtime) / FallOffTime;
            m_fFallOffCoef = Mathf.Clamp(m_fFallOffCoef, 0.02f, 1.0f);
            m_FadeColor.a = m_OriginColor.a * m_fFallOffCoef;
            transform.localScale = m_OriginScale * m_fFallOffCoef;
            if (renderer)
            {
                renderer.material.color = m_FadeColor;
            }
            else if (GetComponent<GUITexture>())
            {
                GetComponent<GUITexture>().color = m_FadeColor;
            }
        }

        // The coefficient is clamped to a floor of 0.02, so this test passes only once the full
        // fade time has run.
        if (m_fFallOffCoef <= 0.02f)
        {
            Destroy(gameObject);
        }
	}

    public void BeginFallOff()
    {
        // The guard means repeated calls while fading do not restart the timer.
        if (!m_bFallingOff)
        {
            m_bFallingOff = true;
            m_fFallOffCoef = 1f;
            m_fFallOffTimer = 0f;
        }
    }
}
