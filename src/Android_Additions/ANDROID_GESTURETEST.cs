using UnityEngine;

public class ANDROID_GESTURETEST : MonoBehaviour
{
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
	    GESTURES.SetupDetection( new int[] {
	        (int)GESTURES.DETECTION_QUAD.TRIANGLE,
	        (int)GESTURES.DETECTION_QUAD.SQUARE,
	        (int)GESTURES.DETECTION_QUAD.SPIRAL,
	        (int)GESTURES.DETECTION_QUAD.TABLE,
	        (int)GESTURES.DETECTION_QUAD.U_TOP,
	        (int)GESTURES.DETECTION_QUAD.Z_MIRROR,
	        (int)GESTURES.DETECTION_SINGLE.STAR
	    });	
	}
	
	void Update () 
	{
	     if( GESTURES.IsComplete( (int)GESTURES.DETECTION_QUAD.TRIANGLE))
	         TriCompleteCount++;
	     if( GESTURES.IsComplete( (int)GESTURES.DETECTION_QUAD.SQUARE))
	         SqrCompleteCount++;
	     if( GESTURES.IsComplete( (int)GESTURES.DETECTION_QUAD.SPIRAL))
	         SpiCompleteCount++;
	     if( GESTURES.IsComplete( (int)GESTURES.DETECTION_QUAD.TABLE))
	         TabCompleteCount++;
	     if( GESTURES.IsComplete( (int)GESTURES.DETECTION_QUAD.U_TOP))
	         UCompleteCount++;
	     if( GESTURES.IsComplete( (int)GESTURES.DETECTION_QUAD.Z_MIRROR))
	         ZCompleteCount++;
	     if( GESTURES.IsComplete( (int)GESTURES.DETECTION_SINGLE.STAR))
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
