/*
 * An empty component, flagged to run in edit mode, with no members.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FTP_DIRECTORY_CREATOR : MonoBehaviour {

}
