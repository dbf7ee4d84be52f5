/*
 * Draws the child trail one render-queue slot after the child sphere's material.
 */
using UnityEngine;

public class DRAGGESTURE_VISUAL : MonoBehaviour {
	// Use this for initialization
	void Start () {
		TrailRenderer trail = transform.FindChild("FingerPos_Trail").GetComponent<TrailRenderer>();
		trail.material.renderQueue = transform.FindChild("Sphere").renderer.sharedMaterial.renderQueue + 1;
	}
}
