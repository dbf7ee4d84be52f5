using UnityEngine;

/// <summary>
/// Aims at the performer with an offset and maps the performer's place in one box to the matching
/// place in another.
/// </summary>
public class RGCAMERA : MonoBehaviour
{
	public Transform PerformerBip01;
	public BoxCollider PerformerTravelBounds = null;
	public BoxCollider CameraTravelBounds = null;

	public float m_LookXOff = 0f;
	public float m_LookYOff = 0f;

	public float m_fRotSpeed = 0.01f;
	public float m_fMovSpeed = 0.01f;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame 
	void Update ()
	{
		Vector3 vLookAtPerformer = PerformerBip01.position;
		vLookAtPerformer.y += m_LookYOff;
		vLookAtPerformer.x += m_LookXOff;

		Vector3 vDir = vLookAtPerformer - transform.position;

		Quaternion qWant = Quaternion.LookRotation(vDir);

		// Closes a fixed fraction of the gap each frame, so 0.01 moves one percent of the way per
		// frame whatever the frame time.
		transform.rotation = Quaternion.Slerp(transform.rotation, qWant, m_fRotSpeed);

		// ==== Camera matching to bounds example

		// Get the normalised distance in the XYZ
		Bounds bPerformerTravelBounds = PerformerTravelBounds.bounds;
		Vector3 vDistBetweenPerformerTravelBounds = bPerformerTravelBounds.max - bPerformerTravelBounds.min;

		Vector3 vLerpValue = PerformerBip01.position - bPerformerTravelBounds.min; // Vector from the min of the first volume
		// Fraction 0 to 1 per axis inside the performer box; e.g. halfway along x gives 0.5.
		vLerpValue.x /= vDistBetweenPerformerTravelBounds.x; // Normalise
		vLerpValue.y /= vDistBetweenPerformerTravelBounds.y;
		vLerpValue.z /= vDistBetweenPerformerTravelBounds.z;

		// Convert that lerp value into the new XYZ value
		Bounds bCameraTravelBounds = CameraTravelBounds.bounds;
		Vector3 vDistBetweenCamTravelBounds = bCameraTravelBounds.max - bCameraTravelBounds.min;
		
		Vector3 vNewPosition = vLerpValue;
		vNewPosition.x *= vDistBetweenCamTravelBounds.x;
		vNewPosition.y *= vDistBetweenCamTravelBounds.y;
		vNewPosition.z *= vDistBetweenCamTravelBounds.z;
		// The same fraction applied inside the camera box, so 0.5 on an axis lands at the box
		// centre.
		vNewPosition += bCameraTravelBounds.min;

		transform.position = Vector3.Slerp(transform.position, vNewPosition, m_fMovSpeed);
	}
}
