using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A keyboard key with front and back text meshes. Each state step is a 180° turn about Y. Text is
/// swapped while the key passes edge-on, and hover raises and scales the key.
/// </summary>
public class KEY : MonoBehaviour {

  // Animation properties of the key to be
    public static bool UseCameraVector;
    /// <summary>
    /// Shared by all keys. It must be assigned before any key animates, because Update evaluates it
    /// unconditionally.
    /// </summary>
    public static AnimationCurve TransitionCurve;
    public static Vector3 m_TransVec;
    public static float RaiseFactor = 5;
    public static float ScaleFactor = 5;
    public static float RaiseSpeed = 50;
    public static float ScaleSpeed = 50;
    public static float SpinSpeed = 100;

    // References to the camera, collider and text mesh objects
    private Camera m_Camera;
    private Collider m_Collider;
    /// <summary>
    /// Gets the key collider - the 3d mesh for the keyh
    /// </summary>
    public Collider KeyCollider
    {
        get { return m_Collider; }
    }
    private TextMesh m_TextMesh;
    /// <summary>
    /// Gets the key text mesh - the text pertaining to the displayed state on the key
    /// </summary>
    public TextMesh KeyTextMesh
    {
        get { return m_TextMesh; }
    }
    private TextMesh m_TextMeshF;
    private TextMesh m_TextMeshR;
    
    //Value indicating this key's initial state
    public int m_FirstState;
    
    // The state of this key
    private int m_State;

    //Flag indicating if this key can be animated
    public bool m_IsAnimatable = true;
    //Flag indicating if the key text is visible
    public bool m_IsVisible = true;
    
    // cached transform
    private Vector3 m_OriginP;
    private Quaternion m_OriginR;
    private Vector3 m_RaiseN;
    public SYSKEY m_SysCmd = SYSKEY.NOT_SYS_KEY;

    // List of states this key can exhibit
    public List<string> m_StrStates = new List<string>();

    private float m_fRot;

    private float m_fScaleWant = 1.0f;
    private float m_fScaleSpeed = 1.0f;

    private float m_fRaiseDistWant = 0.0f;

    private float m_fRotWant = 0.0f;
    private int m_StateWant;

    private float m_fRotDelay = 0.0f;

    // The translation of this key
    private Vector3 m_RaisePos = Vector3.zero;
    private Vector3 m_TransPos = Vector3.zero;
    // The amount of translation
    private float m_fTransitionTimer;
    private float m_fTransitionTo;
    
    // For animating the button state
	private bool m_bAnimating = true;
	private bool m_bRotating = true;

  // the current uppercase state
	private int m_iIsUppercase = -1;
  // the previous uppercase state
  private int m_iPrevIsUppercase = -1;

  	// First run - always true
  	private bool firstRun = true;

    // Executed upon instantiation
    void Awake() {
      gameObject.tag = "Keyboard_Key";
      m_State = m_FirstState;
      m_StateWant = m_FirstState;

    }

    // Executed on first frame upon enabling
    void Start() {
        // Requires a child named "Mesh" that has a collider.
        m_Collider = transform.FindChild("Mesh").collider;
        if (transform.FindChild("TextMeshF")) {
            m_TextMeshF = transform.FindChild("TextMeshF").GetComponent<TextMesh>();
        }
        if (transform.FindChild("TextMeshR")) {
            m_TextMeshR = transform.FindChild("TextMeshR").GetComponent<TextMesh>();
        }
        m_TextMesh = m_TextMeshF;

        if (m_TextMeshF && m_TextMeshR) {
            // Position the mesh of the key in same plane so that the hover position is correct and the mesh is centred
            Vector3 pos = m_TextMeshF.transform.localPosition; ;
            // The faces sit 0.2 either side of the mesh. The front is turned 180° so it reads from
            // the opposite side.
            pos.z = 0.2f;
            m_TextMeshF.transform.localPosition = pos;

            m_TextMeshF.transform.localEulerAngles = new Vector3(0, 180.0f, 0);

            pos = m_TextMeshR.transform.localPosition;
            pos.z = -0.2f;
            m_TextMeshR.transform.localPosition = pos;

            m_TextMeshR.transform.localEulerAngles = new Vector3(0, 0, 0);

            pos = transform.FindChild("Mesh").transform.localPosition;
            pos.z = 0.0f;
            transform.FindChild("Mesh").transform.localPosition = pos;
        }

      m_OriginP = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
      m_RaisePos = m_OriginP;
      // Stores the world rotation, which matches UpdateRotation writing transform.rotation.
      m_OriginR = new Quaternion(transform.rotation.x, transform.rotation.y, transform.rotation.z, transform.rotation.w);

      if(UseCameraVector && (m_Camera || (m_Camera = FRONTENDCONTROLLER.GUICamera))) {
        m_RaiseN = (m_Camera.transform.position-transform.position).normalized;
      } else {
        m_RaiseN = Vector3.forward;
      }

        //Simple register the instanced key at the global keyboard manager
        KEYBOARD.RegisterKey(this);
    }

