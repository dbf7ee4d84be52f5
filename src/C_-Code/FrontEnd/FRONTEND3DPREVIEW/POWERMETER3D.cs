/*
 * Drives a 3D power gauge from a static target level. Callers set the target through the static
 * methods, and each frame Update eases a shared damped level toward it. It then scrubs the paused
 * mask animation to that level, fades in the star over the top fifth of the range, and plays a
 * burst once each time the target reaches 1. The levels are static, so every instance shows the
 * same value, and Start or Clear resets it for all of them.
 */
using UnityEngine;

public class POWERMETER3D : MonoBehaviour
{
    Animation m_MaskAnim;
    Material m_Star;
    Animation m_StarBurst;
    static bool bEnabled = true;
    static float m_fPowerWanted;
    static float m_fDampedPowerLevel;
    bool bBursted;

    void Start()
    {
        m_Star = transform.FindChild("HUD_PowerMeter_star").renderer.material;
        m_StarBurst = transform.FindChild("HUD_PowerMeter_starHit").animation;
        m_MaskAnim = transform.FindChild("Mask").animation;
        m_MaskAnim.Play();
        // Speed 0 freezes the clip, so Update can set its time directly and the mask is scrubbed
        // rather than played.
        m_MaskAnim["JuggleMaskAnim"].speed = 0;

        m_fPowerWanted = 0;
        m_fDampedPowerLevel = 0;
        // Puts the mask one render queue slot ahead of the gauge, so the mask draws first.
        transform.FindChild("Mask").renderer.material.renderQueue = transform.FindChild("HUD_PowerMeter_guage").renderer.sharedMaterial.renderQueue - 1;
    }

    void OnEnable()
    {
        m_MaskAnim = transform.FindChild("Mask").animation;
        m_MaskAnim.Play();
        m_MaskAnim["JuggleMaskAnim"].speed = 0;
    }

    void Update()
    {
        // Moves 20% of the remaining gap each frame; e.g. going from 0 toward 1 the level reads
        // 0.2, 0.36, 0.488 after three frames.
        m_fDampedPowerLevel = Mathf.Lerp(m_fDampedPowerLevel, m_fPowerWanted, 0.2f);
        m_MaskAnim["JuggleMaskAnim"].time = Mathf.Clamp01(m_fDampedPowerLevel);
        m_MaskAnim["JuggleMaskAnim"].speed = 0;

        Color c = m_Star.color;
        // Alpha stays 0 up to level 0.8 and climbs linearly to reach 1 at level 1.0; e.g. level
        // 0.9 gives 0.1 × 5 = 0.5.
        c.a = Mathf.Clamp01(m_fDampedPowerLevel - 0.8f) * 5;
        m_Star.color = c;

        if (m_fPowerWanted >= 1f)
        {
            // bBursted latches, so the burst plays once per crossing; it re-arms only after the
            // target drops below 1.
            if (!bBursted)
            {
                m_StarBurst.Play();
                bBursted = true;
            }
        }
        else
        {
            bBursted = false;
        }
    }

    public static void Clear()
    {
        m_fPowerWanted = 0;
        m_fDampedPowerLevel = 0;
    }

    public static void SetPowerLevel(float Power)
    {
        m_fPowerWanted = Power;
    }

    public static void SetEnable(bool enable)
    {
        bEnabled = enable;
    }
}
