/*
 * Moves an object's position and scale linearly toward targets set by SetPosition and SetScale
 * over their fade times, blending once per frame in Update, while SetRotation applies at once.
 * Each setter starts its fade from where the object is right now, so a new call made mid-fade
 * carries on from the current point without a jump. Start records the initial transform, so
 * nothing moves until a setter is called.
 */
using UnityEngine;

public class GESTUREGUIDE_TRANSFORM : MonoBehaviour {

	private Vector3 m_vStartPosition;
	private Vector3 m_vStartScale;

	private Vector3 m_vWantPosition;
	private Vector3 m_vWantScale;

	private Vector3 m_vCurrentPosition;
	private Vector3 m_vCurrentScale;

	private float m_fPositionFadeTime;
	private float m_fTimeLastPositionSet;

	private float m_fScaleFadeTime;
	private float m_fTimeLastScaleSet;

	private bool bSetup = false;

	// Use this for initialization
	void Start () {
		m_vStartPosition  = transform.position;
		m_vWantPosition = transform.position;
		m_vCurrentPosition = transform.position;

		m_vStartScale = transform.localScale;
		m_vWantScale = transform.localScale;
		m_vCurrentScale = transform.localScale;

		m_fPositionFadeTime = 0.0f;
		m_fTimeLastPositionSet = Time.time;

		m_fScaleFadeTime = 0.0f;
		m_fTimeLastScaleSet = Time.time;
	}
	
	// Update is called once per frame
	void Update () {

		// A fade time of zero or less leaves the factor at 1, so the object snaps straight to its
		// target.
		float lerpPos = 1.0f;

		if( m_fPositionFadeTime > 0.0f ) 
		{
			// Example: a 0.5 s fade begun at t=2 is 60% done at t=2.3 and holds the target from
			// t=2.5 on.
			lerpPos = Mathf.Clamp01( (Time.time - m_fTimeLastPositionSet) / m_fPositionFadeTime );
		}

		MYMATH.LerpNoNew( m_vStartPosition, m_vWantPosition, lerpPos, ref m_vCurrentPosition );
		transform.position = m_vCurrentPosition;

		float lerpScale = 1.0f;

		if( m_fScaleFadeTime > 0.0f ) 
		{
			lerpScale = Mathf.Clamp01( (Time.time - m_fTimeLastScaleSet) / m_fScaleFadeTime );
		}

		MYMATH.LerpNoNew( m_vStartScale, m_vWantScale, lerpScale, ref m_vCurrentScale );
		transform.localScale = m_vCurrentScale;

	}

	public void SetPosition( Vector3 position, float fadeTime = 0 )
	{
		m_vWantPosition		=	position;
		m_vStartPosition	=	transform.position;
		m_fPositionFadeTime	=	fadeTime;
		m_fTimeLastPositionSet			=	Time.time;

	}

	public void SetScale( float scale, float fadeTime = 0 )
	{
		// Unlike the SetScale in GESTUREGUIDE_INTERFACE, the scale is used as given and the blend
		// is linear rather than eased.
		m_vWantScale	  =	new Vector3(scale,scale,scale);
		m_vStartScale	  =	transform.localScale;
		m_fScaleFadeTime  =	fadeTime;
		m_fTimeLastScaleSet				=	Time.time;
	}

	public void SetRotation( Quaternion rotation )
	{
		transform.rotation = rotation;
	}
}