  float prevDot = 0;

    // Handle transition and rotation animation - Executed once per frame
	void Update () {
  
    // Account for shift and caps lock
    m_iIsUppercase = KEYBOARD.m_bUpperCase?1:0; 
    // SHIFT shows state 0 when uppercase and state 1 otherwise.
    if (m_SysCmd == SYSKEY.SHIFT) {
      // if the current state trying to get to is different from the target state start rotating
      m_StateWant = KEYBOARD.m_bUpperCase ? 0 : 1;
      if (m_StateWant != m_State) {
        m_bRotating = true;
      }
    }

		if(m_bAnimating){ 
			UpdateTransition();
	        
	        
	        // calc required translation
	        Vector3 TransVec = new Vector3(m_TransVec.x / transform.lossyScale.x, m_TransVec.y / transform.lossyScale.y, m_TransVec.z / transform.lossyScale.z);
	        m_TransPos = TransitionCurve.Evaluate(m_fTransitionTimer) * TransVec;
	        
	        Vector3 RaisePos = m_OriginP + (m_RaiseN) * m_fRaiseDistWant;
	        // The raise is tracked apart from the transition offset, so the curve adds on top
	        // without disturbing the MoveTowards step.
	        m_RaisePos = Vector3.MoveTowards(m_RaisePos, RaisePos, RaiseSpeed * Time.deltaTime);
	        transform.localPosition = m_RaisePos + m_TransPos;
	        
	        //Scale
	        Vector3 ScaleWant = Vector3.one * m_fScaleWant;
	        // The target is absolute, not relative to the starting scale, so the rest scale is
	        // always 1.
	        transform.localScale = Vector3.MoveTowards(transform.localScale, ScaleWant, m_fScaleSpeed * Time.deltaTime);
	
      // check state needs to be updated
      if (m_StrStates.Count > 0 && m_StrStates[m_State] == m_StrStates[m_StateWant]) {
        m_StateWant = m_State;
        m_bRotating = true;
      }  
	        
			//then check if the objects have reached the target - if so stop animating.  Stop it :)
			if(m_fTransitionTimer == m_fTransitionTo && (RaisePos+m_TransPos-transform.localPosition).sqrMagnitude <= 0.0001f){
				if( (ScaleWant-transform.localScale).sqrMagnitude <= 0.0001f){
					m_bAnimating = false;
				}
			}
		} else {

         // Calc the transition vector and scale it to the global scale
	        Vector3 TransVec = new Vector3(m_TransVec.x / transform.lossyScale.x, m_TransVec.y / transform.lossyScale.y, m_TransVec.z / transform.lossyScale.z);
	        // The vector distance localized to the transition animation length - for each axes
	        m_TransPos = TransitionCurve.Evaluate(m_fTransitionTimer) * TransVec;

			
			// When idle, the key wakes if the timer, position or scale no longer match, for
			// example after PlayTransition.
			if(m_fTransitionTimer != m_fTransitionTo){
				m_bAnimating = true;
			} else {
				if(!((m_OriginP + (m_RaiseN) * m_fRaiseDistWant + m_TransPos-transform.localPosition).sqrMagnitude <= 0.0001f)){
					m_bAnimating = true;
				} else {
					if(!((Vector3.one * m_fScaleWant-transform.localScale).sqrMagnitude <= 0.0001f)){
						m_bAnimating = true;
					}
				}
			}
		}

    if (m_bRotating) {
      UpdateRotation();
    }

	}



  void LateUpdate() {
    // must do this in late update as have our Quaternion animating

    float newDot = Vector3.Dot(transform.forward, m_RaiseN);
    bool wasFacingBack = prevDot < 0.0f;
    bool nowFacingBack = newDot < 0.0f;

  	if(m_StrStates.Count > 0){ 
      if (wasFacingBack != nowFacingBack || firstRun) {
			firstRun = false;
        // A 180° step crosses edge-on once, so the state moves one step per crossing and text
        // follows the rotation.
        if (m_State > m_StateWant) {
          --m_State;
        }
        if (m_State < m_StateWant) {
          ++m_State;
        }
        
        if (nowFacingBack) {
          m_TextMeshF.text = m_StrStates[m_State];
          m_TextMeshR.text = string.Empty;
          m_TextMesh = m_TextMeshF;
          // An empty state string hides every child renderer, including the key mesh.
          m_IsVisible = m_TextMeshF.text.Length > 0;
        } else {

          m_TextMeshR.text = m_StrStates[m_State];
          m_TextMeshF.text = string.Empty;
          m_TextMesh = m_TextMeshR;
          m_IsVisible = m_TextMeshR.text.Length > 0;
        }
        
        foreach (Transform child in transform) {
          if(child.renderer) {
            child.renderer.enabled = m_IsVisible;
          }
        }
      }
    }
    prevDot = newDot;

    // Case is applied only when the shift state changes. Starting at -1 makes the first LateUpdate
    // apply it.
    if (m_iPrevIsUppercase != m_iIsUppercase) {
      m_iPrevIsUppercase = m_iIsUppercase;
      if (m_SysCmd == SYSKEY.NOT_SYS_KEY && m_TextMesh) {
        m_TextMesh.text = KEYBOARD.m_bUpperCase ? m_TextMesh.text.ToUpper() : m_TextMesh.text.ToLower();
      }
    }
  
  }

