/*
 * Drives one gesture guide through a per-frame state machine: it appears at full size in front of
 * the GUI camera, shrinks into a slot along the bottom of the screen after its animation length,
 * and fades out and destroys itself once released. GESTUREGUIDECONTROLLER creates it, sets its
 * public fields before Start runs, and then calls bCompleted, FailedSwipe, FailAndRelease or
 * Release. The guide keeps the controller's static display and minimised counts in step, and lays
 * itself out again whenever the minimised count changes. Position and scale are eased by animate
 * each frame, and colour through GESTUREGUIDE_COLOR on the GestureGuide and GestureHide children.
 */
using UnityEngine;

public class GESTUREGUIDE_INTERFACE : MonoBehaviour {
	/// <summary>
	/// Declaration order matters: several checks compare with Releasing, so every state declared
	/// before it counts as still live.
	/// </summary>
	enum State
	{
		Maximising,
		Maximised,
		StartMinimising,
		Minimising,
		Minimised,
		StartReleasing,
		Releasing,
		Released,
		None
	};

	private GameObject m_Pfx;
	private bool m_bHiding;
	private bool m_bCompleted;
	private bool m_bFailed;

	private float m_fSpawnTime;
	private float	m_fTimeLastSetMinimised;
	private float m_fTimeSinceStartedReleasing;

	private State m_eState;
	private State m_CachedState = State.None;

	private int m_iIndex;
	private int m_iCurrentMinimisedCount;

	public int iIndex { set{ m_iIndex = value; } get{ return m_iIndex; } }

	public Color m_CompletedColor = Color.green;
	public Color m_StandardColor = Color.white;
	public float m_TimeToFadeOut = 0.5f;
	public float m_TimeToFadeIn = 0.5f;
	public float m_TimeToMinimise = 0.5f;
	public float m_fMinOffset = 0.1f;
	public float m_fLengthOfAnimation = 2;
	/// <summary>
	/// When true, a guide that is still unfinished when it minimises cross-fades to its GestureHide
	/// child.
	/// </summary>
	public bool m_bHide = true;

	private bool bDecrimented = false;
	private bool bMinimised = false;

	public bool bCompleted
	{
		// Completion only goes from false to true; it shows the guide child and fades it to the
		// completed colour over 0.4 s.
		set { if( value && !m_bCompleted )
				{
					Hide(false);
					SetColor( m_CompletedColor, 0.4f );
					m_bCompleted = value;
				}
			}
		get	{ return m_bCompleted; }
	}

	public void FailedSwipe()
	{
		// Ignored once the guide is completed or releasing; the failed flash plays on whichever
		// child, hide or guide, is currently shown.
		if( !bCompleted && m_eState < State.Releasing )
		{
			if( m_bHiding )
			{
				GameObject obj = transform.FindChild("GestureHide_Failed").gameObject;
				obj.GetComponent<FADETO>().Run();
			}
			else
			{
				GameObject obj = transform.FindChild("GestureGuide_Failed").gameObject;
				obj.GetComponent<FADETO>().Run();
			}
		}
	}

	public void FailAndRelease()
	{
		// A guide that is already releasing is left alone; otherwise it flashes, hides both main
		// children and starts the fade-out on the next Update.
		if ( m_eState < State.Releasing )
		{
			if( m_bHiding )
			{
				GameObject obj = transform.FindChild("GestureHide_Failed").gameObject;
				obj.GetComponent<FADETO>().Run();
			}
			else
			{
				GameObject obj = transform.FindChild("GestureGuide_Failed").gameObject;
				obj.GetComponent<FADETO>().Run();
			}
			(transform.FindChild("GestureHide").gameObject.renderer).enabled = false;
			(transform.FindChild("GestureGuide").gameObject.renderer).enabled = false;
			m_eState = State.StartReleasing;
		}
	}

