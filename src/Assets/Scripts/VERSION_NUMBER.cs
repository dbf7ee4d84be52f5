/*
 * Writes a fixed label into this object's TextMesh on start.
 */
using UnityEngine;

public class VERSION_NUMBER : MonoBehaviour
{
	void Start ()
	{
		GetComponent<TextMesh>().text = "v4.1";
	}
}