    // Initialises when the object takes hover
	public void OnHover(){

		if(this.m_IsAnimatable){

            // The raise distance is scaled by the keyboard's depth scale
            m_fRaiseDistWant = RaiseFactor * KEYBOARD.GetScale().z; 
			m_fScaleWant = ScaleFactor;
			Vector3 v3ScaleWant = Vector3.one * m_fScaleWant;
			Vector3 v3CurScale = transform.localScale;
			// The distance is divided by ScaleSpeed, so it acts as a duration. With the defaults,
			// 1 to 5 is a distance of about 6.93, or about 0.139 per second.
			m_fScaleSpeed = (v3ScaleWant - v3CurScale).magnitude / ScaleSpeed;
			m_bAnimating = true;
		}
	}

    // Return from hover animation
	public void OnUnHover(){
		
		if(this.m_IsAnimatable){
	
			// The return uses the speed computed at the last hover.
			m_fRaiseDistWant = 0.0f;
			m_fScaleWant = 1.0f;
			m_bAnimating = true;
		}
	}

    // Set current state
	public void SetState(int state, float delay = 0.0f){
      // States below m_FirstState or past the list end are ignored, as are states showing the
      // current text.
      if (state < m_FirstState) {
        return;
      }
      if (state > m_StrStates.Count-1) {
        return;
      }
      if (m_StrStates[m_State] == m_StrStates[state]) {
        return;
      }
      m_fRotDelay = delay;
      m_StateWant = state;
      m_bRotating = true;
	}

    //Start transition
    public void PlayTransition(float delay = 0.0f) {
      m_fTransitionTo = 1;
      // The timer starts at -delay and counts up to 1, so the curve starts moving only after the
      // delay.
      m_fTransitionTimer = -delay;
      m_bAnimating = true;
    }

    //Update the transition
    void UpdateTransition() {
      float delta = 0.0f;

      // Amount of time has passed since last update
      delta += Time.deltaTime;

      // Timer is ahead of target time - compare and animated the timer back to the target
      if (m_fTransitionTimer > m_fTransitionTo) {
        // Moves the timer toward the target by deltaTime and snaps rather than overshoots.
        if (m_fTransitionTimer - m_fTransitionTo <= delta) {
          m_fTransitionTimer = m_fTransitionTo;
        } else {
          m_fTransitionTimer -= delta;
        }
      }
      // Timer is behind target time - compare and animate the timer forward towards the target
      if (m_fTransitionTimer < m_fTransitionTo) {
        if (m_fTransitionTo - m_fTransitionTimer <= delta) {
          m_fTransitionTimer = m_fTransitionTo;
        } else {
          m_fTransitionTimer += delta;
        }
      }
    }

    // Update the Euler y Rotation, locally
    void UpdateRotation() {
      // Each state past m_FirstState adds 180°. For example, first state 0 and wanted state 2 give
      // 360°.
      m_fRotWant = 180.0f * (m_StateWant - m_FirstState);

      float deltaRot = 0.0f;

      // if delay is zero, update the rotation by the spin speed
      if (m_fRotDelay == 0.0f) {
        deltaRot += SpinSpeed*Time.deltaTime;
      }

      // If a rotation delay exists
      if(m_fRotDelay > 0) {
        // Which means that delta rotation does not exist yet, so minus
        // the delay from the time until it reaches zero
        m_fRotDelay -= Time.deltaTime;
      }
      if (m_fRotDelay < 0.0f) {
        deltaRot += SpinSpeed*m_fRotDelay;
        m_fRotDelay = 0.0f;
      }

      // Animate the Y Rotation of the key from the current m_fRot to the the target
      // m_fRotWant.
      if (m_fRot > m_fRotWant) {
        // Snaps when the remaining angle is within this frame's step, so the key never overshoots.
        if (m_fRot - m_fRotWant <= deltaRot) {
          m_fRot = m_fRotWant;
        } else {
          m_fRot -= deltaRot;
        }
      }
      if (m_fRot < m_fRotWant) {
        if (m_fRotWant - m_fRot <= deltaRot) {
          m_fRot = m_fRotWant;
        } else {
          m_fRot += deltaRot;
        }
      }

      // class the Euler Rotation onto the front and back of the key
        transform.rotation = m_OriginR *
                             Quaternion.Euler(0.0f,m_fRot,0.0f);

      // Rotation stops only when the angle is reached and no delay is pending.
      if (m_fRot == m_fRotWant && m_fRotDelay == 0.0f) {
        m_bRotating = false;
      }
    }
}
