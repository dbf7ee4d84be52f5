/*
 * Plays a bar-stretch animation and a fade on this object's child renderers. The bar eases towards
 * a target progress and the renderers ease towards a target alpha. Each Update moves the animation
 * position towards SetProgress's fraction of AnimationEndTime, at AnimationSpeed per second. It
 * also moves alpha towards the value set by FadeIn or FadeOut, at AlphaSpeed per second. The
 * resulting white colour is then written to every child renderer's shared material.
 */
using UnityEngine;

public class BLNMDLHUDINFLATE : MonoBehaviour
{
	private ANIMATIONCONTROLLER m_AnimCtrl;
	public float AnimationEndTime = 3.33333f;

	public float AnimationSpeed = 3;
	public float AlphaSpeed = 1;

	private float m_fCurrentTime;
	private float m_fWantedTime;
	private float m_fCurrentAlpha;
	private float m_fWantedAlpha;

	private void Start ()
	{
		m_AnimCtrl = GetComponent<ANIMATIONCONTROLLER>();
		// Default speed 0 keeps the sequence from playing by itself, so only SetAnimationPosition
		// in Update moves it.
		m_AnimCtrl.AddAnimationSequence(0, "BalloonBar_Stretch");
        m_AnimCtrl.DefaultSequence = 0;
        m_AnimCtrl.DefaultSpeed = 0;
	}

	void Update ()
	{
		// Example: SetProgress(0.5) targets 0.5 × 3.33333 ≈ 1.667; at AnimationSpeed 3 that takes
		// about 0.56 s from 0.
		m_fCurrentTime = Mathf.MoveTowards(m_fCurrentTime, m_fWantedTime * AnimationEndTime, Time.deltaTime * AnimationSpeed);
		m_AnimCtrl.SetAnimationPosition(0, m_fCurrentTime);


		m_fCurrentAlpha = Mathf.MoveTowards(m_fCurrentAlpha, m_fWantedAlpha, Time.deltaTime * AlphaSpeed);

		Color c = Color.white;
		c.a = m_fCurrentAlpha;

		Renderer[] rends = GetComponentsInChildren<Renderer>();
		foreach(Renderer r in rends)
		{
            // Writing sharedMaterial changes the colour for every object that uses that material,
            // not just these renderers.
            r.sharedMaterial.color = c;
		}
	}

	public void SetProgress(float perc)
	{
		m_fWantedTime = Mathf.Clamp01(perc);
	}

	public void FadeIn()
	{
		// Resets progress at once, so the bar restarts from empty instead of easing back.
		m_fCurrentTime = 0.0f;
		m_fWantedTime = 0.0f;
        
		m_fWantedAlpha = 1.0f;
	}

	public void FadeOut()
	{
		m_fWantedAlpha = 0.0f;
	}
}
