/*
 * Places a flat shadow at the average position of a list of transforms, pinned to a fixed height,
 * and each LateUpdate turns and squashes it to follow their rotations. Start fills the list with
 * the parent alone unless averaging is on, and in plate mode detaches the shadow from that parent.
 * LateUpdate sets the position first, then the rotation by one of three branches, then the scale.
 * The scale step reads the rotation just written and, in plate mode, the averaged forward
 * direction left in temp2 by the rotation step.
 */
using UnityEngine;

public class BLOBSHADOW : MonoBehaviour {

	public bool CalculateRotation = true;
	public bool CalculateScale = true;
	public bool RunInEditor = false;
	public bool PlateBehaviourZNorm = false;
	public bool AverageTransformCentroid = false;
	public Transform[] TransformCentroidList;
	public bool UseLocalIdentity = true;
	public float FixedHeight = 0.0001f;
	public float MinScale = 0.1f;
	public Vector3 ForwardVector = Vector3.forward;
	public Vector3 RightVector = Vector3.right;
	/// <summary>
	/// Scratch vectors reused every frame; values carry from one step to the next inside
	/// LateUpdate.
	/// </summary>
	Vector3 temp;
	Vector3 temp2;
	Vector3 temp3;
	Vector3 CachedForward = Vector3.forward;
	Vector3 CachedRight = Vector3.right;
	Vector3 CachedUp = Vector3.up;

	// Use this for initialization
	void Start () 
	{
		// The list is captured before the detach below, so the former parent stays the source even
		// after it stops being the parent.
		if(!AverageTransformCentroid)
			TransformCentroidList = new Transform[1]{transform.parent};

		if(PlateBehaviourZNorm)
			transform.parent = null;
	
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		if(PlateBehaviourZNorm)
		{
			// In plate mode a destroyed tracked transform evaluates false, and the shadow destroys
			// itself, because it is no longer parented and would not go with it.
			foreach(Transform t in TransformCentroidList)
			{
				if(!t)
				{
					Destroy(gameObject);
					return;
				}
			}
		}

		temp = Vector3.zero;
		foreach(Transform t in TransformCentroidList)
		{
			temp += t.position;
		}
		// Two transforms at (0,2,0) and (4,6,2) average to (2,4,1), and y then becomes
		// FixedHeight.
		temp /= TransformCentroidList.Length;
		temp.y = FixedHeight;
		gameObject.transform.position = temp;
		
		if(PlateBehaviourZNorm)
		{
			temp2 = Vector3.zero;
			foreach(Transform vector in TransformCentroidList)
			{
				// Averages each tracked transform's rotated forward direction and flattens it to a
				// heading. The threshold keeps LookRotation away from a near-zero vector, for
				// example when the forwards point straight up or cancel each other out.
				temp2 += vector.rotation * CachedForward;
			}
			temp2 /= TransformCentroidList.Length;
			temp3 = temp2;
			temp3.y = 0;
			if(temp3.sqrMagnitude > 0.001f)
			{
				gameObject.transform.rotation = Quaternion.LookRotation(temp3, CachedUp);
			}
			else
			{
				if(UseLocalIdentity)
					gameObject.transform.localRotation = Quaternion.identity;
				else
					transform.rotation = Quaternion.identity;
			}
		}
		else if(CalculateRotation)
		{
			temp2 = Vector3.zero;
			foreach(Transform vector in TransformCentroidList)
			{
				// Averages the Euler angles component by component, then turns the result into a
				// direction through ForwardVector.
				temp2 += vector.rotation.eulerAngles;
			}
			temp2 /= TransformCentroidList.Length;
			temp2 = Quaternion.Euler(temp2)*ForwardVector;
			temp3 = temp2;
			temp3.y = 0;
			if(temp3.sqrMagnitude > 0.0001f)
			{
				gameObject.transform.rotation = Quaternion.LookRotation(temp3, CachedUp);
			}
			else
			{
				if(UseLocalIdentity)
					gameObject.transform.localRotation = Quaternion.identity;
				else
					transform.rotation = Quaternion.identity;
			}
		}
		else // no rotation calc
		{
			if(UseLocalIdentity)
				gameObject.transform.localRotation = Quaternion.identity;
			else
				transform.rotation = Quaternion.identity;
		}


		if(CalculateScale)
		{
			if(PlateBehaviourZNorm)
			{
				// The z scale is 1 minus the absolute dot of the shadow's forward and the averaged
				// forward, clamped to [MinScale,1]. For an averaged forward of (0.6,0.8,0) the
				// shadow faces (1,0,0), the dot is 0.6 and the z scale is 0.4.
				temp = gameObject.transform.rotation * CachedForward;
				temp3.x = 1.0f;
				temp3.y = 1.0f;
				temp3.z = Mathf.Clamp(1.0f - Mathf.Abs(Vector3.Dot(temp, temp2)), MinScale, 1.0f);
				gameObject.transform.localScale = temp3;
			}
			else
			{
				// x and z become signed projections of the averaged RightVector and ForwardVector
				// onto the shadow's axes. Their magnitude is clamped to [MinScale,1] and dot/|dot|
				// keeps the sign, so a dot of -0.05 with MinScale 0.1 gives -0.1.
				temp3.y = 1.0f;

				temp = Vector3.zero;
				foreach(Transform vector in TransformCentroidList)
				{
					temp += vector.rotation * ForwardVector;
				}
				temp /= TransformCentroidList.Length;
				temp2 = gameObject.transform.rotation * CachedForward;
				float dot = Vector3.Dot(temp, temp2);
				temp3.z = Mathf.Clamp(Mathf.Abs(dot), MinScale, 1.0f) * (dot / Mathf.Abs(dot));
				
				temp = Vector3.zero;
				foreach(Transform vector in TransformCentroidList)
				{
					temp += vector.rotation * RightVector;
				}
				temp /= TransformCentroidList.Length;
				temp2 = gameObject.transform.rotation * CachedRight;
				dot = Vector3.Dot(temp, temp2);
				temp3.x = Mathf.Clamp(Mathf.Abs(dot), MinScale, 1.0f) * (dot / Mathf.Abs(dot));

				gameObject.transform.localScale = temp3;
			}
		}

	}
}
