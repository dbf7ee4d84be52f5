/*
 * Moves one lollipop target through a queue of timed patterns. AddPattern enqueues, Reset restores
 * the base pose and takes the first, and Update advances a timer, sets m_fState to 1 (out) or 0
 * (in) and dequeues the next pattern once the current window ends. LateUpdate turns that state
 * into motion, a damped slide along the pattern angle or a spring-driven spin. SetHit holds the
 * state at 0 for the rest of the pattern; OnPlaneHitTest checks a point against the scaled radius.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LOLLIPOP : MonoBehaviour 
{
	[System.Serializable]
	public class PATTERN
	{
		public float fWhenOut;
		public float fTimeOut;
		public float fAngle;
	}

	[System.Serializable]
	public class METRICS
	{
		public enum TYPE
		{
			LINEAR = 0,
			SPIN = 1
		}

		public TYPE Type = TYPE.LINEAR;
		public float fLength;
		public float fSpeed;
		public float fDrag;
		public float fAngle;
		public Vector3 vDelta;

		public float fSubAngle = 0f;
		public float fAngularSpeed = 0f;
		public float fAngularSpringScale = 0f;
		public float fAngularDrag = 0f;
	}

	public METRICS m_Metrics;
	public Queue<PATTERN> m_Patterns = new Queue<PATTERN>();
	private float m_fBoardScale = 1.0f;
	private float m_fRadius = 0.33f;
	private Quaternion m_qBase;
	private Vector3 m_vBase;
	private Transform m_CenterTransform;

	private float m_fRadius2;

	// Current Stuff
	public float m_fTimer;
	public bool m_bHit;
	public bool m_bAutomated = true;
	public PATTERN m_Current = null;
	private bool m_bOverRideState;
	public float m_fState;

	// Use this for initialization
	void Awake ()
	{
		m_CenterTransform = gameObject.transform.GetChild(0);

		m_Current = null; // No Current

	}

	void Start ()
	{
		m_qBase = transform.localRotation;
		m_vBase = transform.localPosition;

		m_Metrics.vDelta = Vector3.zero;
		// The squared radius lets OnPlaneHitTest skip a square root; scale 2 gives 0.66² ≈ 0.4356.
		m_fRadius2 = m_fBoardScale * m_fRadius * m_fBoardScale * m_fRadius;
	}

	public void SetScale( float scale )
	{
		m_fBoardScale = scale;
		m_fRadius2 = m_fBoardScale * m_fRadius * m_fBoardScale * m_fRadius;
	}

	public void OverrideState(bool Active)
	{
		m_bOverRideState = Active;
	}

	// Update is called once per frame
	void Update ()
	{
		if (m_Current == null)
		{
			return;
		}

		m_fTimer += Time.deltaTime;

		// Validate and decide state
		if (m_bAutomated == true)
		{
			// Out only within [fWhenOut, fWhenOut + fTimeOut): 2 and 1.5 give out from 2.0 s until
			// 3.5 s, unless hit.
			if( m_bHit == false && (m_fTimer >= m_Current.fWhenOut && m_fTimer < (m_Current.fWhenOut + m_Current.fTimeOut)) )
			{
				m_fState = 1f;
			}
			else
			{
				m_fState = 0f;
			}
		}
		else
		{
			if( m_bHit == false && m_bOverRideState == true )
			{
				m_fState = 1f;
			}
			else
			{
				m_fState = 0f;
			}
		}

		// Angles above 90 and below 180 snap to 180, 0 to 90 snap to 0, and 180 to 360 stay; -90
		// repeats to 270.
		m_Metrics.fAngle = Mathf.Repeat(m_Current.fAngle, 360f);

		if (m_Metrics.fAngle < 180f)
		{
			if (m_Metrics.fAngle > 90f)
			{
				m_Metrics.fAngle = 180f;
			}
			else
			{
				m_Metrics.fAngle = 0f;
			}
		}

		// Validate the current sequence and take the next one in the queue if it finished
		if (m_fTimer >= (m_Current.fWhenOut + m_Current.fTimeOut))
		{
			// The timer is not reset here, so each fWhenOut counts from the last Reset.
			if (m_Patterns.Count > 0)
			{
				m_Current = m_Patterns.Dequeue();
			}
			else
			{
				m_Current = null;
			}

			m_bHit = false;
		}
	}

	void LateUpdate ()
	{
		switch (m_Metrics.Type)
		{
			case METRICS.TYPE.LINEAR:
			{
				Quaternion qRot = Quaternion.AngleAxis(m_Metrics.fAngle, Vector3.forward) * m_qBase;
				transform.localRotation = qRot;

				Vector3 vDest = m_vBase + (qRot * Vector3.right * m_Metrics.fLength) * m_fState;
				Vector3 vDelta = vDest - transform.localPosition;
				// Velocity gains fSpeed times the gap and is scaled by fDrag each frame, so an
				// fDrag below 1 damps the spring.
				m_Metrics.vDelta += vDelta * m_Metrics.fSpeed;
				m_Metrics.vDelta *= m_Metrics.fDrag;
				transform.localPosition += m_Metrics.vDelta;
				break;
			}
			case METRICS.TYPE.SPIN:
			{
				float fInvState = (1f - m_fState);
				// On a state flip 360*fInvState jumps a full turn, which looks the same, and
				// fSubAngle springs toward 180*fInvState, so the rotation turns smoothly: 0 extra
				// degrees when out, 180 when in.
				float fAngleDelta = (180f * fInvState) - m_Metrics.fSubAngle;
				m_Metrics.fSubAngle += m_Metrics.fAngularSpeed;
				m_Metrics.fAngularSpeed += (fAngleDelta * m_Metrics.fAngularSpringScale);
				m_Metrics.fAngularSpeed *= m_Metrics.fAngularDrag;
				
				Quaternion qRot = Quaternion.AngleAxis(m_Metrics.fAngle, Vector3.forward) * m_qBase;
				transform.localRotation = Quaternion.AngleAxis(360f * fInvState - m_Metrics.fSubAngle, Vector3.forward) * qRot;
				
				transform.localPosition = m_vBase + (qRot * Vector3.right * m_Metrics.fLength);
				break;
			}
		}
	}

	void OnApplicationQuit()
	{
	}

	public void Reset()
	{
		transform.localRotation = m_qBase;
		transform.localPosition = m_vBase;

		m_fState = 0f;
		m_fTimer = 0f;

		// With an empty queue m_Current is left as it was.
		if( m_Patterns.Count > 0 )
		{
			m_Current = m_Patterns.Dequeue();
		}
		m_bHit = false;
	}

	public void AddPattern(LOLLIPOPPATTERN LollipopPattern)
	{
		PATTERN NewPattern = new PATTERN();
		NewPattern.fAngle = LollipopPattern.fAngle;
		NewPattern.fTimeOut = LollipopPattern.fTimeOut;
		NewPattern.fWhenOut = LollipopPattern.fWhenOut;

		m_Patterns.Enqueue(NewPattern);
	}

	public void SetHit(bool bHit)
	{
		m_bHit = bHit;
	}

	public bool OnPlaneHitTest(Vector3 Point)
	{
		Vector3 vDelta = m_CenterTransform.position - Point;
		
		return vDelta.sqrMagnitude <= m_fRadius2;
	}
}
