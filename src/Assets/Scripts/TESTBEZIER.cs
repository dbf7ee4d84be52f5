/*
 * When DoNow is set, deletes every object tagged Respawn, then builds a QUADBEZIER from the Bez0,
 * Bez1 and Bez2 positions. It spawns a copy of Point at each GetPointAt sample as the parameter
 * steps by 0.01 from 0 to 1.
 */
using UnityEngine;

public class TESTBEZIER : MonoBehaviour {
	public bool DoNow=false;
	public GameObject Point=null;
	public GameObject Bez0=null;
	public GameObject Bez1=null;
	public GameObject Bez2=null;
	
		
	void Start () {
		
	}
	// Update is called once per frame
	void Update () {
		if (DoNow)
		{
			DoNow=false;
			
			GameObject[] OldOnes = GameObject.FindGameObjectsWithTag("Respawn");
			foreach (GameObject cur in OldOnes)
			{
				DestroyImmediate(cur);
			}
			
			QUADBEZIER b = new QUADBEZIER(Bez0.transform.position, Bez1.transform.position, Bez2.transform.position);
			
			for (float i=0.0f;i<=1.0f;i+=0.01f)
			{
				Instantiate(Point, b.GetPointAt(i), Quaternion.identity);
			}
		}
	}
}
