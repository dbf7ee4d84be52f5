/*
 * Three trigger components, added by ROLLINGTEETERCTRL, that on any collider entering tell their
 * parent's control to set the hinge spring left, right or off.
 */
using UnityEngine;

public class ROLLINGTEETERTRIGGER_L : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		transform.parent.GetComponent<ROLLINGTEETERCTRL>().SetupForLeft();
	}
}

public class ROLLINGTEETERTRIGGER_R : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		transform.parent.GetComponent<ROLLINGTEETERCTRL>().SetupForRight();
	}
}

public class ROLLINGTEETERTRIGGER_C : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		transform.parent.GetComponent<ROLLINGTEETERCTRL>().SetSpringOff();
	}
}
