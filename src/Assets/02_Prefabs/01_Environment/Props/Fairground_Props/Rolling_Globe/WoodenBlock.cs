using UnityEngine;

public class WOODENBLOCK : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void Init( Vector3 vVel )
	{
		rigidbody.AddForce(vVel);
	}
}
