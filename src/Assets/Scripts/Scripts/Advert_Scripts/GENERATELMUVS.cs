/*
 * Projects each receiver vertex into the camera's viewport and stores the viewport x and y as the
 * mesh's second UV set. This runs once at Start and again each LateUpdate when IsDynamic is set.
 */
using UnityEngine;

public class GENERATELMUVS : MonoBehaviour {
	public Camera Caster;
	public GameObject Receiver;
	public bool IsDynamic = false;

	void Start()
	{
		GenerateUVs();
	}

	void LateUpdate()
	{
		if(IsDynamic)
		{
			GenerateUVs();
		}
	}
	
	void GenerateUVs () 
	{
		Mesh mesh;
		// In play mode it writes the object's own mesh instance, and in edit mode the shared mesh.
		if (Application.isPlaying)
			mesh = Receiver.GetComponentInChildren<MeshFilter>().mesh;
		else
			mesh = Receiver.GetComponentInChildren<MeshFilter>().sharedMesh;

		Vector3[] verts = mesh.vertices;
		Vector2[] uvs = new Vector2[verts.Length];

		for (int i=0; i<uvs.Length; i++) 
		{
			Vector3 worldPos = Receiver.transform.TransformPoint(verts[i]);
			Vector3 lightSpacePos = Caster.WorldToViewportPoint(worldPos);
			uvs[i] = new Vector2(lightSpacePos.x,lightSpacePos.y);
		}

		mesh.uv2 = uvs;
	}
}
