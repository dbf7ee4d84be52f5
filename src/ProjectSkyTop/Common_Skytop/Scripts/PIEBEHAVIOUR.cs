/*
 * Launches a pie with a single forward force on its first physics step. The pie is destroyed once
 * it travels past a set distance, or when a tap, finger-down or drag hits its collider; on a hit,
 * broken-pie and particle prefabs spawn in its place.
 */
using UnityEngine;

public class PIEBEHAVIOUR : MonoBehaviour
{

	public GameObject m_BrokenPiePrefab;
	public GameObject m_PfxPiePrefab;

	public float m_DistanceFromCameratillDeath;

	private bool bFired;
	private bool bRelease;

	private Vector3 m_InitialPosition;
	// Use this for initialization
	void Start()
	{										

		TOUCHINPUT.RegisterDragCallbacks(Swish, Swish, EndSwish);
				
		TOUCHINPUT.RegisterFingerDownCallback(Touch);
		TOUCHINPUT.RegisterTapCallback(Touch);

		m_InitialPosition = transform.position;
	}

	// Update is called once per frame
	void Update()
	{

		// Distance is measured from the spawn position, not from a camera.
		if ((m_InitialPosition - transform.position).magnitude > m_DistanceFromCameratillDeath)
		{
			bRelease = true;
		}

	}

	void FixedUpdate()
	{
		if (!bFired)
		{
			rigidbody.AddRelativeForce( Vector3.forward * 400 );
			bFired = true;
		}

		// Destruction happens on the physics step after release is flagged.
		if (bRelease)
		{
			Release();
		}
	}

	void OnDestroy()
	{
		TOUCHINPUT.UnRegisterDragCallbacks(Swish, Swish, EndSwish);
		TOUCHINPUT.UnRegisterFingerDownCallback(Touch);
		TOUCHINPUT.UnRegisterTapCallback(Touch);

	}


	private void Release()
	{
		Destroy(gameObject);
	}

	private RaycastHit info;
	private bool detechHit(Vector2 pos)
	{
		
		// Once release is flagged, later input is ignored, so the break prefabs spawn at most
		// once.
		if (!bRelease)
		{
			Ray ray = FRONTENDCONTROLLER.SceneCamera.ScreenPointToRay(new Vector3(pos.x, pos.y, 0));
			bool bCollider = collider.Raycast(ray, out info, 5.0f);

			if (bCollider)
			{
				bRelease = true;
				if (m_BrokenPiePrefab != null)
				{
					Instantiate(m_BrokenPiePrefab, transform.position, transform.rotation);
				}

				if (m_PfxPiePrefab != null)
				{
					Instantiate(m_PfxPiePrefab, transform.position, transform.rotation);
				}


				return true;

			}
		}

		return false;
	}

	#region InputFunctions

	private bool Swish(int id, Vector2 position)
	{

		// Returns false on a hit and true otherwise.
		return !detechHit(position);
	}

	private void EndSwish(int id, Vector2 position)
	{
		detechHit(position);
	}

	private void Touch(Vector2 position)
	{
		detechHit(position);
	}

	#endregion

}
