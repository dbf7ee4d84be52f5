/*
 * Animates a progress bar by sliding a mask object between two local positions. SetValue stores a
 * clamped target. Update moves a damped value toward that target at a constant m_Damping per
 * second, places the mask by linear interpolation and refreshes the optional percentage text.
 * Reset snaps everything back to zero.
 */
using UnityEngine;


public class PROGRESSBAR : MonoBehaviour
{
    public GameObject m_BackGround;
    public GameObject m_ProgressBar;
    public GameObject m_ProgressMask;

    public TextMesh m_ProgressText;

    public Vector3 m_MaskBegin;
    public Vector3 m_MaskEnd;
    public float m_fProgressWanted;
    public float m_Damping = 0.5f;
    float m_fProgressDamped;

    void Start()
    {
        if (m_ProgressMask)
        {
            // When a mask is assigned, the mask, the bar and the background get consecutive render
            // queue values in that order, so the mask draws first.
            int nBaseOrderInLayer = m_ProgressMask.renderer.material.renderQueue;
            m_ProgressBar.renderer.material.renderQueue = nBaseOrderInLayer + 1;
            m_BackGround.renderer.material.renderQueue = nBaseOrderInLayer + 2;
        }
    }

    // Update is called once per frame
    void Update()
    {
        float fDeltaTime = Time.deltaTime;
        float fDamper = m_Damping * fDeltaTime;

        // When the gap is smaller than one frame's step, the value snaps to the target instead of
        // stepping past it; e.g. m_Damping 0.5 at 60 fps steps about 0.0083 per frame, so going
        // from 0 to 1 takes 2 seconds.
        if (Mathf.Abs(m_fProgressWanted - m_fProgressDamped) < fDamper)
        {
            m_fProgressDamped = m_fProgressWanted;
        }
        else if (m_fProgressWanted > m_fProgressDamped)
        {
            m_fProgressDamped += m_Damping * fDeltaTime;
        }
        else if (m_fProgressWanted < m_fProgressDamped)
        {
            m_fProgressDamped -= m_Damping * fDeltaTime;
        }
        m_fProgressDamped = Mathf.Clamp01(m_fProgressDamped);

        // A damped value of 0.25 puts the mask a quarter of the way from m_MaskBegin to m_MaskEnd.
        m_ProgressMask.transform.localPosition = (m_MaskBegin + (m_MaskEnd - m_MaskBegin) * m_fProgressDamped);

        if (m_ProgressText)
        {
            // One decimal place plus a percent sign; e.g. 0.4567 shows as 45.7%.
            m_ProgressText.text = (m_fProgressDamped * 100).ToString("0.0") + "%";
        }
    }

    public void SetValue(float prog)
    {
        m_fProgressWanted = Mathf.Clamp01(prog);
    }

    public void Reset()
    {
        m_fProgressDamped = 0;
        m_fProgressWanted = 0;
        m_ProgressMask.transform.localPosition = m_MaskBegin;
        if (m_ProgressText)
        {
            m_ProgressText.text = "0.0%";
        }
    }
}
