/*
 * Holds serializable settings types for screen layout, page animation, instructions and game
 * scenes, along with a list of implemented games and the per-game result records. GAMERESULT
 * stores the common score fields, derives the rating, compares and copies results, and reads and
 * writes a fixed binary layout. Each game subclass adds its own counters and appends them after
 * the base fields in Read and Write. It also builds the rows for the results screen through
 * GetResultSteps. Copy and IsBetterThan require both results to be for the same game.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Edge insets with a Draw flag; Serializable lets Unity show and save them as a nested field.
/// </summary>
[Serializable]
public class MARGINS
{
    public bool Draw;
    public float Left;
    public float Right;
    public float Top;
    public float Bottom;
};

[Serializable]
public class POSITION
{
    public TextAnchor ScreenAnchor;
    public TextAnchor ImageAchor;
    public float xPos;
    public float yPos;
    public float width;
    public float height;

    /// <summary>
    /// Copies all six fields from pos into this instance and leaves pos unchanged; a null pos
    /// throws.
    /// </summary>
    public void Copy(POSITION pos)
    {
        this.ScreenAnchor = pos.ScreenAnchor;
        this.ImageAchor = pos.ImageAchor;
        this.xPos = pos.xPos;
        this.yPos = pos.yPos;
        this.width = pos.width;
        this.height = pos.height;
    }
};

/// <summary>
/// Plain settings record holding a duration, an off-screen side from OSPOS and an AnimationCurve,
/// with Enabled as a switch.
/// </summary>
[Serializable]
public class PAGEANIMATION
{
    public bool Enabled;
    public enum OSPOS
    {
        LEFT,
        RIGHT,
        TOP,
        BOTTOM
    }
    public float Time;
    public OSPOS OffScreenPos;
    public AnimationCurve Curve;
}

[Serializable]
public class INSTRUCTIONSTEP
{
    public string InstructionText = "Instruction Here.";
    public string[] m_BipedAnimationNames;
    public bool WaitForAnimations = false;
}

/// <summary>
/// Ties a game type to an instruction texture and its ordered steps.
/// </summary>
[Serializable]
public class GAMEINSTRUCTIONS
{
    public GAMETYPE m_GameType;
    public Texture m_InstructionTexture = null;
    public INSTRUCTIONSTEP[] m_Steps;
}

/// <summary>
/// One row on the results screen, holding a label and the points it adds; every GetResultSteps here
/// starts ScoreCounter at 0 and AtMax at false.
/// </summary>
[Serializable]
public class RESULTSSTEP
{			
	public string ResultsText = "RESULT";

	public uint TotalScore;
	public uint ScoreCounter;
	public bool AtMax;
}

public static class GAMEIMPLEMENTATIONLIST
{
    /// <summary>
    /// Holds six games in a public static array, so its contents can be changed at runtime.
    /// </summary>
    public static GAMETYPE[] ImplementedGames = {
        GAMETYPE.GAME_KNIFETHROW , GAMETYPE.GAME_CLOWNINGAROUND, GAMETYPE.GAME_PLATESPIN, GAMETYPE.GAME_TIGERTRAINING, GAMETYPE.GAME_JUGGLING, GAMETYPE.GAME_HIGHDIVE
    };

    /// <summary>
    /// Linear search over ImplementedGames; any game not listed, including GAME_INVALID, returns
    /// false.
    /// </summary>
    public static bool IsImplemented(GAMETYPE gt)
    {
        for (int i = 0; i < ImplementedGames.Length; i++)
        {
            if (gt == ImplementedGames[i])
            {                
                return true;
            }
        }

        return false;
    }
}

/// <summary>
/// Scene names for the instruction, main and results stages, plus a FirstRun flag that starts true.
/// </summary>
[Serializable]
public class GAMESETUP
{
    public bool FirstRun = true;
    public string InstructionScene;
    public string MainScene;
    public string ResultsScene;
}

/*****************
* BASE CLASS RESULT
* *****************/
[Serializable]
public class GAMERESULT : LASERIALISABLE
{
    #region GAMERESULT		

	public GAMERESULT( )
	{

	}

