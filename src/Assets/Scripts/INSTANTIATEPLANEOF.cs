/*
 * When DoNow is set and TopLeft, BottomRight and Prefab are all assigned, it clears DoNow and
 * optionally destroys earlier spawns. It then instantiates nRows by nCols copies of Prefab spread
 * between the two corners, parented here and scaled by LocalScale. It also mirrors the achievement
 * count into NumAchievements every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class INSTANTIATEPLANEOF : MonoBehaviour
{
    public Transform TopLeft;
    public Transform BottomRight;
    public GameObject Prefab;
    public int nCols;
    public int nRows;
    public bool DoNow = false;
    public float LocalScale = 1.0f;
    public bool DeleteOld = false;
    public uint NumAchievements = 0;

    private List<GameObject> m_list = new List<GameObject>();

	// Update is called once per frame
	void Update () 
    {
        NumAchievements = (int)ACHIEVEMENTTYPE.ACHVMNT_NUMACHIEVEMENTS;
        if (TopLeft && BottomRight && Prefab && DoNow)
        {
            // Both counts are clamped to 0..20, so one press spawns at most 400 copies.
            nCols = Mathf.Clamp(nCols, 0, 20);
            nRows = Mathf.Clamp(nRows, 0, 20);

            DoNow = false;
            if (DeleteOld)
            {
                foreach (GameObject g in m_list)
                {
                    Destroy(g);
                }
            }

            // Columns spread along the horizontal (x and z) part of the corner-to-corner offset,
            // and rows along its vertical y part.
            Vector3 vColdelta = (BottomRight.position - TopLeft.position);
            vColdelta.y = 0.0f;
            float fRowdelta = (BottomRight.position - TopLeft.position).y;
        
            Vector3 vPerCol = Vector3.zero;
            Vector3 vPerRow = Vector3.zero;
            // With a single column or row the step stays zero. For example, 5 columns over 8 units
            // gives a step of 2, placing copies at 0, 2, 4, 6 and 8.
            if( nCols > 1 )
			{
				vPerCol = vColdelta / (nCols - 1);
			}				
            
			if( nRows > 1 )
			{
				vPerRow.y = fRowdelta / (nRows - 1);
			}					

            for (int r = 0; r < nRows; ++r)
            {
                for (int c = 0; c < nCols; ++c)
                {
                    GameObject aloon = Instantiate(Prefab) as GameObject;
                    // The position is set before parenting, so it acts as a world position and is
                    // kept when the parent is assigned.
                    aloon.transform.localPosition = (TopLeft).transform.position + ((float)c * vPerCol) + ((float)r * vPerRow);
                    aloon.transform.parent = this.transform;
                    aloon.transform.localScale = Vector3.one * LocalScale;
                    m_list.Add(aloon);
                }
            }
        }
	}
}
