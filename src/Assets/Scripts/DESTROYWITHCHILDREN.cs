using UnityEngine;

public class DESTROYWITHCHILDREN : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	    // Removes this container once its last child is gone, and also when it starts empty.
	    if( transform.GetChildCount() <= 0 )
		{
			Destroy( this.gameObject );
		}
	}
}
