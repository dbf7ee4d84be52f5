using UnityEngine;

public class ScreenSizeViewer : MonoBehaviour {
	
	public int ScreenWidth;
	public int ScreenHeight;
	

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
		// Mirrors the screen size into public fields every frame so it can be read in the
		// inspector.
		ScreenWidth = Screen.width;
		ScreenHeight = Screen.height;
	}
}