	public void Release()
	{
		// Hides both failed children so no flash stays visible, then hands over to StartReleasing
		// on the next Update.
		if( m_eState < State.Releasing )
		{
			(transform.FindChild("GestureHide_Failed").gameObject.renderer).enabled = false;
			(transform.FindChild("GestureGuide_Failed").gameObject.renderer).enabled = false;
			m_eState = State.StartReleasing;
		}
	}

	// Use this for initialization
	void Start () {
		setup();
	
		// Counted here and uncounted once, either in the Releasing state or in OnDestroy if the
		// guide is destroyed before it got there.
		GESTUREGUIDECONTROLLER.m_DisplayCount++;
		m_fSpawnTime = Time.time;
		m_eState = State.Maximising;
	}

	void OnDestroy()
	{
		if ( m_eState < State.Releasing )
		{
			GESTUREGUIDECONTROLLER.m_DisplayCount--;
			if( bMinimised )
			{
				GESTUREGUIDECONTROLLER.m_DisplayMinimisedCount--;
			}
		}
	}

	// Update is called once per frame
	void Update () {

		switch( m_eState )
		{
		// Maximising lasts one frame: it snaps the guide to full size in front of the camera and
		// starts the fade-in.
		case State.Maximising:
			Minimise( false );
			Hide( false );
			SetColor( m_StandardColor, m_TimeToFadeIn );
			m_eState = State.Maximised;
			break;
		case State.Maximised:
			if( Time.time - m_fSpawnTime > m_fLengthOfAnimation )
			{
				// bMinimised records that this guide was added to the minimised total, so leaving
				// can take it off again.
				bMinimised = true;
				GESTUREGUIDECONTROLLER.m_DisplayMinimisedCount++;
				if( !bCompleted )
				{
					Hide( m_bHide );
				}
				m_eState = State.StartMinimising;
			}
			break;
		case State.StartMinimising:
			// The snapshot lets NewMinimised notice when later guides join or leave the row.
			m_iCurrentMinimisedCount = GESTUREGUIDECONTROLLER.m_DisplayMinimisedCount;
			StartMinimising();
			m_eState = State.Minimising;
			break;
		case State.Minimising:
			if( Time.time - m_fTimeLastSetMinimised > m_TimeToMinimise )
			{
				m_eState = State.Minimised;
			}
			// If another guide joins or leaves the row, going back to StartMinimising recomputes
			// this guide's slot.
			if( NewMinimised() ) m_eState = State.StartMinimising;
			break;
		case State.Minimised:
			if( NewMinimised() ) m_eState = State.StartMinimising;
			break;
		case State.StartReleasing:
			m_fTimeSinceStartedReleasing = Time.time;
			// Fades the guide child to transparent white; the object is destroyed once
			// m_TimeToFadeOut has passed.
			SetColor( new Color(1,1,1,0), m_TimeToFadeOut );
			m_eState = State.Releasing;
			break;
		case State.Releasing:
			if( !bDecrimented )
			{
				GESTUREGUIDECONTROLLER.m_DisplayCount--;
				if( bMinimised )
				{
					GESTUREGUIDECONTROLLER.m_DisplayMinimisedCount--;
				}
				bDecrimented = true;
			}
			if( ( Time.time - m_fTimeSinceStartedReleasing ) > m_TimeToFadeOut ) m_eState = State.Released;
			break;
		case State.Released:
			Destroy( gameObject );
			m_eState = State.None;
			break;
		default:
			break;
		}

		if( m_CachedState != m_eState )
		{
			m_CachedState = m_eState;
		}

		animate();
	}

	private void StartMinimising()
	{
		Minimise( true );
		m_fTimeLastSetMinimised = Time.time;
	}

	private void Hide( bool hide )
	{
		if( transform.FindChild("GestureHide") )
		{
			float val = hide ? 0 : 1;
			(transform.FindChild("GestureHide").GetComponent<GESTUREGUIDE_COLOR>()).SetAlpha( m_StandardColor.a * (1-val), 0.2f );
			(transform.FindChild("GestureGuide").GetComponent<GESTUREGUIDE_COLOR>()).SetAlpha( m_StandardColor.a * val, 0.2f );
			m_bHiding = hide;
		}
	}

