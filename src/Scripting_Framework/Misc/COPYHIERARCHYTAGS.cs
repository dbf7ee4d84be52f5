/*
 * Setting DoNow copies each source node's tag onto the destination node at the same child-index
 * path, once, stopping wherever either hierarchy runs out of children.
 */
using UnityEngine;
using System;

public class COPYHIERARCHYTAGS : MonoBehaviour {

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
		dest.tag = source.tag;

		int max = Math.Min(source.GetChildCount(), dest.GetChildCount());
		for (int i = 0; i < max; ++i) {
			Recurse(source.GetChild(i), dest.GetChild(i));
		}
	}
}
