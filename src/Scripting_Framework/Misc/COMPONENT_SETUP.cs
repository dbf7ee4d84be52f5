/*
 * Setting bDoColliderSetToTriggers makes the next Update turn every collider under each listed
 * root into a trigger, once.
 */
using UnityEngine;

public class COMPONENT_SETUP : MonoBehaviour {

	public GameObject[] GameObjectRoots;

	public bool bDoColliderSetToTriggers = false;

	void Update() {
		if (bDoColliderSetToTriggers) {
			bDoColliderSetToTriggers = false;
			foreach (GameObject go in GameObjectRoots) {
				foreach (Collider c in go.GetComponentsInChildren<Collider>()) {
					c.isTrigger = true;
				}
			}
		}
	}
}
