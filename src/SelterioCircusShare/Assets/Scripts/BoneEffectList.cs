/*
 * Plain data pairing a bone with the vertices it influences.
 */
using UnityEngine;

public struct VertexWeight
{
	public int 		vIdx;
	public float 	fWeight;
	public Vector3	bindPos;
};
public struct BoneEffectList
{
	public Transform 	m_Bone;
	public VertexWeight[] Effects;
};
