/*
 * Fades the material colours of every child renderer toward a target, capping each renderer's
 * alpha at the value it had at Start. Start records those caps and makes every renderer fully
 * transparent. FadeTo takes the current colours as starting points and picks fade-out or fade-in
 * from the first renderer's alpha. Fading in rewinds the animation, starts it frozen and activates
 * the children; fading out disables the animation states. Update interpolates over the duration.
 * At the end it unfreezes the animation after a fade-in, or deactivates the children after a
 * fade-out.
 */
using UnityEngine;

public class FADEOBJECT : MonoBehaviour {
	
	Renderer[] m_Renderers;
	float[] m_MaxAlpha;
	Color[] m_Start;
	Color[] m_Target;
	bool m_FadeIn;
	bool m_FadeOut;
	float m_fFadeInTime = 1.0f;
	float m_fCurrentTime = 1.0f;
	/// <summary>
	/// Starting with current time equal to fade time makes the first Update reach blend 1. It
	/// applies the transparent default targets, and because no fade-in is set, it deactivates the
	/// children.
	/// </summary>
	bool m_bNeedUpdates = true;
	bool m_bAnimationPlaying = false;

	void Start () {
		m_Renderers = GetComponentsInChildren<Renderer>();
		m_MaxAlpha = new float[m_Renderers.Length];
		m_Start = new Color[m_Renderers.Length];
		m_Target = new Color[m_Renderers.Length];

		for(int i=0; i<m_Renderers.Length; i++)
		{
			m_MaxAlpha[i] = m_Renderers[i].material.color.a;
			m_Start[i] = m_Renderers[i].material.color;
			m_Target[i] = new Color(1,1,1,0);

			m_Start[i].a = 0.0f;
			m_Renderers[i].material.color = m_Start[i];
		}

		m_FadeIn = false;
		m_FadeOut = false;
	}
	
	public void FadeTo(Color target, float time){
		if(m_Renderers.Length>0)
		{
			m_bNeedUpdates = true;
			for(int i=0; i < m_Renderers.Length; i++)
			{
				m_Start[i] = m_Renderers[i].material.color;
				m_Target[i] = target;
			}
			m_fFadeInTime = time;
			m_fCurrentTime = 0.0f;

			// Only element 0 decides the direction: a start alpha of 0.8 and a target alpha of 0
			// mean a fade-out.
			if(m_Start[0].a > m_Target[0].a)
			{
				foreach (AnimationState state in animation)
				{
					state.enabled = false;
				}
				m_FadeOut = true;
				m_FadeIn = false;

				m_bAnimationPlaying = false;
			}
			else
			{
				foreach (AnimationState state in animation)
				{
					state.enabled = true;
				}
				animation.Rewind();
				animation.Play();
				foreach (AnimationState state in animation)
				{
					// Speed 0 holds the animation on its first frame until Update sees the fade-in
					// complete.
					state.speed = 0.0f;
				}

				m_bAnimationPlaying = false;
		
				m_FadeIn = true;
				m_FadeOut = false;

				SetChildrenActive(true);
			}

		}
	}

	void Update () {
		if(!m_bNeedUpdates)
			return;
		m_fCurrentTime+=Time.deltaTime;


		// With a time of 0.5, an elapsed time of 0.25 gives a blend of 0.5.
		float blend = Mathf.Clamp01(m_fCurrentTime/m_fFadeInTime);

		if(blend == 1.0f)
		{
			m_bNeedUpdates = false;
			for(int i=0; i<m_Renderers.Length; i++)
			{
				Color my_c = m_Target[i];
				// Min keeps every renderer at or below the alpha it started with, whatever the
				// target alpha.
				m_Renderers[i].material.color = new Color(my_c.r, my_c.g, my_c.b, Mathf.Min(m_MaxAlpha[i], my_c.a));
			}
			if(m_FadeIn)
			{
				if(!m_bAnimationPlaying)
				{
					foreach (AnimationState state in animation)
					{
						state.speed = 1.0f;
					}
					m_bAnimationPlaying = true;
				}
			}
			else
			{
				SetChildrenActive(false);
			}
		}
		else
		{
			for(int i=0; i<m_Renderers.Length; i++)
			{
				Color my_c = Color.Lerp(m_Start[i],m_Target[i],blend);
				m_Renderers[i].material.color = new Color(my_c.r, my_c.g, my_c.b, Mathf.Min(m_MaxAlpha[i], my_c.a));
			}
		}
	}
	void SetChildrenActive(bool Active)
	{
		for(int i=0; i < transform.GetChildCount();i++)
		{
			transform.GetChild(i).gameObject.active = Active;
		}
	}
}
