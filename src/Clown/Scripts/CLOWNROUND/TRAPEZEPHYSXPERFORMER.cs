/*
 * Switches a trapeze performer between its animated body and a spawned ragdoll. Update samples the
 * first child's position each frame to estimate a velocity. SwapForRagDoll runs when an outside
 * flag is set, or on trigger contact while PhysX mode is on. It copies the pose onto a ragdoll
 * prefab instance, hides the child renderers and points the camera look-at at the ragdoll, and
 * FixedUpdate then hands the ragdoll root the stored velocity once. SwapForAnimation runs after
 * m_fPhysXSeconds in ragdoll, or on request, and shows the renderers again, retargets the camera
 * and destroys the instance.
 */
using UnityEngine;

public class TRAPEZEPHYSXPERFORMER : MonoBehaviour 
	{
	/// <summary>
	/// The first child's position and frame time for this frame and the previous one, so a velocity
	/// can be derived.
	/// </summary>
	private class POSRECORD
		{
		public Vector3 CurrentPos = new Vector3();
		public Vector3 PrevPos = new Vector3();
		public float TDelta;
		public float PrevTDelta;
		};
	POSRECORD PosRecord = new POSRECORD();
	public bool SwapForRagdollNow;
	public bool SwapForAnimationNow;
	/// <summary>
	/// True while the animated body is shown; false from SwapForRagDoll until SwapForAnimation.
	/// </summary>
	bool m_bNotSwapped = true;
	bool m_bPhysX;
	float m_fPhysXTimer;
	public float m_fPhysXSeconds = 2f;
	public GameObject RagDollPrefab;
	GameObject m_RagDollInstance;
	LOOKAT CamLookat =  null;
	bool bAddVelocity;
	Vector3 Vel;
	Rigidbody dest;
	public Transform LastSource;
	public Transform LastDest;
	
	void Start()
		{
		if (GameObject.Find("CameraSetup"))
			CamLookat = GameObject.Find("CameraSetup").GetComponent<LOOKAT>();
		}

	// Update is called once per frame
	void Update () 
		{
		if (SwapForRagdollNow)
			{
			SwapForRagdollNow = false;
			SwapForRagDoll();
			}
		if (SwapForAnimationNow)
			{
			SwapForAnimationNow = false;
			SwapForAnimation();
			}
		// The current sample moves into the previous slot before the new one is read, which makes
		// CurrentPos minus PrevPos a one-frame step.
		PosRecord.PrevPos.x = PosRecord.CurrentPos.x;
		PosRecord.PrevPos.y = PosRecord.CurrentPos.y;
		PosRecord.PrevPos.z = PosRecord.CurrentPos.z;
		PosRecord.PrevTDelta = PosRecord.TDelta;


		PosRecord.CurrentPos.x = transform.GetChild(0).position.x;
		PosRecord.CurrentPos.y = transform.GetChild(0).position.y;
		PosRecord.CurrentPos.z = transform.GetChild(0).position.z;
		PosRecord.TDelta = Time.deltaTime;		
		
		// Vel is refreshed only while animated and moving, so a still frame keeps the last value.
		// Example: a 0.1 unit step over 0.02 s gives 5 units per second.
		if (m_bNotSwapped && PosRecord.CurrentPos != PosRecord.PrevPos)
			Vel = (PosRecord.CurrentPos - PosRecord.PrevPos)/PosRecord.TDelta;
		
		// see if we've been in ragdoll too
		// long
		if (!m_bNotSwapped)
			{
			m_fPhysXTimer += Time.deltaTime;
			if (m_fPhysXTimer > m_fPhysXSeconds)
				SwapForAnimation();
			}
		else
			m_fPhysXTimer = 0.0f;
		}
	public void ActivatePhysx()
		{
		m_bPhysX = true;
		rigidbody.isKinematic = false;
		// Velocity is the last position step divided by the earlier frame's delta.
		rigidbody.velocity = (PosRecord.CurrentPos - PosRecord.PrevPos)/PosRecord.PrevTDelta;
		}
	public void DectivatePhysx()
		{
		m_bPhysX = false;
		rigidbody.isKinematic = true;
		}
	void OnTriggerEnter(Collider other)
		{
		// SwapForRagDoll clears m_bNotSwapped at once, so repeated trigger calls spawn one
		// ragdoll.
		if (m_bPhysX && m_bNotSwapped)
			{
			SwapForRagDoll();
			}
		}
	void OnTriggerStay(Collider other)
		{
		if (m_bPhysX && m_bNotSwapped)
			{
			SwapForRagDoll();
			}
		}
	void SwapForRagDoll()
		{
		m_bNotSwapped = false;
		m_RagDollInstance = Instantiate(RagDollPrefab) as GameObject;
		Transform RagDollTransform = m_RagDollInstance.transform;
		RagDollTransform.position = transform.position;
		RagDollTransform.rotation = transform.rotation;
		// The pose is copied before the renderers are hidden and the body moved, so the ragdoll
		// starts where the animation was.
		CopyLocalTransforms(transform, RagDollTransform);
		
		int iChildCount = transform.GetChildCount();
		for (int i=0; i<iChildCount; i++)
			{
			if (transform.GetChild(i).gameObject.renderer)
				transform.GetChild(i).gameObject.renderer.enabled = false;
			}
		rigidbody.isKinematic = true;
		// The velocity goes onto the ragdoll's first child rigidbody in the next FixedUpdate, not
		// here.
		bAddVelocity = true;
		dest = RagDollTransform.GetChild(0).rigidbody;
		if (CamLookat)
			CamLookat.m_Transforms[1] = RagDollTransform.GetChild(0);

		// The animated body is parked at a fixed point and loops its idle while the ragdoll is in
		// use.
		transform.position = new Vector3(-7.0f, 8.0f, 0.0f);
		GetComponent<ANIMATIONWRAPPER>().PlayNow("Idle",WrapMode.Loop);
		}
		void FixedUpdate()
			{
			if (bAddVelocity)
				{
				bAddVelocity = false;
				if (dest)
					{
					dest.velocity = Vel;
					// Sets the velocity, then adds the same vector as an impulse, so the final
					// speed depends on the body's mass.
					dest.AddForce(Vel, ForceMode.Impulse);	
					}
				}
			}
	
	void SwapForAnimation()
		{
		m_bNotSwapped = true;
		int iChildCount = transform.GetChildCount();
		for (int i=0; i<iChildCount; i++)
			{
			if (transform.GetChild(i).gameObject.renderer)
				transform.GetChild(i).gameObject.renderer.enabled = true;
			}	
			
		if (CamLookat)
			CamLookat.m_Transforms[1] = transform.GetChild(0);
		
		Destroy(m_RagDollInstance);
		}
	void CopyLocalTransforms (Transform source, Transform dest)
		{
		LastSource = source;
		LastDest = dest;
		int iChildCount = source.GetChildCount();
		
		for (int i=0; i<iChildCount; i++)
			{
			// Walks both hierarchies depth first by child index, so dest needs matching children
			// in the same order; children are copied before their parent.
			CopyLocalTransforms(source.GetChild(i), dest.GetChild(i));
			}

		dest.localPosition = source.localPosition;
		dest.localRotation = source.localRotation;
		}
	}
