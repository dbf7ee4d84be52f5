/*
 * When enabled, writes four vector properties to the shared material, so every renderer using that
 * material is affected. Each vector packs two 2D offsets in texture-coordinate units, made from
 * one texel scaled by Multiplier. For example, 512 and 1.5 give 1.5/512 = 0.0029296875. Within
 * each vector, the second offset is the first turned a quarter turn, (a,b) to (b,-a), and the
 * second and fourth vectors are exact negatives of the first and third.
 */
using UnityEngine;

public class UVOffsetSetter : MonoBehaviour {

	public float Multiplier = 1.5f;
	public float TextureSizeW = 512;
	public float TextureSizeH = 512;

	// Use this for initialization
	void Start() {
		OnEnable();
	}

	void OnEnable() {
		float one_over_w = (1.0f / TextureSizeW) * Multiplier;
		float one_over_h = (1.0f / TextureSizeH) * Multiplier;

		float ONEOVERTEN = 0.271f;
		float ONEOVERASPECT = 0.653f;

		float ONEOVERCHANCE = 0.574f;
		float ONEOVERAMPLITUDE = 1.386f;

		renderer.sharedMaterial.SetVector("_UVOffsets1", new Vector4(ONEOVERTEN * one_over_w, ONEOVERASPECT * one_over_h, ONEOVERASPECT * one_over_w, -ONEOVERTEN * one_over_h));
		renderer.sharedMaterial.SetVector("_UVOffsets2", new Vector4(-ONEOVERTEN * one_over_w, -ONEOVERASPECT * one_over_h, -ONEOVERASPECT * one_over_w, ONEOVERTEN * one_over_h));
		renderer.sharedMaterial.SetVector("_UVOffsets3", new Vector4(ONEOVERAMPLITUDE * one_over_w, ONEOVERCHANCE * one_over_h, ONEOVERCHANCE * one_over_w, -ONEOVERAMPLITUDE * one_over_h));
		renderer.sharedMaterial.SetVector("_UVOffsets4", new Vector4(-ONEOVERAMPLITUDE * one_over_w, -ONEOVERCHANCE * one_over_h, -ONEOVERCHANCE * one_over_w, ONEOVERAMPLITUDE * one_over_h));
	}
}
