using UnityEngine;

/// <summary>
/// Drives a hinge spring toward -12 or 12 depending on which side trigger was last entered, and
/// frees it when the centre trigger is entered.
/// </summary>
public class ROLLINGTEETERCTRL : MonoBehaviour
{
	public HingeJoint TeeterPhysics = null;

	public GameObject LeftTrigger = null;
	public GameObject RightTrigger = null;
	public GameObject CenterTrigger = null;

	public float fTorqueValue = 1.0f;

	private JointSpring LeftSpring = new JointSpring();
	private JointSpring RightSpring = new JointSpring();

	// Use this for initialization
	void Start ()
	{
		LeftSpring.damper = 0f;
		// Spring strength equals the rigidbody mass, so a heavier board gets a proportionally
		// stronger pull.
		LeftSpring.spring = TeeterPhysics.rigidbody.mass;
		LeftSpring.targetPosition = -12f;

		RightSpring.damper = 0f;
		RightSpring.spring = TeeterPhysics.rigidbody.mass;
		RightSpring.targetPosition = 12f;

		// Trigger scripts are added at runtime and reach this controller through their parent
		// transform.
		LeftTrigger.AddComponent<ROLLINGTEETERTRIGGER_L>();
		RightTrigger.AddComponent<ROLLINGTEETERTRIGGER_R>();
		CenterTrigger.AddComponent<ROLLINGTEETERTRIGGER_C>();

		// Starts pulled toward the right target.
		SetupForRight();
	}

	// Set the seesaw up for the left side
	public void SetupForLeft()
	{
		TeeterPhysics.useSpring = true;
		TeeterPhysics.spring = LeftSpring;
	}

	// Set the seesaw up for the right side
	public void SetupForRight()
	{
		TeeterPhysics.useSpring = true;
		TeeterPhysics.spring = RightSpring;
	}

	// Turn the springs off in the centre
	public void SetSpringOff()
	{
		TeeterPhysics.useSpring = false;
	}
}
