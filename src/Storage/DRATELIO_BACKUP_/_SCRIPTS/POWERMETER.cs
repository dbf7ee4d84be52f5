/*
 * Draws a GUI power bar in the lower-left corner of the screen: a background, a value texture
 * clipped to show the current level, a star that fades in near full power, and a single expanding
 * pulse when full power is reached. Other code sets the target level, height factor and visibility
 * through the static setters. Those fields are static, so every instance shares them. Update moves
 * the shown level toward the target at m_Damping per second and computes all rects; OnGUI only
 * draws them.
 */
using UnityEngine;

public class POWERMETER : MonoBehaviour 
{
	[System.Serializable]
	public class METRICS 
	{
		/// <summary>
		/// Pixel positions for the star and pulse centres are counted up from the bottom of the
		/// screen, since they are subtracted from Screen.height.
		/// </summary>
		public const int StarX = 63;
		public const int StarY = 246;
		public const int PulseX = 66;
		public const int PulseY = 246;
		public const int PulseSize = 256;
		public const int PulseStartSize = 71;
		public const int PulsePower = 2;
		public const int PowerBegin = 15;
		public const int PowerEnd = 41;
		public const float StarBegin = 0.68f;
		public const float PulseTime = 0.2F;
		public const int PixelBorderTop = 53;
		public const int PixelBorderBottom = 26;
	};
	
	public Texture2D	m_PulseTexture;
	public Texture2D	m_StarTexture;
	public Texture2D	m_ValueTexture;
	public Texture2D	m_BackTexture;

	public float		m_Damping;

	/// <summary>
	/// Target level in 0..1, shared by all instances through SetPowerLevel.
	/// </summary>
	private static float  	m_fPowerWanted;
    private float        	m_fPowerDamped;
    private float	 		m_fPulseTimer;
	private bool			m_bPulsing;
	private bool			m_bPulsed;
    private RectOffset		m_roPowerBarBorder = new RectOffset();
	private Rect			m_rPowerBarRect = new Rect();
	private Rect			m_rPowerBackRect = new Rect();
	private Rect			m_rStarRect = new Rect();
	private Rect			m_rPulseRect = new Rect();
	private Rect			m_rPowerBarGroup = new Rect();
	private Rect			m_rPowerValueGroup = new Rect();
	private Color			m_cStarCol = Color.white;
	private Color			m_cPulseCol = Color.white;
	
	void Start () 
	{
		m_rPowerBarGroup.height = m_BackTexture.height;
		m_rPowerBarGroup.width = m_BackTexture.width;
		m_rPowerBarGroup.x = 0;
		m_rPowerBarGroup.y = Screen.height - m_rPowerBarGroup.height;
		m_rPowerValueGroup.height = m_ValueTexture.height;
		m_rPowerValueGroup.width = m_ValueTexture.width;
		m_rPowerValueGroup.x = 0;
		m_rPowerValueGroup.y = 0;
		m_roPowerBarBorder.left = 0;
		m_roPowerBarBorder.right = 0;
		m_roPowerBarBorder.top = METRICS.PixelBorderTop;
		m_roPowerBarBorder.bottom = METRICS.PixelBorderBottom;
		m_rPowerBarRect.x = 0;
		m_rPowerBarRect.y = 0;
		m_rPowerBarRect.width = m_ValueTexture.width;
		m_rPowerBarRect.height = m_ValueTexture.height;
		m_rPowerBackRect.x = 0;
		m_rPowerBackRect.y = 0;
		m_rPowerBackRect.width = m_BackTexture.width;
		m_rPowerBackRect.height = m_BackTexture.height;
		// Centres the star texture on the StarX/StarY point; Update recomputes y each frame to
		// follow the bar's height.
		m_rStarRect.x = METRICS.StarX - m_StarTexture.width * 0.5F;
		m_rStarRect.y = Screen.height - METRICS.StarY - m_StarTexture.height * 0.5F;
		m_rStarRect.width = m_StarTexture.width;
		m_rStarRect.height = m_StarTexture.height;
	}

