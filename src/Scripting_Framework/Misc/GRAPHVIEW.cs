/*
 * Draws graphs as 256 point objects per graph, parented to MainCamera. CreateGraph and SetPoint
 * read the static instance that Start sets, so Start must run first. Graph ids are handed out in
 * order from the current graph count.
 */
using UnityEngine;
using System.Collections.Generic;

public class GRAPHVIEW : MonoBehaviour {

	private struct POINTONGRAPH {
		public float y;
		public GameObject point;
	}

	private static GRAPHVIEW sm_This = null;
	public GameObject PointPrefab = null;
	public Camera MainCamera = null;

	private static Dictionary<int, POINTONGRAPH[]> Graphs = new Dictionary<int, POINTONGRAPH[]>();

	public float YScale = 1.0f;
	public float YOffset = 0.0f;
	private float currScale;
	private float currOffset;

	void Start () {
		sm_This = this;
	}

	private static Vector3 cache = new Vector3(0, 0, 0.4f);
	static public int CreateGraph(Color col) {
		int graph_num = Graphs.Count;
		POINTONGRAPH[] g = new POINTONGRAPH[256];
		Graphs[graph_num] = g;
		for (int i = 0; i < 256; ++i) {
			g[i] = new POINTONGRAPH();
			g[i].point = Instantiate(sm_This.PointPrefab) as GameObject;
			g[i].point.transform.parent = sm_This.MainCamera.transform;
			g[i].point.transform.localRotation = Quaternion.identity;
			g[i].point.transform.localPosition = new Vector3(0, 0, 0.4f);
			g[i].point.transform.localScale = new Vector3(0.002f, 0.002f, 0.0f);

			g[i].point.renderer.material.color = col;
			g[i].point.renderer.material.renderQueue = 6000;

			SetPoint(graph_num, i, 0.0f);
		}
		return graph_num;
	}

	void Update() {
		// currScale starts at 0, so the first Update with YScale 1 repositions every point.
		if (currScale != YScale || currOffset != YOffset) {
			currScale = YScale;
			currOffset = YOffset;
			int max = Graphs.Count;
			for (int i = 0; i < 256; ++i) {
				for (int j = 0; j < max; ++j) {
					SetPointGO(j, i);
				}
			}
		}
	}

	static public void SetPoint(int ID, int t, float y) {
		// Indexes outside 0 to 255 are clamped, so t=300 writes slot 255.
		int clamped = Mathf.Clamp(t, 0, 255);
		Graphs[ID][clamped].y = y;
		SetPointGO(ID, clamped);
	}

	static private void SetPointGO(int ID, int t) {
		float x = (float)t;
		// Spreads slots across -0.4 to 0.4 in camera-local x: t=0 gives -0.4 and t=255 gives 0.4.
		// With y=2, YOffset 1 and YScale 0.1, local y is 0.3.
		cache.x = -0.4f + 0.8f * (x / 255.0f);
		cache.y = (Graphs[ID][t].y + sm_This.YOffset) * sm_This.YScale;
		Graphs[ID][t].point.transform.localPosition = cache;
	}
}
