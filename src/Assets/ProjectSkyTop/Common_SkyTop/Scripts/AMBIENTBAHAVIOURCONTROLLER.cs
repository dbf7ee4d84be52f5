/*
 * Spawns physics balloon prefabs at a start marker on a timer while the front-end menu sits idle.
 * Each Update checks four things before Spawn runs: the idle time, the gap since the last spawn, a
 * live-object count that the balloons keep themselves, and the current menu state. All must pass.
 */
using UnityEngine;

public class AMBIENTBAHAVIOURCONTROLLER : MonoBehaviour
{
	private enum Type
	{
		BALLOON,
		PIE,
		NUM,
	};

	//Balloons
	public float InactiveTimeTillSpawnBalloon = (float).7;
	public float TimeTillAnotherBalloonSpawns = (float)1;

	//Balloon
	public GameObject m_BalloonStartPosition;
	public GameObject m_PhysicsBalloonPrefab;

	private GameObject m_RandomPrefab;
	private Transform m_RandomTransform;

	/// <summary>
	/// Static, so every instance shares one spawn gap. ForceSpawning zeroes it so the next gap
	/// check passes at once.
	/// </summary>
	private static float m_SpawnTime;
	private static bool m_bForceSpawning = false;
	/// <summary>
	/// Each floating balloon raises this in Start and lowers it in OnDestroy.
	/// </summary>
	public static int m_ObjectCount;
	public int NumActiveObjects = 10;

	private FRONTENDCONTROLLER m_Ctrl;
	// Use this for initialization
	void Start()
	{
		m_SpawnTime = Time.time;

		m_Ctrl = GetComponent<FRONTENDCONTROLLER>();
		if (m_Ctrl == null)
		{
			Debug.LogError("Please place me on the front end controller prefab");
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (EnoughTimeHasPassed())
		{
			Spawn();
		}
	}

	private void Spawn()
	{
		if( Instantiate(m_PhysicsBalloonPrefab, m_BalloonStartPosition.transform.position, m_BalloonStartPosition.transform.rotation) != null )
		{
			m_SpawnTime = Time.time;
		}
	}


	private bool EnoughTimeHasPassed()
	{
		bool bTimeInMenu = m_bForceSpawning || (ACTIVITYCHECKER.TimeSinceMenuStateChange() > InactiveTimeTillSpawnBalloon);
		bool bTimeSinceSpawnedOK = (Time.time - m_SpawnTime) > TimeTillAnotherBalloonSpawns;
		bool bCorrectState = true;
		// Uses <=, so with NumActiveObjects at 10 a spawn still happens at a count of 10.
		bool bEnoughObjects = m_ObjectCount <= NumActiveObjects;

		if (m_Ctrl != null)
		{
			switch (m_Ctrl.m_State)
			{
				case FRONTENDCONTROLLER.MenuState.KEYBOARDENTRY: bCorrectState = false; break;
				case FRONTENDCONTROLLER.MenuState.SELECT_PROFILES: bCorrectState = false; break;
				case FRONTENDCONTROLLER.MenuState.CREDITS: bCorrectState = false; break;
			}
		}

		return bTimeInMenu && bTimeSinceSpawnedOK && bEnoughObjects && bCorrectState;

	}

	public static void ForceSpawning(bool enable = true)
	{
		if (m_bForceSpawning != enable)
		{
			m_bForceSpawning = enable;
			m_SpawnTime = 0;
		}
	}
};
