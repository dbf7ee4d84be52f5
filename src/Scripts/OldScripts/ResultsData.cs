/*
 * Result record for the plate spinning game: it adds combined spin time to the base result, builds
 * one results step showing that time in its largest whole unit, and serialises it after the base
 * fields.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

[System.Serializable]
public class PLATESPINNINGRESULT : GAMERESULT
{
	public float NumSecondsCombined;
	
	public override void Copy (GAMERESULT source)
	{
		// The game is checked before the cast, so a result from another game is rejected.
		if (source.Game != Game) { PERSISTANTCONTROL.AndroidDebugLog("INVALID CLASS TYPE"); Debug.Break(); return; }
		PLATESPINNINGRESULT src = (PLATESPINNINGRESULT)source;
		base.Copy (src);
		NumSecondsCombined = src.NumSecondsCombined;
	}
	
	public override void GetResultSteps (out RESULTSSTEP[] steps)
	{
		steps = new RESULTSSTEP[1];
		
		float display = NumSecondsCombined;
		string unit = "Second";
		// For example 5400 seconds becomes 90 minutes, then 1.5 hours, shown as "1 Hour".
		if (display >= 60.0f) { display /= 60.0f; unit = "Minute"; }
		if (display >= 60.0f) { display /= 60.0f; unit = "Hour"; }
		int d = Mathf.FloorToInt(display);
		steps[0] = new RESULTSSTEP();
		steps[0].ResultsText = d+" "+unit+(d==1 ? "" : "s")+" Combined Spin Time:";
		steps[0].TotalScore = TotalScore;
		steps[0].ScoreCounter = 0;
		steps[0].AtMax = false;
	}
	
	//To and from binary
	public override void Read (BinaryReader br)
	{
		// Base fields come first, matching the order Write uses.
		base.Read (br);
		NumSecondsCombined = br.ReadSingle();
	}
	public override void Write (BinaryWriter bw) 
	{
		base.Write (bw);
		bw.Write(NumSecondsCombined);
	}
}

public class MULTIPLAYERGAMERESULT
{
	public uint Score;
	public string Player = "none";
	public string PlayerID = "none";
}