    /// <summary>
    /// Copy carries Player and PlayerID over, but they are not part of the binary layout in Read
    /// and Write.
    /// </summary>
    public string Player = string.Empty;
    public string PlayerID = string.Empty;
    public int Level = 0;
    public uint TotalScore = 0;

    /// <summary>
    /// Defaults to GAME_INVALID until it is set or read; Copy and IsBetterThan compare it first.
    /// </summary>
    public GAMETYPE Game = GAMETYPE.GAME_INVALID;
    /// <summary>
    /// Always recomputed from TotalScore, Game, Difficulty and Level. The setter ignores its value,
    /// so assigning Rating changes nothing.
    /// </summary>
    public RATING Rating
    {
        get
        {
            return PERSISTANTCONTROL.GetRatingFromScore(TotalScore, Game, Difficulty, Level);
        }
        set { }
    }
    /// <summary>
    /// Starts at the NUM_DIFFICULTIES count value until a real difficulty is set or read.
    /// </summary>
    public DIFFICULTY Difficulty = DIFFICULTY.NUM_DIFFICULTIES;
    #endregion	

    #region INTERFACE
    /// <summary>
    /// A strictly higher TotalScore wins: 600 beats 500, but 500 against 500 returns false. Results
    /// for different games throw ArgumentException.
    /// </summary>
    public virtual bool IsBetterThan(GAMERESULT test)
    {
        if (this.Game != test.Game)
            throw new ArgumentException("Cannot test non-matching games! " + this.Game +" != " + test.Game);

        if (this.TotalScore > test.TotalScore)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Game is not copied because it already matches; a mismatch throws ArgumentException before
    /// anything changes.
    /// </summary>
    public virtual void Copy(GAMERESULT source)
    {
        if (this.Game != source.Game)
            throw new ArgumentException("Will Not Copy non-matching games! " + this.Game + " != " + source.Game);
        
        this.Player = source.Player;
        this.PlayerID = source.PlayerID;
        this.TotalScore = source.TotalScore;
        this.Rating = source.Rating;
        this.Difficulty = source.Difficulty;
        this.Level = source.Level;
    }

	/// <summary>
	/// Base results show a single SCORE row carrying the whole TotalScore.
	/// </summary>
	public virtual void GetResultSteps( out RESULTSSTEP[] steps)
	{
		steps = new RESULTSSTEP[1];

		RESULTSSTEP SCORE = new RESULTSSTEP();
		SCORE.ResultsText = "SCORE :";
		SCORE.TotalScore = TotalScore;
		SCORE.ScoreCounter = 0;
		SCORE.AtMax = false;

		steps[0] = SCORE;
	}

    /// <summary>
    /// Field order and widths must match Write: game, difficulty, level, score and rating, four
    /// bytes each. The rating is read so the stream stays aligned for subclass fields, even though
    /// the Rating setter discards it.
    /// </summary>
    public override void Read(System.IO.BinaryReader br)
    {
        this.Game = (GAMETYPE)br.ReadUInt32();
        this.Difficulty = (DIFFICULTY)br.ReadUInt32();
        this.Level = br.ReadInt32();
        this.TotalScore = br.ReadUInt32();
        this.Rating = (RATING)br.ReadUInt32();
    }

    public override void Write(System.IO.BinaryWriter bw)
    {
        bw.Write((uint)Game);
        bw.Write((uint)Difficulty);
        bw.Write((int)Level);
        // The int cast keeps the same four bytes, so ReadUInt32 in Read recovers the original
        // unsigned score.
        bw.Write((int)TotalScore);
        bw.Write((uint)Rating);
    }
    #endregion
}

/*****************
* KNIFETHROW
* **************/
[Serializable]
public class KNIFETHROWRESULT : GAMERESULT
{
    public int NumSecondsRemaining = 0;
    public int NumBalloonsPopped = 0;
    public int NumBonusHits = 0;

    public int ScorePerSecond = 100;
    public int ScorePerBalloon = 100;
    public int ScorePerBonus = 100;
        
    #region INTERFACE

