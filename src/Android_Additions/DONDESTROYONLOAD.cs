/*
 * Marks its GameObject to survive scene loads, done in Awake.
 */
using UnityEngine;

public class DONDESTROYONLOAD : MonoBehaviour
{
	void Awake()
	{
	    DontDestroyOnLoad( this.gameObject);
	}
}