    private static float   m_fSize = 1;
    private static bool    bEnabled = true;
    void Update () 
	{
        // Snaps to the target when within one step, otherwise moves one step of
        // m_Damping·deltaTime. Example: target 1, shown 0.5, m_Damping 2, deltaTime 0.1 gives 0.7.
        if(Mathf.Abs(m_fPowerWanted - m_fPowerDamped) < m_Damping*Time.deltaTime)
            m_fPowerDamped = m_fPowerWanted;
        if(m_fPowerWanted > m_fPowerDamped)
            m_fPowerDamped += m_Damping*Time.deltaTime;
        if(m_fPowerWanted < m_fPowerDamped)
            m_fPowerDamped -= m_Damping*Time.deltaTime;
		
		m_rPowerBarGroup.height = m_BackTexture.height * m_fSize;
		m_rPowerBarGroup.y = Screen.height - m_rPowerBarGroup.height;
		m_rStarRect.y = Screen.height - METRICS.StarY - m_StarTexture.height * 0.5F - (m_rPowerBarGroup.height - m_BackTexture.height);
		// The fill runs from PowerBegin pixels at level 0 to 41 pixels below the top at level 1,
		// truncated to whole pixels. Example: height 256 at level 0.5 gives 15 + 0.5 × 200 = 115.
		float val = (int) (METRICS.PowerBegin + m_fPowerDamped * (m_rPowerBarGroup.height - METRICS.PowerEnd - METRICS.PowerBegin));
        
		m_rPowerValueGroup.height = val;
        // The value group sits on the bar's bottom with height val. Shifting the full-height
        // texture up by the group's y keeps it aligned with the background while the group clips
        // its top.
        m_rPowerValueGroup.y = m_rPowerBarGroup.height - val;
        m_rPowerBarRect.y = -m_rPowerValueGroup.y;

        m_rPowerBackRect.height = m_rPowerBarGroup.height;
        m_rPowerBarRect.height = m_rPowerBarGroup.height;

        // Star alpha is 0 up to 0.68 and rises linearly to 1 at full power; level 0.84 gives 0.5.
        m_cStarCol.a = (m_fPowerDamped > METRICS.StarBegin) ? (m_fPowerDamped-METRICS.StarBegin)/(1-METRICS.StarBegin) : 0;
		
		// The pulse starts when the shown level reaches 1 and is re-armed only after it drops
		// below 1, so staying full plays it once.
		if(!m_bPulsing && m_fPowerDamped >= 1.0f) m_bPulsing = true;
		if(m_fPowerDamped < 1.0f) {
			m_bPulsed = false;
			m_bPulsing = false;
		}
        if(m_bPulsing && !m_bPulsed)
        {
            float   t, tt, size;
            m_fPulseTimer += Time.deltaTime;

            t = m_fPulseTimer/METRICS.PulseTime;
            // With PulsePower 2 the loop squares t once. Example: 0.1 s in, t = 0.5 becomes 0.25,
            // so the pulse is 256 × 0.25 + 71 = 135 px wide, with alpha 0.75.
            for(tt = METRICS.PulsePower; tt >= 2; --tt) t*=t;
            size = ((float)METRICS.PulseSize)*t + METRICS.PulseStartSize;

            m_rPulseRect.x = METRICS.PulseX - size*0.5F;
            m_rPulseRect.y = Screen.height - METRICS.PulseY - size*0.5F - (m_rPowerBarGroup.height - m_BackTexture.height);
            m_rPulseRect.height = m_rPulseRect.width = size;

            m_cPulseCol.a = 1-t;
			if(m_fPulseTimer >= METRICS.PulseTime) {
				m_bPulsed = true;
				m_bPulsing = false;
			}
        } else {
            m_fPulseTimer = 0;
            m_rPulseRect.x = METRICS.PulseX;
            m_rPulseRect.y = METRICS.PulseY;
            // A zero-size rect hides the pulse while it is not playing.
            m_rPulseRect.height = m_rPulseRect.width = 0;
        }
	}

    public void OnGUI() 
	{
        if(!bEnabled) return;
        GUI.matrix = Matrix4x4.identity;
        GUI.skin.box = new GUIStyle();
        GUI.skin.box.stretchHeight = true;
        GUI.skin.box.stretchWidth = true;

        // The top and bottom border slices keep the textures' end caps unstretched when the box
        // height changes with the size factor.
        GUI.skin.box.border = m_roPowerBarBorder;
        GUI.BeginGroup(m_rPowerBarGroup);
            GUI.skin.box.normal.background = m_BackTexture;
            GUI.Box(m_rPowerBackRect, string.Empty);
            GUI.BeginGroup(m_rPowerValueGroup);
                GUI.skin.box.normal.background = m_ValueTexture;
                GUI.Box(m_rPowerBarRect, string.Empty);
            GUI.EndGroup();
        GUI.EndGroup();

        GUI.skin.box.border = new RectOffset(0,0,0,0);
        GUI.color = m_cStarCol;
        GUI.skin.box.normal.background = m_StarTexture;
        GUI.Box(m_rStarRect, string.Empty);

        GUI.color = m_cPulseCol;
        GUI.skin.box.normal.background = m_PulseTexture;
        GUI.Box(m_rPulseRect, string.Empty);
    }

    public static void SetPowerLevel(float Power) 
	{ 
		// Clamped to 0..1, so values above 1 still count as full power and start the pulse.
		m_fPowerWanted = Mathf.Clamp01(Power);
	}

    public static void SetPowerSize(float Size)
    {
        // Multiplies the background's height; the bar grows upward from the screen bottom, and the
        // star and pulse move up by the added height.
        m_fSize = Size;
    }

    public static void SetEnable(bool enable)
    {
        bEnabled = enable;
    }
}
