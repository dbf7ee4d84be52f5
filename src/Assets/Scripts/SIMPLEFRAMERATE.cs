/*
 * Debug readout refreshed every frame. It builds a text from screen size, device class and
 * PERSISTANTCONTROL.framerate, with each part switched by its Draw flag. The text goes to a child
 * GUIText and/or TextMesh. While playing, the text is tinted m_Green when the framerate is at or
 * above Threshold and m_Red below it. Awake and Start each destroy this object if another readout
 * is already present.
 */
using UnityEngine;

public class SIMPLEFRAMERATE : MonoBehaviour
{
	public bool DrawFramerate=true;
	public bool DrawScreenSize=true;
	public bool DrawDeviceType=true;
	
	
	string screensize;
	string device;
	
	public bool ControlFramerate;
	public float Current;
	public float ThreadSleep;
	
	public int Threshold = 30;
	public Color m_Green = Color.green;
	public Color m_Red = Color.red;
	
	public int Target = 30;
	public float ThreadSleepDelta = 1.0f;
	
	private string text = string.Empty;

	/// <summary>
	/// Static, so it persists across scene loads and records that a copy has already woken while
	/// playing.
	/// </summary>
	static bool bLoaded = false;
    void Awake()
    {
        if(Application.isPlaying)
        {
            if(bLoaded)
            {
                Destroy(this.gameObject);
            }
            else
            {
                bLoaded = true;
            }
        }
    }
	
	void Start()
	{
        // Tagging itself first lets the count below include this instance, so a count above one
        // means another readout already carries the tag.
        this.gameObject.tag = "FrameRate";
        if(GameObject.FindGameObjectsWithTag("FrameRate").Length > 1)
        {
            Destroy(this.gameObject);
        }
	}
	
    bool neednewline = false;
    bool needspace = false;
	void Update()
	{
		text = string.Empty;
        neednewline=false;
        needspace=false;
		
        
        switch(PERSISTANTCONTROL.DeviceClass)
        {
            case DEVICECLASS.UNKNOWN:
                device = "UnknownDevice";
                break;
            case DEVICECLASS.T20:
                device = "Tegra 2";
                break;
            case DEVICECLASS.T30:
                device = "Tegra 3";
                break;
            case DEVICECLASS.HIGHER:
                device = "T30+";
                break;
        }
        
		// The aspect is expressed as 16:h. For example, 1280x800 gives 16/(1280/800) = 10.0, shown
		// as "1280x800 - 16:10.0".
		screensize = Screen.width.ToString() + "x" + Screen.height.ToString()+" - 16:" + (16.0f/((float)Screen.width/(float)Screen.height)).ToString("0.0");
		if (DrawScreenSize)
        {
            text+= screensize;
			neednewline=true;
        }
        if (DrawDeviceType)
        {
            // The flags put a line break after the screen size and a space between device and FPS,
            // so with all three parts on the text is "1280x800\nTegra 3 FPS: 60".
            if(neednewline)
            {
                text+="\n";
                neednewline=false;
            }
            text+= device;
            needspace=true;
        }
        if (DrawFramerate)
        {
            if(neednewline)
            {
                text+="\n";
                neednewline=false;
            }
            if(needspace)
            {
                text+=" ";
                needspace=false;
            }
            text+= "FPS: " + PERSISTANTCONTROL.framerate;
        }
		
		if( GetComponentInChildren<GUIText>() )
		{
			GetComponentInChildren<GUIText>().text = text;
			if(Application.isPlaying)
            {
				GetComponentInChildren<GUIText>().material.color =
					PERSISTANTCONTROL.framerate >= Threshold ? m_Green : m_Red;
            }
		}
		if( GetComponentInChildren<TextMesh>() )
		{
			GetComponentInChildren<TextMesh>().text = text;
			if(Application.isPlaying)
				GetComponentInChildren<Renderer>().material.color =
					PERSISTANTCONTROL.framerate >= Threshold ? m_Green : m_Red;
		}
	}
}
