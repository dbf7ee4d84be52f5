/*
 * Follows the world position of the object named ObjectName. Each frame it searches by name until
 * a match is found, and searches again if that object goes away.
 */
using UnityEngine;

public class COPYOBJECTSTRANSFORM : MonoBehaviour {

    public string ObjectName;
    private GameObject copyme;

	void Update () {
        if (copyme)
        {
            transform.position = copyme.transform.position;
        }
        else
        {
            copyme = GameObject.Find(ObjectName);
        }
	}


}
