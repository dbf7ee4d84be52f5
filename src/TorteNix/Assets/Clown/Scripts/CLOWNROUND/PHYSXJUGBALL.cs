/*
 * Swaps three animated juggling balls for physics copies. Start finds the animated spheres under
 * Juggler_F_Balls and stores them by colour index. ActivatePhysx spawns one PhysXBalls prefab per
 * colour at each sphere's position and speed. It then hides every renderer under the animated set
 * and plays its "Offscreen Idle" clip.
 */
using UnityEngine;

public class PHYSXJUGBALL : MonoBehaviour 
	{
	enum BALLCOLOR {RED, BLUE, YELLOW, NUM_BALLS};
	private class BALLPOSRECORD
		{
		public GameObject GO;
		public Vector3 Velocity = new Vector3();
		public Vector3 CurrentPos = new Vector3();
		public Vector3 PrevPos = new Vector3();
		public float TDelta;
		};



	GameObject JuggleBalls;
	/// <summary>
	/// Indexed by BALLCOLOR, so RED is 0, BLUE 1 and YELLOW 2.
	/// </summary>
	GameObject[] JBalls = new GameObject[(int) BALLCOLOR.NUM_BALLS];
	BALLPOSRECORD [] BallPosRecord = new BALLPOSRECORD[(int) BALLCOLOR.NUM_BALLS];
	public GameObject[] PhysXBalls;

	void Start()
		{
		JuggleBalls = GameObject.Find("Juggler_F_Balls");
		JBalls[(int) BALLCOLOR.RED] = JuggleBalls.transform.FindChild("Sphere05").gameObject;
		JBalls[(int) BALLCOLOR.BLUE] = JuggleBalls.transform.FindChild("Sphere04").gameObject;
		JBalls[(int) BALLCOLOR.YELLOW] = JuggleBalls.transform.FindChild("Sphere03").gameObject;



		for (int i=0; i<(int) BALLCOLOR.NUM_BALLS; ++i)
			{
			BallPosRecord[i] = new BALLPOSRECORD();
			BallPosRecord[i].GO = JBalls[i];
			}
		}
	public void ActivatePhysx()
		{
		for (int i = 0; i < (int) BALLCOLOR.NUM_BALLS; ++i)
			{
			// PhysXBalls is read by the same colour index, so it needs at least three entries in
			// RED, BLUE, YELLOW order.
			GameObject NewBall = (GameObject)Instantiate(PhysXBalls[i]);
			NewBall.transform.position = JBalls[i].transform.position;
			NewBall.rigidbody.velocity = JBalls[i].rigidbody.velocity;
			}
		Renderer[] Renderers = JuggleBalls.GetComponentsInChildren<Renderer>();
		foreach (Renderer rend in Renderers)
			{
			rend.enabled = false;
			}
		JuggleBalls.animation.Play("Offscreen Idle");
		
		}
	}
