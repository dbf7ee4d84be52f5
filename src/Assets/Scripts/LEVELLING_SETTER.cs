/*
 * Setting ResetClowningAroundNow true makes the next Update set the first three m_LevelNumPies
 * entries of every level to 20, on both the GameLeveller and PlaceboLeveller CLOWNAROUND_LEVELS.
 */
using UnityEngine;

public class LEVELLING_SETTER : MonoBehaviour {
	public bool ResetClowningAroundNow;
	public GameObject GameLeveller;
	public GameObject PlaceboLeveller;
	

	void Update () {
		
		if (ResetClowningAroundNow)
		{
			// Cleared first, so the reset runs on one frame only.
			ResetClowningAroundNow=false;
			
			CLOWNAROUND_LEVELS clowns = GameLeveller.GetComponent<CLOWNAROUND_LEVELS>();
			foreach(CLOWNAROUNDLEVEL level in clowns.m_LevelLookUp )
			{
				level.m_LevelNumPies[0]=20;
				level.m_LevelNumPies[1]=20;
				level.m_LevelNumPies[2]=20;
			}
			clowns = PlaceboLeveller.GetComponent<CLOWNAROUND_LEVELS>();
			foreach(CLOWNAROUNDLEVEL level in clowns.m_LevelLookUp )
			{
				level.m_LevelNumPies[0]=20;
				level.m_LevelNumPies[1]=20;
				level.m_LevelNumPies[2]=20;
			}
			
		}
	}
}
