/*
 * Once at start, shifts the render queue of each listed object's renderer by iOffset, or of every
 * renderer beneath it when bRecursive is set.
 */
using UnityEngine;

public class RENDERQUEUE_OFFSET : MonoBehaviour
{
	public GameObject[] Objects;
	public bool bRecursive;
	public int iOffset;
	
	// Use this for initialization
	void Start ()
	{
		foreach (GameObject obj in Objects)
		{
			if (obj)
			{
				if (bRecursive)
				{
					foreach (Renderer r in obj.GetComponentsInChildren<Renderer>())
					{
						// Reading material gives the renderer its own instance. The offset is
						// added to the shared value, and other users of the shared material keep
						// their queue.
						r.material.renderQueue = r.sharedMaterial.renderQueue + iOffset;
					}
				}
				else
				{
					obj.renderer.material.renderQueue = obj.renderer.sharedMaterial.renderQueue + iOffset;
				}
			}
		}
	}
}