    /// <summary>
    /// Unlike the base, a game mismatch logs, pauses the editor through Debug.Break and returns
    /// with nothing copied. A source with a matching Game but a different class throws
    /// InvalidCastException at the cast.
    /// </summary>
    public override void Copy(GAMERESULT source)
    {
        if (source.Game != this.Game)
        {
            PERSISTANTCONTROL.AndroidDebugLog("INVALID CLASS TYPE");
            Debug.Break();
            return;
        }
        KNIFETHROWRESULT casted = (KNIFETHROWRESULT)source;
        base.Copy(casted);
        this.NumSecondsRemaining = casted.NumSecondsRemaining;
        this.NumBalloonsPopped = casted.NumBalloonsPopped;
        this.NumBonusHits = casted.NumBonusHits;
        this.ScorePerSecond = casted.ScorePerSecond;
        this.ScorePerBalloon = casted.ScorePerBalloon;
        this.ScorePerBonus = casted.ScorePerBonus;		
    }

	/// <summary>
	/// Builds three rows, each a count times its per-item score; for example, 5 balloons at 100
	/// gives a BALLOONS row of 500.
	/// </summary>
	public override void GetResultSteps(out RESULTSSTEP[] steps)
	{
		steps = new RESULTSSTEP[3];

		RESULTSSTEP balloon = new RESULTSSTEP();
		balloon.ResultsText = "BALLOONS " + NumBalloonsPopped + " x " + ScorePerBalloon + ":";
		balloon.TotalScore = (uint)(ScorePerBalloon * NumBalloonsPopped);
		balloon.ScoreCounter = 0;
		balloon.AtMax = false;

		RESULTSSTEP bonus = new RESULTSSTEP();
		bonus.ResultsText = "BONUS " + NumBonusHits + " x " + ScorePerBonus +":";
		bonus.TotalScore = (uint)(ScorePerBonus * NumBonusHits);
		bonus.ScoreCounter = 0;
		bonus.AtMax = false;

		RESULTSSTEP timeRemaining = new RESULTSSTEP();
		timeRemaining.ResultsText = "SECONDS REMAIN " + ScorePerSecond + " x " + NumSecondsRemaining + ":";
		timeRemaining.TotalScore = (uint)(ScorePerSecond * NumSecondsRemaining);		
		timeRemaining.ScoreCounter = 0;
		timeRemaining.AtMax = false;

		steps[0] = balloon;
		steps[1] = bonus;
		steps[2] = timeRemaining;
	}


    /// <summary>
    /// Reads the six ints after the base fields, in the same order Write emits them.
    /// </summary>
    public override void Read(System.IO.BinaryReader br)
    {
        base.Read(br);
        this.NumSecondsRemaining = br.ReadInt32();
        this.NumBalloonsPopped = br.ReadInt32();
        this.NumBonusHits = br.ReadInt32();
        this.ScorePerSecond = br.ReadInt32();
        this.ScorePerBalloon = br.ReadInt32();
        this.ScorePerBonus = br.ReadInt32();
    }

    public override void Write(System.IO.BinaryWriter bw)
    {
        base.Write(bw);
        bw.Write((int)this.NumSecondsRemaining);
        bw.Write((int)this.NumBalloonsPopped);
        bw.Write((int)this.NumBonusHits);
        bw.Write((int)this.ScorePerSecond);
        bw.Write((int)this.ScorePerBalloon);
        bw.Write((int)this.ScorePerBonus);		
    }
    #endregion
}

/*****************
* CLOWNAROUND
* ***************/
[Serializable]
public class CLOWNAROUNDRESULT : GAMERESULT
{
    /*******
    * DATA	
    * *****/	
    public int WalkerScore = 0;
    public int RunnerScore = 0;
    public int UnicyclistScore = 0;
    public int TrapezeScore = 0;

	public int HeadShotBonuses = 0;
	

    #region INTERFACE

    /// <summary>
    /// Same mismatch handling as the other game results: log, break and return without copying.
    /// </summary>
    public override void Copy(GAMERESULT source)
    {
        if (source.Game != this.Game)
        {
            PERSISTANTCONTROL.AndroidDebugLog("INVALID CLASS TYPE");
            Debug.Break();
            return;
        }
        CLOWNAROUNDRESULT casted = (CLOWNAROUNDRESULT)source;
        base.Copy(casted);
        this.WalkerScore = casted.WalkerScore;
        this.RunnerScore = casted.RunnerScore;
        this.UnicyclistScore = casted.UnicyclistScore;
        this.TrapezeScore = casted.TrapezeScore;
		this.HeadShotBonuses = casted.HeadShotBonuses;
    }

