/*
 * Makes this object follow FakeParent as if it were its child. Start records this object's offset
 * from FakeParent and both objects' rotations. Each frame, Update applies the rotation FakeParent
 * has gained since Start to that offset and to this object's own rotation.
 */
using UnityEngine;

public class ACTASCHILDTRANSFORM : MonoBehaviour 
{
    public GameObject FakeParent;

    public Quaternion m_OriginalParentRot;
    public Quaternion m_OriginalRot = new Quaternion();
    public Vector3 m_OriginalDeltaPosition;

	// Use this for initialization
	void Start ()
    {
        m_OriginalRot = transform.rotation;
        m_OriginalParentRot = FakeParent.transform.rotation;
        m_OriginalDeltaPosition = transform.position - FakeParent.transform.position;
	}
	
	// Update is called once per frame
    void Update ()
    {
        // This is the rotation FakeParent has gained since Start. For example, if the parent has
        // turned 90 degrees about Y, the stored offset also swings 90 degrees around it.
        Quaternion parenthaschanged = (FakeParent.transform.rotation) * (Quaternion.Inverse(m_OriginalParentRot));
        Vector3 RotatedPos = parenthaschanged * m_OriginalDeltaPosition;

        transform.rotation = parenthaschanged * m_OriginalRot;
        transform.position = FakeParent.transform.position + RotatedPos;
	}
}
