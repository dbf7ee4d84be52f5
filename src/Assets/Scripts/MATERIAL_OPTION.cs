/*
 * Swaps this object's shared material for the MaterialOptions entry at idx.
 */
using UnityEngine;

public class MATERIAL_OPTION : MonoBehaviour 
{
    public  Material[] MaterialOptions;

	public void SetOption (int idx)
	{
		renderer.sharedMaterial=MaterialOptions[idx];
	}
}
