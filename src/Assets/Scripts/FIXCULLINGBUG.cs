using UnityEngine;

/// <summary>
/// Each frame moves every transform in Meshes to Bip01's position. Start throws if Bip01 is unset
/// or Meshes is empty.
/// </summary>
public class FIXCULLINGBUG : MonoBehaviour 
{

    public Transform Bip01;
    public Transform[] Meshes;

	void Start () 
    {
        if (Bip01 == null || Meshes.Length <= 0)
        {
            throw new System.Exception("Did not get correct children!");
        }
	}
	
	void Update () 
    {
        foreach (Transform t in Meshes)
        {
            t.position = Bip01.position;
        }
	}
}
