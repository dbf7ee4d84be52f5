/*
 * Gives groups of objects increasing render queue values. Start reads the queue from the shared
 * material of the first renderer under the first object of layer 0. That object's layer gets this
 * base value, and each later layer gets LayerIncrement more. Settings are written through each
 * renderer's own material, only in play mode, and OnEnable reapplies them. DoSearchChildren can
 * fill a layer by scanning this transform's hierarchy for names matching the two filters.
 */
using UnityEngine;

[System.Serializable]
public class RenderLayer {
	public GameObject[] ObjectsInLayer;
}

public class RENDER_LAYERING : MonoBehaviour {

	public RenderLayer[] GameObjectRenderLayers;

	public bool SetupNow = false;
	public bool FillFromSearch = false;
	public int LayerNumber = 0;
	public bool TraverseChildren = true;
	public int LayerIncrement = 1;

	public string NameContains = string.Empty;
	public string NameDoesNotContain = string.Empty;

	// Use this for initialization
	void Start () {
		if (GameObjectRenderLayers == null || GameObjectRenderLayers.Length == 0 || GameObjectRenderLayers[0] == null
			|| GameObjectRenderLayers[0].ObjectsInLayer == null || GameObjectRenderLayers[0].ObjectsInLayer.Length == 0
			|| !GameObjectRenderLayers[0].ObjectsInLayer[0]) return;
		Renderer baserend = GameObjectRenderLayers[0].ObjectsInLayer[0].GetComponentInChildren<Renderer>();
		if (baserend == null) return;
		int basequeue = baserend.sharedMaterial.renderQueue;
		if (GameObjectRenderLayers != null) {
			foreach (RenderLayer rl in GameObjectRenderLayers) {
				if (rl.ObjectsInLayer != null) {
					foreach (GameObject g in rl.ObjectsInLayer) {
						if (g) {
							DoRenderQueueSet(g.transform, basequeue);
						}
					}
				}
				// The base advances even for layers with no object list, so layer i always gets
				// base plus i times LayerIncrement. For example, with base 3000, increment 1 and
				// three layers, the layers get 3000, 3001 and 3002.
				basequeue += LayerIncrement;
			}
		}
	}

	void OnEnable() {
		Start();
	}

	/// <summary>
	/// Reused across the recursion, and assigned before each use.
	/// </summary>
	Renderer rend = null;
	void DoRenderQueueSet(Transform root, int queuenum) {
		// set the renderer's material
		if ((rend = root.renderer) != null) {
			if (Application.isPlaying) {
				rend.material.renderQueue = queuenum;
			}
		}

		if (TraverseChildren) {
			int max = root.GetChildCount();
			for (int j = 0; j < max; ++j) {
				DoRenderQueueSet(root.GetChild(j), queuenum);
			}
		}
	}

	void DoSearchChildren() {
		if (GameObjectRenderLayers == null) GameObjectRenderLayers = new RenderLayer[0];

		System.Collections.Generic.List<GameObject> newlist = new System.Collections.Generic.List<GameObject>();
		SearchChildren(ref newlist, transform);
		if (newlist.Count > 0) {
			// enlarge to fit at least enough room
			if (GameObjectRenderLayers.Length <= LayerNumber) {
				RenderLayer[] nlay = new RenderLayer[LayerNumber+1];
				for (int i = 0; i < GameObjectRenderLayers.Length; ++i) {
					nlay[i] = GameObjectRenderLayers[i];
				}
				GameObjectRenderLayers = nlay;
			}

			RenderLayer rl = GameObjectRenderLayers[LayerNumber];
			int previous_total = 0;
			if (rl != null) {
				if (rl.ObjectsInLayer != null) previous_total = rl.ObjectsInLayer.Length;
			}

			// The layer is replaced by a new one holding the earlier objects first and then the
			// found ones. With 2 existing objects and 3 found, it holds 5, and duplicates are
			// kept.
			GameObjectRenderLayers[LayerNumber] = new RenderLayer();
			GameObjectRenderLayers[LayerNumber].ObjectsInLayer = new GameObject[previous_total + newlist.Count];
			for (int i = 0; i < previous_total; ++i) {
				GameObjectRenderLayers[LayerNumber].ObjectsInLayer[i] = rl.ObjectsInLayer[i];
			}

			GameObject[] newgolist = newlist.ToArray();
			for (int i = 0; i < newlist.Count; ++i) {
				GameObjectRenderLayers[LayerNumber].ObjectsInLayer[(i + previous_total)] = newgolist[i];
			}
		}
	}

	void SearchChildren(ref System.Collections.Generic.List<GameObject> FoundList, Transform root) {
		string ltName = root.name;
		// The search checks this transform itself as well as every descendant.
		if (ltName.Contains(NameContains) && !ltName.Contains(NameDoesNotContain)) {
			FoundList.Add(root.gameObject);
		}
		int max = root.GetChildCount();
		for (int i = 0; i < max; ++i) {
			SearchChildren(ref FoundList, root.GetChild(i));
		}
	}
}
