/*
 * Collects the LOCKABLEITEM components beneath it once in Start and refreshes them all on
 * ApplyUnlockState.
 */
using UnityEngine;

public class LOCKABLEITEMROOT : MonoBehaviour 
{
	private LOCKABLEITEM[] m_LocakbleList;
	
	void Start () 
	{
		m_LocakbleList = GetComponentsInChildren<LOCKABLEITEM>();
	}
	
	public void ApplyUnlockState()
	{
		foreach( LOCKABLEITEM item__ in m_LocakbleList)
		    item__.ApplyUnlockState();
	}
}
