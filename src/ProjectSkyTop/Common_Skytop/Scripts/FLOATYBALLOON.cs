/*
 * Moves one floating balloon. Start sets its ConstantForce to a gentle upward push with random
 * side drift and spin, registers tap and drag handlers, and adds to the spawner's live count.
 * Update flags the balloon for removal once it rises far above the overlay camera, and queues a
 * sideways impulse when it leaves the screen; FixedUpdate applies that impulse. A tap on its
 * collider pops it with a burst, and drags push it.
 */
using UnityEngine;

public class FLOATYBALLOON : MonoBehaviour
{
	public float m_RelativeTorqueNoise = (float)0.1;
	public float m_DistanceFromCameraTillDestroyed = (float)10;
	public GameObject m_BurstParticleEffect = null;

	private float fTimeForNextForce = (float)1;
	private bool m_bDestroy;
	private Vector3 m_NewForce = Vector3.zero;
	private Rigidbody m_Body;

	private bool bApplyForce;


	private float fTimeForceApplied;

	private Transform Shadow;

	// Use this for initialization
	void Start()
	{
		ConstantForce cForce = transform.GetComponentInChildren<ConstantForce>();
		Rigidbody body = transform.GetComponent<Rigidbody>();

		if (cForce != null && body != null)
		{
			Vector3 torque = Random.onUnitSphere;
			torque *= m_RelativeTorqueNoise;

			// Sideways drift lies in [-0.1, 0.1], while the upward component is fixed at 0.2.
			float xForceNosie = Random.Range(-1.0f, 1.0f) * .1f;

			cForce.force = new Vector3(xForceNosie, .2f, 0);
			cForce.torque = torque;
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;

			m_Body = body;
		}

		FRONTENDCONTROLLER.RegesterTouchCallback(OnTouch);
		TOUCHINPUT.RegisterDragCallbacks(StartSwipe, OnSwipe, OnEnd);


		AMBIENTBAHAVIOURCONTROLLER.m_ObjectCount++;

		Shadow = transform.FindChild("Shadow");

	}

	/// <summary>
	/// Undoes the registrations and the count increment made in Start.
	/// </summary>
	void OnDestroy()
	{
		FRONTENDCONTROLLER.UnRegesterTouchCallback(OnTouch);
		TOUCHINPUT.UnRegisterDragCallbacks(StartSwipe, OnSwipe, OnEnd);

		AMBIENTBAHAVIOURCONTROLLER.m_ObjectCount--;
	}

	// Update is called once per frame
	void Update()
	{



		Vector3 delta = transform.position - FRONTENDCONTROLLER.OverlayCamera.transform.position;
		bool bAbove = delta.y > 0;

		if (bAbove)
		{
			if (delta.magnitude > m_DistanceFromCameraTillDestroyed)
			{
				m_bDestroy = true;

			}

		}


		//CHECK IF I NEED TO CHANGE DIRECTION
		Vector3 position = FRONTENDCONTROLLER.OverlayCamera.WorldToScreenPoint(transform.position);
		// A screen x below 0 or above Screen.width means the balloon has left the view sideways.
		if (position.x < 0)
		{
			AddForce(Vector3.left);
		}
		else if (position.x > Screen.width)
		{
			AddForce(Vector3.right);
		}
	}

	void LateUpdate()
	{

		if (Shadow){
			// Maps the balloon's overlay-camera viewport position into the scene camera's world,
			// so the shadow lines up on screen with the balloon.
			Shadow.position = FRONTENDCONTROLLER.SceneCamera.ViewportToWorldPoint( FRONTENDCONTROLLER.OverlayCamera.WorldToViewportPoint(transform.position) );

			Shadow.localRotation = Quaternion.identity;
		}


		if (m_bDestroy)
		{
			Destroy(gameObject);
		}		

	}

	void FixedUpdate()
	{
		// A queued impulse is applied once and then cleared, so AddForce can queue another.
		if (bApplyForce)
		{
			m_Body.AddForce(m_NewForce, ForceMode.Impulse);
			bApplyForce = false;
		}
	}

	private bool OnTouch(Vector2 pos)
	{
		Ray ray = FRONTENDCONTROLLER.OverlayCamera.ScreenPointToRay(pos);
		// The raycast is limited to 5 units along the touch ray.
		bool bCollider = collider.Raycast(ray, out info, 5.0f);

		if (bCollider)
		{
			AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.FX_PREVIEW1);
			
			Transform pfxDummy = transform.FindChild("PfxDummy");
			if (pfxDummy != null)
			{
				instantiationPosition = FRONTENDCONTROLLER.OverlayCamera.WorldToViewportPoint(pfxDummy.position);
				GameObject burstEffect = Instantiate(m_BurstParticleEffect, FRONTENDCONTROLLER.OverlayCamera.ViewportToWorldPoint(instantiationPosition), Quaternion.identity) as GameObject;
				burstEffect.transform.FindChild("Shadow").position = FRONTENDCONTROLLER.SceneCamera.ViewportToWorldPoint(instantiationPosition);
			}
			
			// Returns true only on a hit, after flagging the balloon for removal.
			m_bDestroy = true;

			return true;
		}

		return false;
	}

	private void AddForce(Vector3 force, bool forceUpdate = false)
	{
		// Only one impulse may be pending at a time; forceUpdate skips both that check and the
		// time gap.
		if (forceUpdate || (!bApplyForce && ((Time.time - fTimeForceApplied) > fTimeForNextForce)))
		{
			// Drops z and scales to length 0.1, so (3, 4, 1) becomes (0.06, 0.08, 0).
			m_NewForce = new Vector3(force.x, force.y).normalized * .1f;

			bApplyForce = true;
		}
	}

	private Vector3 instantiationPosition;
	private RaycastHit info;
	private void DetectHit(Vector2 pos)
	{
		if (!m_bDestroy)
		{
			Ray ray = FRONTENDCONTROLLER.OverlayCamera.ScreenPointToRay(new Vector3(pos.x, pos.y, 0));
			bool bCollider = collider.Raycast(ray, out info, 5.0f);

			if (bCollider)
			{
				// Pushes along the negated hit normal, into the balloon and away from the side the
				// finger touched.
				AddForce(-info.normal);
			}

		}


	}

	#region ForceVersion

	private bool StartSwipe(int id, Vector2 pos)
	{
		DetectHit(pos);
		return true;
	}

	private bool OnSwipe(int id, Vector2 pos)
	{
		DetectHit(pos);
		return true;
	}

	private void OnEnd(int id, Vector2 pos)
	{
		OnSwipe(id, pos);
	}
	#endregion


}
