/*
 * Setting DoNow while Source and Destination are both assigned makes the next Update copy physics
 * setup from one hierarchy to the other, once, because the flag is cleared first. Recurse walks
 * both trees in parallel, pairing children by index. For each pair it adds to the destination node
 * a new primitive collider, rigidbody and character joint that match those on the source node.
 * Components are always added, never found and updated on the destination.
 */
using UnityEngine;
using System;

public class COPYHIERARCHYCOMPONENTS : MonoBehaviour {

	public GameObject Source = null;
	public GameObject Destination = null;
	public bool DoNow = false;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

		if (DoNow && Source && Destination) {
			DoNow = false;

			Recurse(Source.transform, Destination.transform);
		}
	}

	void Recurse(Transform source, Transform dest) {
		// dont care about: meshcollider, meshfilter, meshrenderer, weapon ----> ignore!
		if (source.GetComponent<BoxCollider>() != null) {
			// Only the first of box, capsule or sphere collider found on the source is copied, in
			// that order of checks.
			BoxCollider b = dest.gameObject.AddComponent<BoxCollider>();
			b.center = source.GetComponent<BoxCollider>().center;
			b.size = source.GetComponent<BoxCollider>().size;
		}
		else if (source.GetComponent<CapsuleCollider>() != null) {
			CapsuleCollider b = dest.gameObject.AddComponent<CapsuleCollider>();
			b.radius = source.GetComponent<CapsuleCollider>().radius;
			b.height = source.GetComponent<CapsuleCollider>().height;
			b.direction = source.GetComponent<CapsuleCollider>().direction;
			b.center = source.GetComponent<CapsuleCollider>().center;
		}
		else if (source.GetComponent<SphereCollider>() != null) {
			SphereCollider b = dest.gameObject.AddComponent<SphereCollider>();
			b.radius = source.GetComponent<SphereCollider>().radius;
			b.center = source.GetComponent<SphereCollider>().center;
		}


		if (source.rigidbody != null) {
			// The rigidbody read below is the one just added, so its settings are copied field by
			// field from the source body.
			dest.gameObject.AddComponent<Rigidbody>();
			dest.rigidbody.mass = source.rigidbody.mass;
			dest.rigidbody.drag = source.rigidbody.drag;
			dest.rigidbody.angularDrag = source.rigidbody.angularDrag;
			dest.rigidbody.useGravity = source.rigidbody.useGravity;
			dest.rigidbody.isKinematic = source.rigidbody.isKinematic;
			dest.rigidbody.interpolation = source.rigidbody.interpolation;
			dest.rigidbody.collisionDetectionMode = source.rigidbody.collisionDetectionMode;
			dest.rigidbody.constraints = source.rigidbody.constraints;
		}

		if (source.GetComponent<CharacterJoint>() != null) {
			CharacterJoint sj = source.GetComponent<CharacterJoint>();
			CharacterJoint dj = dest.gameObject.AddComponent<CharacterJoint>();

			// The connected body is matched by name against the destination joint's ancestors,
			// nearest first. If the source has no connected body, or no ancestor has that name,
			// the new joint's connected body is not set.
			string n = sj.connectedBody != null ? sj.connectedBody.name : null;
			// find the object
			for (Transform g = dj.transform.parent; g != null; g = g.parent) {
				if (g.name == n) {
					dj.connectedBody = g.rigidbody;
					break;
				}
			}

			dj.anchor = sj.anchor;
			dj.axis = sj.axis;
			dj.swingAxis = sj.swingAxis;
			dj.lowTwistLimit = sj.lowTwistLimit;
			dj.highTwistLimit = sj.highTwistLimit;
			dj.swing1Limit = sj.swing1Limit;
			dj.swing2Limit = sj.swing2Limit;
			dj.breakForce = sj.breakForce;
			dj.breakTorque = sj.breakTorque;
		}

		// Children are paired by index. With 3 source children and 2 destination children, only
		// the first two pairs are visited.
		int max = Math.Min(source.GetChildCount(), dest.GetChildCount());
		for (int i = 0; i < max; ++i) {
			Recurse(source.GetChild(i), dest.GetChild(i));
		}
	}
}
