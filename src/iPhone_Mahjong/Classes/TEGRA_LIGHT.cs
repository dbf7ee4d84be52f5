/*
 * Switches every Light beneath this object between per-pixel and per-vertex rendering by device
 * class; classes at or above T20 get pixel lighting. Setup runs at Start and on later enables,
 * once PERSISTANTCONTROL reports the device class ready. It runs again on each EVNT_TEGRASWITCH
 * event, through the receiver registered in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class TEGRA_LIGHT : MonoBehaviour {

	
	public class TEGRA_LIGHT_EVENT_RX : LAEVENT_RECEIVER
	{
		public TEGRA_LIGHT	theLight;
		public override void OnEvent(LAEVENTTYPE evnt, params object[] parameters)
		{
			switch(evnt)
			{
				case LAEVENTTYPE.EVNT_TEGRASWITCH:
				{
					if (theLight != null)
					{
						theLight.UpdateSetup();
					}
					break;
				}
			}
		}
	}
	
    TEGRA_LIGHT_EVENT_RX	event_rx;
	/// <summary>
	/// OnEnable runs before Start on the first enable; this flag stops it from calling Setup until
	/// Start has run.
	/// </summary>
	bool					m_bStarted;
	
	// Use this for initialization
	void Awake () 
	{
		event_rx = new TEGRA_LIGHT_EVENT_RX();
		event_rx.theLight = this;
		event_rx.RegisterEvent();
	}

    void Start()
    {
		m_bStarted = true;
        if(PERSISTANTCONTROL.m_DeviceClassReady)
        {
            Setup();
        }
    }

	void OnEnable()
	{
        if (m_bStarted && PERSISTANTCONTROL.m_DeviceClassReady)
        {
            Setup();
        }
	}
	
	void OnDestroy()
	{
		if (null != event_rx)
			event_rx.UnRegisterEvent();
	}
	
    void Setup()
    {
		foreach(Light tLight in this.GetComponentsInChildren<Light>())
		{
			tLight.renderMode = ((int)PERSISTANTCONTROL.DeviceClass >= (int)DEVICECLASS.T20) ? LightRenderMode.ForcePixel : LightRenderMode.ForceVertex;
		}
		
	}

	/// <summary>
	/// Skips inactive objects; OnEnable reapplies the setting when they are enabled again.
	/// </summary>
	public void UpdateSetup()
	{
		if (gameObject.active)
		{
			Setup();
		}
	}
}
