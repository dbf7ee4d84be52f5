/*
 * Scoring and level data edited in the inspector: per-level spawn tables, layer and clown-type
 * multipliers, and hit-area points read by the clown game manager.
 */
using UnityEngine;

[System.Serializable]
public class CLOWNAROUND_LEVELS : MonoBehaviour 
{
    public CLOWNAROUNDLEVEL[] m_LevelLookUp;
	public float[] LayerMultipliers = new float[3];
	public float WalkerMultiplier = 1.0f;
	public float RunnerMultiplier = 1.5f;
	public float UnicycleMultiplier = 2.0f;
	public float TrapezeMultiplier = 3.0f;
	
	public int HeadPoints = 200;
	public int ArmPoints = 100;
	public int BodyPoints = 100;
	public int LegPoints = 100;
	public int FootPoints = 100;
	
	public SCORING[] m_Scoring = new SCORING[10];
	
    /// <summary>
    /// When the component is reset, creates ten empty level entries and clears the layer and
    /// scoring arrays.
    /// </summary>
    void Reset()
    {
        LayerMultipliers = new float[3];
        m_LevelLookUp = new CLOWNAROUNDLEVEL[10];
        for (int i = 0; i < 10; ++i)
        {
            m_LevelLookUp[i] = new CLOWNAROUNDLEVEL();
        }
        m_Scoring = new SCORING[10];
    }
}
