/*
 * Each frame copies copyme's local position and rotation onto this object, and does nothing while
 * copyme is unset.
 */
using UnityEngine;

public class COPYLOCALOBJECTSTRANSFORM : MonoBehaviour {

    public GameObject copyme;

	void Update () {
        if (copyme)
        {
            transform.localPosition = copyme.transform.localPosition;
            transform.localRotation = copyme.transform.localRotation;
        }
	}


}
