/*
 * Tags itself "Marker" on Awake and follows its target's position each render.
 */
using UnityEngine;

public class TARGETTRIGGER : MonoBehaviour {
	
	public Transform target = null;
	
	void Awake() {
		tag = "Marker";
	}
	
	public void OnRenderObject() {
		if(target) {
			transform.position = target.position;
		}
	}
}
