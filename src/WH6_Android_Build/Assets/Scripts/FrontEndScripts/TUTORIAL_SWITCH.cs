/*
 * Holds a global static flag for whether the tutorial is active.
 */
using UnityEngine;

public class TUTORIAL_SWITCH : MonoBehaviour
{
	public static bool TutorialActive { get; set; }
}