	/// <summary>
	/// Adds a row only for each category above zero, in the fixed order walker, runner, unicyclist,
	/// trapeze, headshot. With only RunnerScore at 300, the result is one Runner Hits row of 300.
	/// </summary>
	public override void GetResultSteps(out RESULTSSTEP[] steps)
	{
		List<RESULTSSTEP> StepList = new List<RESULTSSTEP>();

		if (WalkerScore > 0)
		{
			RESULTSSTEP score = new RESULTSSTEP();
			score.ResultsText = "Walker Hits:";
			score.TotalScore = (uint)WalkerScore;
			score.ScoreCounter = 0;
			score.AtMax = false;
			StepList.Add(score);
		}

		if( RunnerScore > 0 )
		{
			RESULTSSTEP score = new RESULTSSTEP();
			score.ResultsText = "Runner Hits:";
			score.TotalScore = (uint)RunnerScore;
			score.ScoreCounter = 0;
			score.AtMax = false;
			StepList.Add(score);
		}

		if (UnicyclistScore > 0)
		{
			RESULTSSTEP score = new RESULTSSTEP();
			score.ResultsText = "Unicyclist Hits:";
			score.TotalScore = (uint)UnicyclistScore;
			score.ScoreCounter = 0;
			score.AtMax = false;
			StepList.Add(score);
		}

		if (TrapezeScore > 0)
		{
			RESULTSSTEP score = new RESULTSSTEP();
			score.ResultsText = "Trapeze Hits:";
			score.TotalScore = (uint)TrapezeScore;
			score.ScoreCounter = 0;
			score.AtMax = false;
			StepList.Add(score);
		}

		if (HeadShotBonuses > 0)
		{
			RESULTSSTEP score = new RESULTSSTEP();
			score.ResultsText = "Headshot Bonuses:";
			score.TotalScore = (uint)HeadShotBonuses;
			score.ScoreCounter = 0;
			score.AtMax = false;
			StepList.Add(score);
		}

		// When no category scored, falls back to a single SCORE row with TotalScore, so the array
		// is never empty.
		if (StepList.Count < 1)
		{
			RESULTSSTEP SCORE = new RESULTSSTEP();
			SCORE.ResultsText = "SCORE :";
			SCORE.TotalScore = TotalScore;
			SCORE.ScoreCounter = 0;
			SCORE.AtMax = false;
			StepList.Add(SCORE);
		}
		
		steps = StepList.ToArray();
	}



    /// <summary>
    /// Reads five ints after the base fields; the order must match Write.
    /// </summary>
    public override void Read(System.IO.BinaryReader br)
    {
        base.Read(br);
        this.WalkerScore = br.ReadInt32();
        this.RunnerScore = br.ReadInt32();
        this.UnicyclistScore = br.ReadInt32();
        this.TrapezeScore = br.ReadInt32();
		this.HeadShotBonuses = br.ReadInt32();
	}

    public override void Write(System.IO.BinaryWriter bw)
    {
        base.Write(bw);
        bw.Write((int)this.WalkerScore);
        bw.Write((int)this.RunnerScore);
        bw.Write((int)this.UnicyclistScore);
        bw.Write((int)this.TrapezeScore);
		bw.Write((int)this.HeadShotBonuses);
	}

    #endregion
}

/*****************
* JUGGLING
* ***************/
[Serializable]
public class JUGGLINGRESULT : GAMERESULT
{
	/*******
    * DATA	
    * *****/
	public int NumTapsAvailable = 0;
	/// <summary>
	/// A float that GetResultSteps divides by NumTapsAvailable to get the accuracy percentage.
	/// </summary>
	public float TotalAccuracy = 0;
	public float TapScore = 0;

	public int NumTricksPerformed = 0;
	public float TrickScore = 0;

	#region INTERFACE

