/*
 * Exposes a GUIText slot in the inspector and does nothing else.
 */
using UnityEngine;
using GestureDetectCs;

public class KEYBOARDTESTING : MonoBehaviour {

	public GUIText	outputview;
}

namespace GestureDetectCs
{
}
