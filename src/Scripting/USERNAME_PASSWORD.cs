/*
 * Holds two editable string fields, username and password, both empty at start.
 */
using UnityEngine;

public class USERNAME_PASSWORD : MonoBehaviour {

	public string username = string.Empty;
	public string password = string.Empty;
}