	/// <summary>
	/// Copies the tap and trick fields after the shared base fields, with the same mismatch
	/// handling as the other results.
	/// </summary>
	public override void Copy(GAMERESULT source)
    {
        if (source.Game != this.Game)
        {
            PERSISTANTCONTROL.AndroidDebugLog("INVALID CLASS TYPE");
            Debug.Break();
            return;
        }
        JUGGLINGRESULT casted = (JUGGLINGRESULT)source;
        base.Copy(casted);
        this.NumTapsAvailable = casted.NumTapsAvailable;
		this.TotalAccuracy = casted.TotalAccuracy;
		this.TapScore = casted.TapScore;
		this.NumTricksPerformed = casted.NumTricksPerformed;
		this.TrickScore = casted.TrickScore;
    }

	/// <summary>
	/// Always builds two rows: tricks first, then accuracy.
	/// </summary>
	public override void GetResultSteps(out RESULTSSTEP[] steps)
	{
		steps = new RESULTSSTEP[2];

		RESULTSSTEP trickPerf = new RESULTSSTEP();
		// Pluralises the label, so 1 gives "1 Trick Performed:" and 3 gives "3 Tricks Performed:".
		trickPerf.ResultsText = NumTricksPerformed + " Trick" + (NumTricksPerformed == 1 ? "" : "s") + " Performed:";
		trickPerf.TotalScore = (uint)TrickScore;
		trickPerf.ScoreCounter = 0;
		trickPerf.AtMax = false;

		// Rounds the accuracy ratio to a whole percent: TotalAccuracy 7.5 over 10 taps gives 75.5,
		// which is floored to 75.
		int percentage = Mathf.FloorToInt((TotalAccuracy / (float)(NumTapsAvailable)) * 100 + 0.5f);
		RESULTSSTEP accuracy = new RESULTSSTEP();
		accuracy.ResultsText = percentage + "% Juggling Accuracy:";
		// The uint cast drops the fraction, so a TapScore of 12.7 shows as 12.
		accuracy.TotalScore = (uint)TapScore;
		accuracy.ScoreCounter = 0;
		accuracy.AtMax = false;

		steps[0] = trickPerf;
		steps[1] = accuracy;		
	}

	/// <summary>
	/// Mixes ints and singles; the sequence and types must match Write exactly, or every later
	/// field is misread.
	/// </summary>
	public override void Read(System.IO.BinaryReader br)
	{
		base.Read(br);
		this.NumTapsAvailable = br.ReadInt32();
		this.TotalAccuracy = br.ReadSingle();
		this.TapScore = br.ReadSingle();
		
		this.NumTricksPerformed = br.ReadInt32();
		this.TrickScore = br.ReadSingle();
	}

	/// <summary>
	/// Writes in the order Read expects: taps, accuracy, tap score, tricks, trick score.
	/// </summary>
	public override void Write(System.IO.BinaryWriter bw)
	{
		base.Write(bw);
		bw.Write((int)this.NumTapsAvailable);
		bw.Write((float)this.TotalAccuracy);
		bw.Write((float)this.TapScore);

		bw.Write((int)this.NumTricksPerformed);
		bw.Write((float)this.TrickScore);
	}
	#endregion
}


/*****************
* HIGHDIVE
* ***************/
[Serializable]
public class HIGHDIVERESULT : GAMERESULT
{
	/*******
    * DATA	
    * *****/
	public int BoardJumpScore = 0;
	public int NumTricksPerformed = 0;
	public int TrickScore = 0;
	public int TrickBonusScore = 0;
	public int WaterEntry = 0;

	#region INTERFACE

	public override void Copy(GAMERESULT source)
	{
		if (source.Game != this.Game)
		{
			PERSISTANTCONTROL.AndroidDebugLog("INVALID CLASS TYPE");
			Debug.Break();
			return;
		}
		HIGHDIVERESULT casted = (HIGHDIVERESULT)source;
		base.Copy(casted);
		this.BoardJumpScore = casted.BoardJumpScore;
		this.NumTricksPerformed = casted.NumTricksPerformed;
		this.TrickScore = casted.TrickScore;
		this.TrickBonusScore = casted.TrickBonusScore;
		this.WaterEntry = casted.WaterEntry;
	}

