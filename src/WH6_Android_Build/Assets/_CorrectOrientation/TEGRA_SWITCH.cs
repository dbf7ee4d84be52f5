/// <summary>
/// Keeps only the scene content meant for the device class in PERSISTANTCONTROL. Objects listed for
/// T20 stay active when the class is at most T20, and T30 objects and UV generator components stay
/// when it is at least T30; the rest are deactivated or disabled, then destroyed immediately. Setup
/// runs from Start or a later OnEnable once the device class is ready. It also runs when the nested
/// receiver, registered in Awake and unregistered in OnDestroy, gets EVNT_TEGRASWITCH while the
/// object is active.
/// </summary>
public class TEGRA_SWITCH : UnityEngine.MonoBehaviour
{
	public const bool m_bDestroy_LOD_Objects = true;
	
	public UnityEngine.GameObject[] T20_Only;
	public UnityEngine.GameObject[] T30_Only;
	
	public GENERATELMUVS[] T30_MeshUVgenerators;
	public GENERATELMUVSSKIN[] T30_SkinUVgenerators;
	
	public class TEGRA_SWITCH_EVENT_RX : LAEVENT_RECEIVER
	{
		public TEGRA_SWITCH theSwitch;
		
		public override void OnEvent (LAEVENTTYPE evnt, params object[] parameters)
		{
			if( evnt == LAEVENTTYPE.EVNT_TEGRASWITCH )
			{
				if( theSwitch != null ) theSwitch.UpdateSetup();
			}
		}
	}
	
	private TEGRA_SWITCH_EVENT_RX event_rx;
	
	private bool m_bStarted = false;
	
	void Awake()
	{
		event_rx = new TEGRA_SWITCH_EVENT_RX();
		event_rx.theSwitch = this;
		event_rx.RegisterEvent();
	}
	
	void Start ()
	{
		m_bStarted = true;
		if( PERSISTANTCONTROL.m_DeviceClassReady )
		{
			Setup();
		}
	}
	
	void OnEnable ()
	{
		// m_bStarted skips the OnEnable that Unity runs before Start, leaving the first Setup to
		// Start.
		if( m_bStarted && PERSISTANTCONTROL.m_DeviceClassReady )
		{
			Setup();
		}
	}
	
	void OnDestroy ()
	{
		if( event_rx != null )
		{
			event_rx.UnRegisterEvent();
		}
	}
	
	void Setup ()
	{
		// Since the constant is true, each flag is simply the device class test.
		bool bT20 = PERSISTANTCONTROL.DeviceClass <= DEVICECLASS.T20 ? m_bDestroy_LOD_Objects : false;
		bool bT30 = PERSISTANTCONTROL.DeviceClass >= DEVICECLASS.T30 ? m_bDestroy_LOD_Objects : false;
		
		foreach( var objT20 in T20_Only )
		{
			// Entries already destroyed by an earlier Setup compare as null and are skipped.
			if( objT20 )
			{
				objT20.SetActiveRecursively( bT20 );
				if( !bT20 )
				{
					UnityEngine.Object.DestroyImmediate(objT20);
				}
			}
		}
		
		foreach( var objT30 in T30_Only )
		{
			if( objT30 )
			{
				objT30.SetActiveRecursively( bT30 );
				if( !bT30 )
				{
					UnityEngine.Object.DestroyImmediate(objT30);
				}
			}
		}
		
		foreach( var uvGen in T30_MeshUVgenerators )
		{
			if( uvGen )
			{
				uvGen.enabled = bT30;
				if( !bT30 )
				{
					UnityEngine.Object.DestroyImmediate(uvGen);
				}
			}
		}
		
		foreach( var uvGenSkin in T30_SkinUVgenerators )
		{
			if( uvGenSkin )
			{
				uvGenSkin.enabled = bT30;
				if( !bT30 )
				{
					UnityEngine.Object.DestroyImmediate(uvGenSkin);
				}
			}
		}
	}
	
	public void UpdateSetup ()
	{
		if( gameObject.active ) Setup();
	}
}
