/*
 * Chooses this renderer's shared material from MaterialOptions, indexed by device class. Setup
 * runs at Start and on later enables once the device class is ready, and on each EVNT_TEGRASWITCH
 * event through the receiver registered in Awake.
 */
using UnityEngine;

public class TEGRA_MATERIAL_OPTION : MonoBehaviour {
	
	public Material[]	MaterialOptions;
	
	public class TEGRA_MATERIAL_SWITCH_EVENT_RX : LAEVENT_RECEIVER
	{
		public TEGRA_MATERIAL_OPTION	theOption;
		public override void OnEvent(LAEVENTTYPE evnt, params object[] parameters)
		{
			switch(evnt)
			{
				case LAEVENTTYPE.EVNT_TEGRASWITCH:
				{
					if (theOption != null)
					{
						theOption.UpdateSelection();
					}
					break;
				}
			}
		}
	}
	
    TEGRA_MATERIAL_SWITCH_EVENT_RX	evnt_rx;
	bool							m_bStarted;
	
	// Use this for initialization
	void Awake () 
	{
		evnt_rx = new TEGRA_MATERIAL_SWITCH_EVENT_RX();
		evnt_rx.theOption = this;
		evnt_rx.RegisterEvent();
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
		if (null != evnt_rx)
			evnt_rx.UnRegisterEvent();
	}
	
    /// <summary>
    /// The device class value is used as an index, and nothing is assigned when it is out of range.
    /// Either way, the array is replaced by an empty one, so only the first call can change the
    /// material; later calls leave it as it is.
    /// </summary>
    void Setup()
    {
		int iDevice = (int)PERSISTANTCONTROL.DeviceClass;
		if (iDevice < MaterialOptions.Length)
		{
			for (int i = 0; i < MaterialOptions.Length; ++i)
			{
				if (i == iDevice)
				{
					renderer.sharedMaterial = MaterialOptions[i];
				}
				else
				{
					MaterialOptions[i] = null;
				}
			}
		}
		MaterialOptions = new Material[]{};
	}
	
	public void UpdateSelection()
	{
		Setup();
	}
}
