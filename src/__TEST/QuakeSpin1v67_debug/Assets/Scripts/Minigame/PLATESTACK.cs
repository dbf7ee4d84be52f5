using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Stacks sort by m_iPosID. Comparing against anything else throws.
/// </summary>
public class PLATESTACK : MonoBehaviour, System.IComparable
{
	public int m_iPosID;
	public GameObject[] m_PlatePrefabs;
	public float m_fPlateHeight;
	public int m_iNumPlates;
	
	private Stack m_Plates = new Stack(50);
	
	public PLATESTACK()
	{
	}
	
    public int CompareTo(object obj) {
        PLATESTACK temp = obj as PLATESTACK;
        if (temp != null)
        {
            return this.m_iPosID.CompareTo(temp.m_iPosID);
        }
        else
            throw new System.ArgumentException("Object is not a PLATESTACK");
    }
	// Use this for initialization
	void Start () 
	{
		Reset();
		
	}
	
	public void Reset()
	{
		m_Plates.Clear();
		int iRand = Random.Range( 0, m_PlatePrefabs.Length );
		
		// 0 is always the clean one. if there is a prefab with dirty, that will show up, and so on (erratically) - GROSS
		for ( int i=0; i<m_iNumPlates; i++ )
		{
			// Prefabs cycle in order from a random start. With 3 prefabs and iRand = 2, the plates
			// use 0, 1, 2, 0 and so on.
			GameObject PlatePrefab = m_PlatePrefabs[(++iRand)%m_PlatePrefabs.Length];
			GameObject ThePlate = Instantiate( PlatePrefab ) as GameObject;
			ThePlate.transform.position = transform.position;
			ThePlate.transform.Translate( 0, 0, i*m_fPlateHeight );
			// While the plate is disabled, its Start and InitSpin wait until it is enabled, and
			// Update does nothing.
			ThePlate.GetComponent<PLATE>().enabled = false;
			// The last plate pushed sits highest and is picked first.
			m_Plates.Push( ThePlate );
		}
	}
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public bool HasPlates()
	{
		return m_Plates.Count > 0;
	}
	
	/// <summary>
	/// Returns null once the stack is empty.
	/// </summary>
	public GameObject PickUpPlate()
	{
		if ( m_Plates.Count > 0 )
		{
			return (GameObject)m_Plates.Pop();
		}
		return null;
	}

}
