/*
 * Computes the same viewport-projected UVs for a skinned mesh by doing the skinning on the CPU.
 * Start turns the per-vertex bone weights into per-bone lists of vertex index, weight and
 * bone-space position. GenerateUVs rebuilds world positions from those lists each frame, projects
 * them through Caster and writes uv2 on the shared mesh. Outside play mode it re-runs Start at
 * most once a second.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One bone's influence on one vertex, holding the vertex position in that bone's bind space.
/// </summary>
public struct VertexWeight
{
	public int vIdx;
	public float fWeight;
	public Vector3 bindPos;
}

public struct BoneEffectList
{
	public VertexWeight[] Effects;
	public Transform m_Bone;
}

public class GENERATELMUVSSKIN : MonoBehaviour {
	public Camera Caster;
	public SkinnedMeshRenderer Receiver;
	BoneEffectList[] Bones;
	Vector3[] SkinnedVertices;
	Vector2[] uvs;

	System.DateTime lastUpdate;

	void Start()
	{
		int BoneCount = Receiver.bones.Length;
		int VertexCount = Receiver.sharedMesh.vertices.Length;
		Bones = new BoneEffectList[BoneCount];
		SkinnedVertices = new Vector3[Receiver.sharedMesh.vertices.Length];
		uvs = new Vector2[SkinnedVertices.Length];
		System.Collections.ArrayList[] Skins = new System.Collections.ArrayList[BoneCount];
		for(int i=0;i<BoneCount;i++)
		{
			Skins[i] = new System.Collections.ArrayList();
		}

		for(int i=0; i<VertexCount;i++)
		{
			BoneWeight bw = Receiver.sharedMesh.boneWeights[i];
			// The struct is reused for up to four influences; ArrayList boxes a copy on each Add,
			// so the entries stay distinct.
			VertexWeight vw = new VertexWeight();
			vw.vIdx = i;
			if(bw.weight0!=0)
			{
				// The bind pose moves the vertex into bone space. A vertex weighted 0.7 and 0.3
				// lands in two bone lists.
				vw.bindPos = Receiver.sharedMesh.bindposes[bw.boneIndex0].MultiplyPoint3x4(Receiver.sharedMesh.vertices[i]);
				vw.fWeight = bw.weight0;
				Skins[bw.boneIndex0].Add(vw);
			}
			if(bw.weight1!=0)
			{
				vw.bindPos = Receiver.sharedMesh.bindposes[bw.boneIndex1].MultiplyPoint3x4(Receiver.sharedMesh.vertices[i]);
				vw.fWeight = bw.weight1;
				Skins[bw.boneIndex1].Add(vw);
			}
			if(bw.weight2!=0)
			{
				vw.bindPos = Receiver.sharedMesh.bindposes[bw.boneIndex2].MultiplyPoint3x4(Receiver.sharedMesh.vertices[i]);
				vw.fWeight = bw.weight2;
				Skins[bw.boneIndex2].Add(vw);
			}
			if(bw.weight3!=0)
			{
				vw.bindPos = Receiver.sharedMesh.bindposes[bw.boneIndex3].MultiplyPoint3x4(Receiver.sharedMesh.vertices[i]);
				vw.fWeight = bw.weight3;
				Skins[bw.boneIndex3].Add(vw);
			}
		}

		for(int i=0;i<BoneCount;i++)
		{
			Bones[i].Effects = new VertexWeight[Skins[i].Count];
			Skins[i].CopyTo(Bones[i].Effects);
			Bones[i].m_Bone = Receiver.bones[i];
		}

		if (Application.isPlaying)
			GenerateUVs();
	}

	// Update is called once per frame
	void LateUpdate () {
		GenerateUVs();
	}
	void GenerateUVs()
	{
		if(!Application.isPlaying)
		{
			// lastUpdate starts at the default DateTime, so the first edit-mode call rebuilds at
			// once.
			if((System.DateTime.Now - lastUpdate).TotalSeconds<1)
				return;

			Start();
			lastUpdate = System.DateTime.Now;
		}

		for(int i=0;i<SkinnedVertices.Length;i++)
		{
			// Zeroed first because the loop below accumulates weighted sums into these entries.
			SkinnedVertices[i].x = 0.0f;
			SkinnedVertices[i].y = 0.0f;
			SkinnedVertices[i].z = 0.0f;
		}

		for(int i=0;i<Bones.Length;i++)
		{
			foreach(VertexWeight vw in Bones[i].Effects)
			{
				// Bone positions (1,0,0) at weight 0.7 and (2,0,0) at weight 0.3 sum to (1.3,0,0).
				SkinnedVertices[vw.vIdx] += Bones[i].m_Bone.TransformPoint(vw.bindPos) * vw.fWeight;
			}
		}

		for(int i=0; i<uvs.Length;i++)
		{
			Vector3 lightSpacePos = Caster.WorldToViewportPoint(SkinnedVertices[i]);
			uvs[i].x = lightSpacePos.x;
			uvs[i].y = lightSpacePos.y;
		}
		// Assigns to the shared mesh, so every user of that mesh asset sees these UVs.
		Receiver.sharedMesh.uv2 = uvs;
	}
}
