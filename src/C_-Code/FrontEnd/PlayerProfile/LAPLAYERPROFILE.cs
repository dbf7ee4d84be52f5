/*
 * Serialisable player progress classes
*/

using System;
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;

/// <summary>
/// Base for binary serialisation: each subclass reads its own fields from a BinaryReader and writes
/// them to a BinaryWriter.
/// </summary>
public abstract class LASERIALISABLE
{
    public abstract void Read(BinaryReader br);

    public abstract void Write(BinaryWriter br);
}

// this type read exact
public class BLOCKHEADER : LASERIALISABLE
{
    /// <summary>
    /// Four uint fields, 16 bytes in all, on the stream in this order: type, block_version,
    /// header_size, block_size.
    /// </summary>
    public uint type;
    public uint block_version;
    public uint header_size;
    public uint block_size;
    /// <summary>
    /// Set by Read when header_size is not 16; this flag is not part of the stream.
    /// </summary>
    public bool read_error;

    public BLOCKHEADER()
    {
    }

    /// <summary>
    /// Reads the header at once, leaving the reader positioned just past its 16 bytes.
    /// </summary>
    public BLOCKHEADER(BinaryReader br)
    {
        Read(br);
    }    

    #region Serialisation

    public override void Read(BinaryReader br)
    {
        read_error = false;
        type = br.ReadUInt32();
        block_version = br.ReadUInt32();
        
        header_size = br.ReadUInt32();
        block_size = br.ReadUInt32();

        // A size other than 16 sets read_error and logs, but the fields stay filled, so callers
        // must check read_error.
        if (header_size != 16)
        {
            read_error = true;
            Debug.LogError("Header size is not correct");
        }
    }

    public override void Write(BinaryWriter bw)
    {
        // Forced to 16 before writing, so Read accepts any header produced by Write.
        header_size = 16;

        bw.Write(type);
        bw.Write(block_version);
        bw.Write(header_size);
        bw.Write(block_size);
    }

    /// <summary>
    /// Writes 16 zero bytes in the header's place; read back unchanged, the header_size of 0 would
    /// set read_error.
    /// </summary>
    public void WriteBlank(BinaryWriter bw)
    { 
        bw.Write((uint)0); 
        bw.Write((uint)0); 
        bw.Write((uint)0); 
        bw.Write((uint)0); 
    }

    #endregion Serialisation
}


/// <summary>
/// Holds one GAMERESULT per game, difficulty and level, kept per game as a flat array ordered by
/// difficulty first.
/// </summary>
public class GameScoreList 
{
    public Dictionary<GAMETYPE, GAMERESULT[]> m_Results = new Dictionary<GAMETYPE, GAMERESULT[]>();
    
    public const int NumberGamesSerialised = 10;
    public const int NumberDifficultiesSerialised = 3;
    public const int NumberLevelsSerialised = 10;

    public GameScoreList()
    {
        for (GAMETYPE i = GAMETYPE.GAME_KNIFETHROW; i < GAMETYPE.GAME_NUMGAMES; ++i)
        {
            // Each game gets 3 × 10 = 30 results, and entry j is difficulty j / 10 at level j % 10
            // + 1; e.g. j = 23 is difficulty 2, level 4.
            m_Results.Add(i, LADATABASE.AllocGameResultArray(i, NumberDifficultiesSerialised * NumberLevelsSerialised));

            for (int j = 0; j < (NumberDifficultiesSerialised * NumberLevelsSerialised); ++j)
            {
                m_Results[i][j].Game = i;
                m_Results[i][j].Difficulty = (DIFFICULTY)( j  / NumberLevelsSerialised);
                m_Results[i][j].Level = j % NumberLevelsSerialised + 1;
            }
        }
    }

    /// <summary>
    /// Throws ArgumentException when the game index is outside 0..9, the difficulty outside 0..2 or
    /// the level outside 1..10. Otherwise it reads the flat index; e.g. difficulty 1, level 5 gives
    /// 1 × 10 + 4 = 14.
    /// </summary>
    public GAMERESULT this[GAMETYPE type, DIFFICULTY diff, int level]
    {
        get
        {
            int typeindex = (int)type;

            if (typeindex < 0 || typeindex >= NumberGamesSerialised)
            {
                throw new ArgumentException("Argument out of range", "type(" + typeindex + ")");
            }

            typeindex = (int)diff;

            if (typeindex < 0 || typeindex >= NumberDifficultiesSerialised)
            {
                throw new ArgumentException("Argument out of range", "diff(" + typeindex + ")");
            }

            if (level < 1 || level > NumberLevelsSerialised)
            {
                throw new ArgumentException("Argument out of range", "level(" + level + ")");
            }

            GAMERESULT ret;

            int index = (int)diff * NumberLevelsSerialised;
            index += level - 1;

            ret = (m_Results[type][index]);

            // Cross-checks the stored Game tag against the requested game, throwing if the array
            // does not follow the constructor's layout.
            if (ret.Game != type)
            {
                throw new Exception("Setup Error, game is not as expected! " + type + " returned" + " a " + ret.Game);
            }

            return ret;
        }
    }

    /// <summary>
    /// Copies every entry of source into this list's existing results by way of the indexer, so
    /// both lists go through the same range checks.
    /// </summary>
    public void Copy(GameScoreList source)
    {   
        for (GAMETYPE i = GAMETYPE.GAME_KNIFETHROW; i < GAMETYPE.GAME_NUMGAMES; ++i)
        {
            for (DIFFICULTY j = DIFFICULTY.EASY; j < DIFFICULTY.NUM_DIFFICULTIES; ++j)
            {
                for (int k = 1; k <= NumberLevelsSerialised; ++k)
                {
                    this[i, j, k].Copy(source[i, j, k]);
                }
            }
        }
    }

    /// <summary>
    /// Works like Copy, but overwrites an entry only when the source result IsBetterThan the one
    /// already held.
    /// </summary>
    public void CopyBetter(GameScoreList source)
    {   
        for (GAMETYPE i = GAMETYPE.GAME_KNIFETHROW; i < GAMETYPE.GAME_NUMGAMES; ++i)
        {
            for (DIFFICULTY j = DIFFICULTY.EASY; j < DIFFICULTY.NUM_DIFFICULTIES; ++j)
            {
                for (int k = 1; k <= NumberLevelsSerialised; ++k)
                {
                    if (source[i, j, k].IsBetterThan(this[i, j, k]))
                    {
                        this[i, j, k].Copy(source[i, j, k]);
                    }
                }
            }
        }
    }
}

/// <summary>
/// One game attempt: its start time, its length in seconds, its result and whether it ended.
/// </summary>
public class PLAYDATA
{
    public DateTime GameAttemptDateTime; // start
    public uint GameAttemptDuration; // in seconds
    public GAMERESULT GameAttemptResult;
    public bool Completed; // out of time or completed

    public PLAYDATA(DateTime gamestart, uint gamelength, GAMERESULT gameresult, bool gamecompleted)
    {
        GameAttemptDateTime = gamestart;
        GameAttemptDuration = gamelength;
        GameAttemptResult = gameresult;
        Completed = gamecompleted;
    }
}


public class PLAYDATAINFORMATION
{
    /// <summary>
    /// Attempts keyed first by a string and then by start time; since Dictionary keys are unique,
    /// one string key can hold only one attempt per start time.
    /// </summary>
    public Dictionary<string, Dictionary<DateTime, PLAYDATA>> m_Data = new Dictionary<string, Dictionary<DateTime, PLAYDATA>>();
}