	/// <summary>
	/// Always builds four rows in a fixed order, shown even when a part scored zero.
	/// </summary>
	public override void GetResultSteps(out RESULTSSTEP[] steps)
	{
		steps = new RESULTSSTEP[4];

		RESULTSSTEP leap = new RESULTSSTEP();
		leap.ResultsText = "Board Jumps:";
		leap.TotalScore = (uint)BoardJumpScore;
		leap.ScoreCounter = 0;
		leap.AtMax = false;

		RESULTSSTEP trickPerf = new RESULTSSTEP();
		trickPerf.ResultsText = NumTricksPerformed + " Trick" + (NumTricksPerformed == 1 ? "" : "s") + " Performed:";
		trickPerf.TotalScore = (uint)TrickScore;
		trickPerf.ScoreCounter = 0;
		trickPerf.AtMax = false;

		RESULTSSTEP trickBonus = new RESULTSSTEP();
		trickBonus.ResultsText = "Trick Speed Bonus:";
		trickBonus.TotalScore = (uint)TrickBonusScore;
		trickBonus.ScoreCounter = 0;
		trickBonus.AtMax = false;

		RESULTSSTEP waterEntry = new RESULTSSTEP();
		waterEntry.ResultsText = "Water Entry:";
		waterEntry.TotalScore = (uint)WaterEntry;
		waterEntry.ScoreCounter = 0;
		waterEntry.AtMax = false;

		steps[0] = leap;
		steps[1] = trickPerf;
		steps[2] = trickBonus;
		steps[3] = waterEntry;
	}

	/// <summary>
	/// Reads five ints after the base fields, in the order Write uses.
	/// </summary>
	public override void Read(System.IO.BinaryReader br)
	{
		base.Read(br);
		this.BoardJumpScore = br.ReadInt32();
		this.NumTricksPerformed = br.ReadInt32();
		this.TrickScore = br.ReadInt32();
		this.TrickBonusScore = br.ReadInt32();
		this.WaterEntry = br.ReadInt32();
	}

	public override void Write(System.IO.BinaryWriter bw)
	{
		base.Write(bw);
		bw.Write((int)this.BoardJumpScore);
		bw.Write((int)this.NumTricksPerformed);
		bw.Write((int)this.TrickScore);
		bw.Write((int)this.TrickBonusScore);
		bw.Write((int)this.WaterEntry);
	}
	#endregion
}


/*****************
* TIGERTRAINING
* ***************/
[Serializable]
public class TIGERTRAININGRESULT : GAMERESULT
{
	/*******
    * DATA	
    * *****/	
	public int NumTricksPerformed = 0;
	public int TrickScore = 0;

	#region INTERFACE

	/// <summary>
	/// Same mismatch handling as the other game results before the cast.
	/// </summary>
	public override void Copy(GAMERESULT source)
	{
		if (source.Game != this.Game)
		{
			PERSISTANTCONTROL.AndroidDebugLog("INVALID CLASS TYPE");
			Debug.Break();
			return;
		}
		TIGERTRAININGRESULT casted = (TIGERTRAININGRESULT)source;
		base.Copy(casted);		
		this.NumTricksPerformed = casted.NumTricksPerformed;
		this.TrickScore = casted.TrickScore;
	}

	/// <summary>
	/// Builds one row of tricks performed and their score, with the same plural rule as the other
	/// trick rows.
	/// </summary>
	public override void GetResultSteps(out RESULTSSTEP[] steps)
	{		
		steps = new RESULTSSTEP[1];
				
		RESULTSSTEP trickPerf = new RESULTSSTEP();
		trickPerf.ResultsText = NumTricksPerformed + " Trick" + (NumTricksPerformed == 1 ? "" : "s") + " Performed:";
		trickPerf.TotalScore = (uint)TrickScore;
		trickPerf.ScoreCounter = 0;
		trickPerf.AtMax = false;
		
		steps[0] = trickPerf;		
	}

	/// <summary>
	/// Reads two ints after the base fields, matching Write.
	/// </summary>
	public override void Read(System.IO.BinaryReader br)
	{
		base.Read(br);
		this.NumTricksPerformed = br.ReadInt32();
		this.TrickScore = br.ReadInt32();
	}

	public override void Write(System.IO.BinaryWriter bw)
	{
		base.Write(bw);
		bw.Write((int)this.NumTricksPerformed);
		bw.Write((int)this.TrickScore);
	}
	#endregion
}
