/*
 * Turns on every renderer on, or under, any collider that enters this trigger.
 */
using UnityEngine;

public class JUGGLEBALLRENDERENABLE : MonoBehaviour 
{
	void OnTriggerEnter(Collider other)
	{
		foreach (Renderer r in other.gameObject.GetComponentsInChildren<Renderer>())
		{
			r.enabled = true;
		}
	}
}
