/*
 * Side exit volumes pass targets' markers back to the targets. On a trigger or collision with a
 * "Marker"-tagged object, it follows the marker's TARGETTRIGGER.target up through its parents to
 * the first CA_TARGET and calls OnExitTrigger with this side's flag. The marker is destroyed only
 * when the target accepts the exit.
 */
using UnityEngine;

public class EXITTRIGGER : MonoBehaviour {
	
	public bool m_bIsLeft = false;
	
	void OnTriggerEnter(Collider other) {
		CallTargetOnExitTrigger(other.gameObject, m_bIsLeft);
	}
	
	void OnCollisionEnter(Collision other) {
		CallTargetOnExitTrigger(other.gameObject, m_bIsLeft);
	}
	
	void CallTargetOnExitTrigger(GameObject go, bool isLeft)
	{
		if(go.tag == "Marker")
		{
			TARGETTRIGGER TargetMarker = go.GetComponent<TARGETTRIGGER>();
			if(TargetMarker && TargetMarker.target)
			{
				GameObject TargetObj = TargetMarker.target.gameObject;
				if(TargetObj)
				{
					CA_TARGET Target = null;
					// Climbs until a CA_TARGET is found or the root is reached without one.
					while(TargetObj != null && Target == null)
					{
						Target = TargetObj.GetComponent<CA_TARGET>();
						if(Target == null && TargetObj.transform.parent != null) {
							TargetObj = TargetObj.transform.parent.gameObject;
						}
						else {
							break;
						}
					}
					if(Target != null)
					{
						if(Target.OnExitTrigger(isLeft))
						{
							Destroy(go);
						}
					}
				}
			}
		}
	}
}