	private void SetColor( Color col, float time )
	{
		(transform.FindChild("GestureGuide").GetComponent<GESTUREGUIDE_COLOR>()).SetColour( col, time );
	}

	private void Minimise( bool minimise )
	{
		// While the tutorial is active, guides stay at full size and never move into the row.
		if( TUTORIAL_SWITCH.TutorialActive && minimise )
		{
			return;
		}
		Vector3 position = Vector3.zero;
		Quaternion rotation = new Quaternion();
		float scale = 0;
		float fadetime = 0;

		if( minimise )
		{
			// The row is centred: with m_fMinOffset 0.1 and three minimised guides the offset is
			// 0.1, so index 0 sits at 40% of the width, index 1 at 50% and index 2 at 60%, all at
			// 10% of the height and 0.51 in front of the camera.
			float offset = m_fMinOffset * (GESTUREGUIDECONTROLLER.m_DisplayMinimisedCount-1)*0.5f;
			Vector3 start = new Vector3(Screen.width * ( 0.5f - offset),Screen.height * ( 0.1f ),0.51f);
			Vector3 space = new Vector3(Screen.width * ( m_fMinOffset ),0,0);
			position = FRONTENDCONTROLLER.GUICamera.ScreenToWorldPoint( start + (space * (float)m_iIndex) );
			fadetime = m_TimeToMinimise;
			scale = 0.01f;
		}
		else
		{
			// Full size sits 0.11 beyond the near clip plane, straight ahead of the GUI camera,
			// and snaps there with no fade.
			position = FRONTENDCONTROLLER.GUICamera.transform.position + 
				FRONTENDCONTROLLER.GUICamera.transform.forward * (FRONTENDCONTROLLER.GUICamera.nearClipPlane+0.11f);
			fadetime = 0;
			scale = 0.07f;
		}

		rotation = Quaternion.LookRotation( FRONTENDCONTROLLER.GUICamera.transform.forward );

		SetRotation( rotation );
		SetPosition( position, fadetime );
		SetScale( scale, fadetime );
	}

	private bool NewMinimised()
	{
		// True whenever the shared count differs from the last snapshot, and the snapshot is
		// refreshed either way.
		bool bNewMin = (!(m_iCurrentMinimisedCount == GESTUREGUIDECONTROLLER.m_DisplayMinimisedCount ));
		m_iCurrentMinimisedCount = GESTUREGUIDECONTROLLER.m_DisplayMinimisedCount;
		return bNewMin;
	}

	// - - - - - - - - -
	// - -	 BASICALLY GESTURE_TRANSFORM
	// - - - - - - - - -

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

	private void setup()
	{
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

	private void animate()
	{
		float lerpPos = 0.0f;

		if( m_fPositionFadeTime > 0.0f ) 
		{
			// lerpPos falls from 1 to 0 over the fade, so the factor 1-lerpPos*lerpPos eases out,
			// fast at first and slowing at the end; halfway it is 1-0.25 = 0.75. With no fade time
			// the factor is 1 and the guide snaps to its target.
			lerpPos = 1.0f - Mathf.Clamp01( (Time.time - m_fTimeLastPositionSet) / m_fPositionFadeTime );
		}

		MYMATH.LerpNoNew( m_vStartPosition, m_vWantPosition, 1-lerpPos*lerpPos, ref m_vCurrentPosition );
		transform.position = m_vCurrentPosition;

		float lerpScale = 0.0f;

		if( m_fScaleFadeTime > 0.0f ) 
		{
			lerpScale = 1.0f - Mathf.Clamp01( (Time.time - m_fTimeLastScaleSet) / m_fScaleFadeTime );
		}

		MYMATH.LerpNoNew( m_vStartScale, m_vWantScale, 1-lerpScale*lerpScale, ref m_vCurrentScale );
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
		// Sizes are tripled, so the full size of 0.07 becomes 0.21 and the minimised size of 0.01
		// becomes 0.03.
		scale *= 3;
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
