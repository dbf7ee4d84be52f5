/*
 * Deletes its own object at Start when m_bIsForFullGame is set.
 */
using UnityEngine;

public class GAMESIZEKILLER : MonoBehaviour
{
	public bool m_bIsForFullGame = true;
	
	private void Start()
	{
		if(m_bIsForFullGame)
		{
			DestroyImmediate(gameObject);
		}
	}
}
