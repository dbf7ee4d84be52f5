/*
 * At start, sets the render queue of each listed object to one above the mask object's shared
 * material, so they draw right after the mask; with bRecursive set, every renderer under each
 * object, itself included, is changed.
 */
using UnityEngine;

public class MASKING_SETUP : MonoBehaviour {

	public GameObject   MaskObject;
	public GameObject[] ObjectsBeingMasked;
	public bool         bRecursive;
	
	// Use this for initialization
	void Start () {

		foreach( GameObject Obj in ObjectsBeingMasked )
		{	
			if( bRecursive )
			{
				foreach( Renderer render in Obj.GetComponentsInChildren<Renderer>() )
				{
					// Reading material gives each renderer its own material instance, so objects
					// sharing the original material are not changed.
					render.material.renderQueue = MaskObject.renderer.sharedMaterial.renderQueue + 1;
				}
			}
			else
			{
				Obj.renderer.material.renderQueue = MaskObject.renderer.sharedMaterial.renderQueue + 1;
			}

	
		}
	}
}
