/*
 * Fades the material colour of a renderer from its current value to a target over a given time,
 * with Update doing the blending while a fade time above zero is set.
 */
using UnityEngine;

public class GESTUREGUIDE_COLOR : MonoBehaviour {

	Color	m_cStartColor;
	Color	m_cWantColor;
	float	m_fTimeLastColorSet;
	float	m_fColorFadeTime;

	// Use this for initialization
	void Awake () {
		m_cStartColor					=	renderer.material.color;
		m_cWantColor					=	renderer.material.color;
		m_fColorFadeTime				=	0.0f;
		m_fTimeLastColorSet		=	Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		if( m_fColorFadeTime > 0.0f ) 
		{
			float fLerp = 1.0f;
			// Example: a 0.4 s fade begun at t=1 is halfway at t=1.2 and holds the target from
			// t=1.4 on.
			fLerp = Mathf.Clamp01( (Time.time - m_fTimeLastColorSet) / m_fColorFadeTime );
			renderer.material.color = Color.Lerp( m_cStartColor, m_cWantColor, fLerp );
		}
	}

	public void SetColour( Color color, float fadeTime=0 )
	{
		// With no fade the colour is applied at once, and Update leaves it alone because the fade
		// time is then zero.
		if( fadeTime <= 0 )
		{
			renderer.material.color		= color;
		}

		m_cStartColor					=	renderer.material.color;
		m_cWantColor					=	color;
		m_fColorFadeTime				=	fadeTime;
		m_fTimeLastColorSet				=	Time.time;
	}

	public void SetAlpha( float alpha, float fadeTime=0 )
	{
		if( fadeTime <= 0 )
		{
			Color col = renderer.material.color;
			col.a = alpha;
			renderer.material.color		= col;
		}

		m_cStartColor					=	renderer.material.color;
		// Only the target's alpha changes, and its RGB stays what Awake or the last SetColour
		// chose, so a faded call made mid-fade also carries the RGB on toward that target.
		m_cWantColor.a					=	alpha;
		m_fColorFadeTime				=	fadeTime;
		m_fTimeLastColorSet				=	Time.time;
	}
}
