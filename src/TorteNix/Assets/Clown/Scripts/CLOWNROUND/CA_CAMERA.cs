/*
 * Turns a camera toward the player's aim point and gives the throw direction. GetAimPosition casts
 * a ray from the camera through the current drag position, taken from the tutorial or the main
 * round manager. The ray hits a plane facing along -Z, placed at the clown nearest that screen
 * point, or at SceneCenter when no clown is found. Update slerps the rotation a little toward that
 * point and then toward the fixed CamSlerp point. GetPieTrajectory returns the unit vector from
 * the camera to the last aim point.
 */
using UnityEngine;

public class CA_CAMERA : MonoBehaviour {

		
	//Reticule position storage.
	private GameObject m_Reticule;
	Transform m_AimPlanePoint;
	Plane m_AimPlane;
	Vector3 m_vAimPosition;
	public GameObject DebugObject = null;
	Transform DebugTransform = null;
	public Vector3 CamSlerp = new Vector3(0.0f,1.5f,0.0f);
	
	void Start () {

		m_AimPlanePoint = GameObject.Find("SceneCenter").transform;

		m_Reticule = GameObject.FindGameObjectWithTag("Reticule");
		m_AimPlane = new Plane(Vector3.back, m_AimPlanePoint.position);		
	}
	
	// Update is called once per frame
	void Update () {
		
		m_vAimPosition = GetAimPosition();
		Vector3 TargetPos = m_vAimPosition - transform.position;
		
		Quaternion TargetRot = Quaternion.LookRotation(TargetPos);
		
		// Two damped steps per frame: 1% toward the aim, then 5% toward CamSlerp, so the view
		// mostly holds on CamSlerp and drifts with the aim; the turn speed depends on frame rate.
		Quaternion slerp = Quaternion.Slerp(transform.rotation, TargetRot, 0.01f);
			
		Vector3 TargetPos1 = CamSlerp - transform.position;
		
		Quaternion TargetRot1 = Quaternion.LookRotation(TargetPos1);
		transform.rotation = Quaternion.Slerp(slerp, TargetRot1, 0.05f);
		if (DebugTransform && DebugObject)
			DebugObject.transform.position = DebugTransform.position;
		else
		if (DebugObject)
			DebugObject.transform.position = Vector3.one*20;
		}

	public Vector3 GetPieTrajectory()
		{
		return (m_vAimPosition - transform.position).normalized;
		}
	public Vector3 GetAimPosition()
        {
		float enter = 0.0f; //TO SET AIM HEIGHT - USE THIS 

        Vector3 mousepos = Vector3.zero;

		if (TUTORIAL_SWITCH.TutorialActive)
            mousepos = CLOWNAROUNDMANAGER_TUTORIAL.GetDragPosition(false); // doing it this way means can touch anywhere on teeter to scale.
        else
            mousepos = CLOWNAROUNDMANAGER.GetDragPosition(false); // doing it this way means can touch anywhere on teeter to scale.

		Ray ray = camera.ScreenPointToRay(mousepos);

		Plane p = GetAimingPlane(mousepos);
		p.Raycast(ray, out enter);

        return ray.origin + enter * ray.direction;
		}
		
	Plane GetAimingPlane( Vector2 ReticulePos )
		{
		GameObject Closest = null;
		float fSqrDist = float.MaxValue;
		GameObject[] Clowns = GameObject.FindGameObjectsWithTag ("CLOWN");
		foreach (GameObject g in Clowns)
			{
			// Clowns are compared by the squared screen distance of their Bip01 child, and the
			// smallest wins. Example: 9 beats 25, so the nearer one sets the plane.
			Vector2 WorldPos = camera.WorldToScreenPoint(g.transform.FindChild("Bip01").position);
			Vector2 Diff = ReticulePos-WorldPos;
			float current = Diff.sqrMagnitude;
			if (current < fSqrDist )
				{
				Closest = g;
				fSqrDist = current;
				}
			}
		if (Closest)
			{
			DebugTransform = Closest.transform.FindChild("Bip01");
			// The plane passes through the clown's root position, not its Bip01.
			return new Plane(Vector3.back, Closest.transform.position);
			}
		DebugTransform = null;	
		return new Plane(Vector3.back, m_AimPlanePoint.position);
		}
    }
