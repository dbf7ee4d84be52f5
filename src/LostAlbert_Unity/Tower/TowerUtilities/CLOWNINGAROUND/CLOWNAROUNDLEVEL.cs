using UnityEngine;

/// <summary>
/// CLOWNAROUNDLEVEL.cs
/// Serializable level data for the Clown In Around game.
/// CLOWNAROUNDLEVEL holds the number of pies and the spawn lists for each difficulty.
/// CLOWNAROUNDSPAWN holds the clown type, start position and time to spawn.
/// </summary>

[System.Serializable]
public class CLOWNAROUNDLEVEL
{
    /// <summary>
    /// Each array has one slot per difficulty and is indexed by (int)DIFFICULTY, so all three need
    /// filling.
    /// </summary>
    public int[] m_LevelNumPies = new int[3];
    public int[] m_NumberOfSpawns = new int[3];
    public SPAWN_LIST[] m_Spawns = new SPAWN_LIST[3];
}

[System.Serializable]
public class CLOWNAROUNDSPAWN
{
    public int TimeToSpawn;
    public CA_TARGETTYPELIST Type;
    public CA_TARGET.STARTPOS StartPos;

    /// <summary>
    /// Runtime flag, reset when the spawn is queued and set when its target is created.
    /// </summary>
    public bool bSpawned = false;
}

[System.Serializable]
public class SPAWN_LIST
{
    public CLOWNAROUNDSPAWN[] Details = new CLOWNAROUNDSPAWN[0];
}
