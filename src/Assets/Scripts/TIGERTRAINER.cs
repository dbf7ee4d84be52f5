/*
 * Runs the trainer's idle, whip and meat-throw animations and launches the flying meat.
 * DoMeatThrow stores the target dummy and arc height, then plays the throw sequence. Animation
 * callbacks at 0.1 show the meat in hand; at 1.5 MeatThrow spawns the meat prefab on a curved path
 * from MeatLeaveDummy to the target. m_bCanThrowMeat is false from DoMeatThrow until MeatThrow
 * runs, and callers poll CanThrowMeat to wait for it.
 */
using UnityEngine;

public class TIGERTRAINER : MonoBehaviour
{
	private ANIMATIONCONTROLLER AnimCtrl;

    public GameObject MeatInHand;
    public GameObject MeatPrefab;
	public GameObject MeatLeaveDummy;
	private GameObject MeatLandDummy;

	private GameObject FlyingMeat;
	public float MeatAirTime = 2;
	private float m_fBezierHeight = 1;

    public enum TRAINERSEQUENCES { IDLE, WHIP, THROW };
    private bool m_bCanThrowMeat = true;

	void Start ()
    {
        AnimCtrl = GetComponent<ANIMATIONCONTROLLER>();
        AnimCtrl.AddAnimationSequence((int)TRAINERSEQUENCES.IDLE, "Idle");
        AnimCtrl.AddAnimationSequence((int)TRAINERSEQUENCES.WHIP, "Whip");
		AnimCtrl.AddAnimationSequence((int)TRAINERSEQUENCES.THROW, "Throw Meat");
        AnimCtrl.DefaultSequence = (int)TRAINERSEQUENCES.IDLE;
        AnimCtrl.DefaultSpeed = 1.0f;

		AnimCtrl.AddCallback("Throw Meat", 0.1f, MeatOn);
        AnimCtrl.AddCallback("Throw Meat", 1.5f, MeatThrow);

		SetMeatVisible(false);
	}

    private void SetMeatVisible(bool bVisible = true)
    {
        Renderer[] rends = MeatInHand.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rends)
        {
            r.enabled = bVisible;
        }
    }

	private void MeatOn()
	{
		SetMeatVisible(true);
	}

	private void MeatThrow()
	{
		// How far the animation has already run past the 1.5 callback point, passed on so the
		// flight can account for it.
		float fPlaybackTime = AnimCtrl.GetAnimationPosition(0) - 1.5f;

		FlyingMeat = (GameObject)Instantiate(MeatPrefab, MeatInHand.transform.position, MeatInHand.transform.rotation);

		SetMeatVisible(false);

		Vector3 startPos = MeatLeaveDummy.transform.position;
		Vector3 endPos = MeatLandDummy.transform.position;

		Vector3 diff = endPos - startPos;
		Vector3 midPoint = startPos + diff * 0.5f;
		// The mid control point is offset perpendicular to both the throw direction and the x
		// axis, scaled by m_fBezierHeight. For a throw along -z it points straight up.
		midPoint += Vector3.Cross(diff, new Vector3(-1, 0, 0)).normalized * m_fBezierHeight;

		FlyingMeat.GetComponent<MEATTHROW>().Setup(fPlaybackTime, MeatAirTime, startPos, midPoint, endPos, 
			MeatLeaveDummy.transform.rotation, MeatLandDummy.transform.rotation, 
			MeatLandDummy.transform.parent.GetComponentInChildren<TIGER>());

        m_bCanThrowMeat = true;
    }	

    public bool CanThrowMeat()
    {
        return m_bCanThrowMeat;
    }

	public void DoMeatThrow(GameObject LandDummy, float BezierHeight)
    {
        // Blocks further throws until the MeatThrow callback sets this back to true.
        m_bCanThrowMeat = false;
		MeatLandDummy = LandDummy;

		AnimCtrl.PlayNow_EmptyQueue(0, 0.25f, (int)TRAINERSEQUENCES.THROW);
        // The throw plays at 2.5× speed, while DoWhip sets speed 1.
        AnimCtrl.SetAnimationSpeed(0, 2.5f);

		m_fBezierHeight = BezierHeight;
    }      
	
    public void DoWhip()
    {
        AnimCtrl.PlayNow_EmptyQueue(0, 0.25f, (int)TRAINERSEQUENCES.WHIP);
        AnimCtrl.SetAnimationSpeed(0, 1.0f);
    }
}
