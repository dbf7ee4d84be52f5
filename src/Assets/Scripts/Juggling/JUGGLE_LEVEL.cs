/// <summary>
/// Serializable per-level juggling settings, where each field holds three entries: seconds, double
/// taps, spawn interval, juggles, trick counts and trick lists.
/// </summary>
[System.Serializable]
public class JUGGLE_LEVEL 
{
    public int[] SecondsPerLevel = new int[3];
    public bool[] DoubleTaps = new bool[3];
    public float[] SpawnInterval = new float[3];
    public int[] JugglesPerBar = new int[3];
    public int[] NumberTricks = new int[3];
    public TRICK_LIST[] TrickDetails = new TRICK_LIST[3];
}
