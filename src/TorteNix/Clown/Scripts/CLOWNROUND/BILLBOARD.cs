using UnityEngine;

//rotates the object to face the target
public class BILLBOARD : MonoBehaviour 
	{
	
	public GameObject LookAt;

	// Update is called once per frame
	void Update () 
		{
		Vector3 LookPos = LookAt.transform.position;
		
		// LookAt must be assigned, and not at this object's position, or LookRotation gets a zero
		// vector.
		Vector3 Relative = LookPos - transform.position;
		transform.rotation = Quaternion.LookRotation( Relative );
		}
	}
