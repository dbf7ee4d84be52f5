/*
 * Holds a menu state for other code to read from this object.
 */
using UnityEngine;

public class STATECHANGE : MonoBehaviour
{
	public FRONTENDCONTROLLER.MenuState		m_StateChange;
}
