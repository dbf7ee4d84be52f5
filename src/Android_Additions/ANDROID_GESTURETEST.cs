/*
 * Counts how often each of seven gestures is recognised and shows the running totals on screen.
 * Start registers the detector IDs with GESTURES once. Update then polls each ID every frame,
 * bumps the matching counter and rewrites all seven text fields.
 */
using UnityEngine;

public class ANDROID_GESTURETEST : MonoBehaviour
{
    /// <summary>
    /// All seven GUIText fields must be assigned in the inspector, because Update writes to each of
    /// them every frame without a null check.
    /// </summary>
    public GUIText TriScreenText=null;
    public GUIText SqrScreenText=null;
    public GUIText SpiScreenText=null;
    public GUIText TabScreenText=null;
    public GUIText UScreenText=null;
    public GUIText ZScreenText=null;
    public GUIText StarScreenText=null;

    private int TriCompleteCount = 0;
    private int SqrCompleteCount = 0;
    private int SpiCompleteCount = 0;
    private int TabCompleteCount = 0;
    private int UCompleteCount = 0;
    private int ZCompleteCount = 0;
    private int StarCompleteCount = 0;
    
	void Start () 
	{
	    // TRICKGESTURE and GESTUREDETECTORID values share one int ID space here, and Update polls
	    // with the same casts.
	    GESTURES.SetupDetection( new int[] {
	        (int)TRICKGESTURE.TRIANGLE,
	        (int)TRICKGESTURE.SQUARE,
	        (int)TRICKGESTURE.SPIRAL,
	        (int)TRICKGESTURE.TABLE,
	        (int)TRICKGESTURE.U,
	        (int)TRICKGESTURE.Z,
	        (int)GESTUREDETECTORID.GESTURE_STAR
	    });	
	}
	
	void Update () 
	{
	     // A counter rises once for every frame in which IsComplete returns true for its ID.
	     if( GESTURES.IsComplete( (int)TRICKGESTURE.TRIANGLE))
	         TriCompleteCount++;
	     if( GESTURES.IsComplete( (int)TRICKGESTURE.SQUARE))
	         SqrCompleteCount++;
	     if( GESTURES.IsComplete( (int)TRICKGESTURE.SPIRAL))
	         SpiCompleteCount++;
	     if( GESTURES.IsComplete( (int)TRICKGESTURE.TABLE))
	         TabCompleteCount++;
	     if( GESTURES.IsComplete( (int)TRICKGESTURE.U))
	         UCompleteCount++;
	     if( GESTURES.IsComplete( (int)TRICKGESTURE.Z))
	         ZCompleteCount++;
	     if( GESTURES.IsComplete( (int)GESTUREDETECTORID.GESTURE_STAR))
	         StarCompleteCount++;
	         
	     TriScreenText.text = "Triangles: "+TriCompleteCount;
	     SqrScreenText.text = "Squares: "+SqrCompleteCount;
	     SpiScreenText.text = "Spirals: "+SpiCompleteCount;
	     TabScreenText.text = "Tables: "+TabCompleteCount;
	     UScreenText.text = "Us: "+UCompleteCount;
	     ZScreenText.text = "Zs: "+ZCompleteCount;
	     StarScreenText.text = "Stars: "+StarCompleteCount;
	}
}
