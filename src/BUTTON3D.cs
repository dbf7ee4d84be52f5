using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hover animates the button along a raise vector and scales it, and releasing hover returns it to
/// the origin captured in Start. A hit runs the ID callbacks and then the object callbacks, each
/// list in registration order.
/// </summary>
public class BUTTON3D : MonoBehaviour {
	public static bool AllowKeyboardControl = true;

	// When button is pressed this is a delegate for events to subscribe to.

	public delegate void BTNID_CALLBACK( int ID );
	public delegate void BTNOBJ_CALLBACK( BUTTON3D btn );

	/// <summary>
	/// When true and a camera is found, SetupRaiseVec overwrites m_RaiseVector with the direction
	/// from the button to the camera.
	/// </summary>
	public bool UseCameraVector = true;
	public Vector3 m_RaiseVector = Vector3.forward;

	// Configurable parameters for the animation in the editor.
	public float ScaleFactor = 1.1f;
	public float RaiseFactor = 0.0f;
	public float RaiseSpeed = 1.0f;
	public float ScaleSpeed = 1.0f;
	public float fScaleSnap = 0.001f;
	public float fRaiseSnap = 0.001f;
	public bool DynamicCameraVec = false;

	// Has this button been enabled?
	public bool m_bEnabled = true;

    // An ID for identifying a specific button without needing a reference to it's
    // object. (the lightweight way to identify it)
	public int m_ID;

	// The button is animatable or not?
	public bool m_bEnableAnimation = true;

	// The button has a renderer for events when the button is disabled
	public Renderer m_ButtonRenderer;
	
	// allow the user to use the keyboard
	public bool m_bKeyboardControl = false;
	// Key code for activating this button via the keyboard.
	public KeyCode m_Key = (KeyCode)(-1);

	/// <summary>
	/// Multiplies ScaleFactor in OnHover, so a script can vary the hover scale per button without
	/// changing the inspector value.
	/// </summary>
	public float m_ScaleFactorAdjust = 1.0f;
	public float m_ScaleSpeedAdjust = 1.0f;

	// Position offset
	public Vector3 m_Offset = Vector3.zero;

    // Camera for getting the vector between camera and button!
	private Camera m_Camera;

	// When the button is hovered the zoom should be to this level and
	// the time should be as long as desired.
	float m_fScaleWant = 1.0f;
	/// <summary>
	/// In units of scale per second. OnHover recomputes it, and OnUnHover reuses the last value, so
	/// the return runs at the same rate.
	/// </summary>
	float m_fScaleSpeed = 1.0f;
	
	// A list of methods to call when the user clicks on the button
	private List<BTNID_CALLBACK> m_HitCallbackID = new List<BTNID_CALLBACK>();
	private List<BTNOBJ_CALLBACK> m_HitCallbackOBJ = new List<BTNOBJ_CALLBACK>();
	
	// add callbacks for when the mouse enters and exits
	private List<BTNID_CALLBACK> m_EnterCallbackID = new List<BTNID_CALLBACK>();
	private List<BTNOBJ_CALLBACK> m_EnterCallbackOBJ = new List<BTNOBJ_CALLBACK>();
	private List<BTNID_CALLBACK> m_ExitCallbackID = new List<BTNID_CALLBACK>();
	private List<BTNOBJ_CALLBACK> m_ExitCallbackOBJ = new List<BTNOBJ_CALLBACK>();
    
    // For returning to origin position.
	private Color m_OriginCol;
	private Color m_AlphaCol;
	private Vector3 m_OriginP;
	private Vector3 m_OriginS;
	private Vector3 m_RaiseN;
	private float m_fRaiseDistWant = 0.0f;

	// For animating the button state
	bool m_bAnimating = true;
	
	// Has the disabled alpha been configured?
	bool m_bAlphaSet = false;
	
	// update the raise vector between me and the camera
	//////////////////////////////////////////////////////////////////////////////////

	void SetupRaiseVec() {
		if( UseCameraVector ) {
			// The assignment caches the camera on the first success. With no GUI camera, the raise
			// vector falls back to m_RaiseVector.
			if( m_Camera || (m_Camera = FRONTENDCONTROLLER.GUICamera) ) {
				if(transform.parent) {
					// The direction is rotated into the parent's space because Update moves
					// localPosition along it.
					m_RaiseN = (Quaternion.Inverse(transform.parent.rotation)*(m_Camera.transform.position-transform.position)).normalized;
				} else {
					m_RaiseN = (m_Camera.transform.position-transform.position).normalized;
				}
				m_RaiseVector = m_RaiseN;
				return;
			}
		}
		// Start normalizes m_RaiseVector before the first call, so this is unit length unless it
		// is later set to a non-unit value.
		m_RaiseN = m_RaiseVector;
	}

    // Set the amout with which the disabled button is dimmed.
    public void SetDisabledAlphaValue(float alpha){
      m_AlphaCol = Color.white;
      m_AlphaCol.a = alpha;
      m_bAlphaSet = true;
    }

   // Re-run the start-up setup of the button.
    public void Reset(){
    	// The origin is captured from the current transform. If this runs mid-animation, the
    	// raised or scaled pose becomes the new rest pose. No second collider is added, because
    	// one exists after the first Start.
    	Start();
    }
	
	// Startup alphaval, origin position and orientation, and collider setup
	void Start(){
		// Normalized before SetupRaiseVec so that the fallback path yields a unit vector.
		m_RaiseVector.Normalize();
  
      // Match the origin to the original scale and position
     m_OriginP = new Vector3(transform.localPosition.x,transform.localPosition.y,transform.localPosition.z);
     m_OriginS = new Vector3(transform.localScale.x,transform.localScale.y,transform.localScale.z);

    // The original button color - currently only allow white buttons
      // This is handy for alpha testing for an enabled state.
      m_OriginCol = Color.white;
      
      // Set the default disabled alpha so that it will be valid until a script
      // configures otherwise
      if(!m_bAlphaSet){
      	// An alpha set by a script before Start is kept. Only an unset one gets 0.5.
      	SetDisabledAlphaValue(0.5f);
      }

		// Must follow capture of the origin and come before Update uses m_RaiseN.
		SetupRaiseVec();   
      // Does the button have a collider defined?  No? Then build one from the renderer
      if(collider==null){
      	if(renderer != null){
	        // Create a box collider for the button.
	        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
			boxCollider.isTrigger = true;
	        boxCollider.center = transform.InverseTransformPoint(renderer.bounds.center);
	        // Bounds are in world space and collider size is local, so each axis is divided by
	        // lossyScale. For example, bounds 2 units wide under lossyScale 0.5 give a size of 4.
	        boxCollider.size = new Vector3(renderer.bounds.size.x/transform.lossyScale.x, renderer.bounds.size.y/transform.lossyScale.y, renderer.bounds.size.z/transform.lossyScale.z);
      	} else {
	        // Create a box collider for the button from the 1st child renderer (new front-end system has buttons with mutiple renderers, use the collider to cover all)
	        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
			boxCollider.isTrigger = true;
	        // Requires at least one child, and the first child must have a renderer.
	        boxCollider.center = transform.InverseTransformPoint(transform.GetChild(0).renderer.bounds.center);
	        boxCollider.size = new Vector3(transform.GetChild(0).renderer.bounds.size.x/transform.lossyScale.x, transform.GetChild(0).renderer.bounds.size.y/transform.lossyScale.y, transform.GetChild(0).renderer.bounds.size.z/transform.lossyScale.z);
      	}
      }
	}

    // Process the behaviour of the button animating and the button surfaces' alpha
	void Update(){
		
		// Once the target is reached, m_bAnimating stays false and transforms are left alone until
		// OnHover, OnUnHover or SetDirty.
		if(m_bAnimating && this.m_bEnableAnimation){
			// Recomputing each frame follows a camera or button that moves after hover started.
			if(DynamicCameraVec) {
				SetupRaiseVec();
			}
			// desired position is raised along the vector and offset by the user
            Vector3 RaisePos = m_OriginP + (m_RaiseN) * m_fRaiseDistWant + m_Offset;
            // Move the global position towards the desired position at a given speed
            transform.localPosition = Vector3.MoveTowards(transform.localPosition,RaisePos,RaiseSpeed*Time.deltaTime);

			// target size
            Vector3 ScaleWant = m_OriginS * m_fScaleWant;
            // move towards target taking into account time... !BUT CAREFUL! in relation to multiple buttons!
            transform.localScale = Vector3.MoveTowards(transform.localScale,ScaleWant,m_fScaleSpeed*Time.deltaTime);

            //then check if the objects have reached the target - if so stop animating.  Stop it :)
            if((RaisePos-transform.localPosition).sqrMagnitude <= fRaiseSnap){
                // The squared distance is compared against the snap value itself. A snap of 0.001
                // therefore allows about 0.032 units before the final values are snapped.
                if((ScaleWant-transform.localScale).sqrMagnitude <= fScaleSnap){
                    transform.localPosition = RaisePos;
                	transform.localScale = ScaleWant;
                    m_bAnimating = false;
                }
            }
		}
		
		// The colour is written every frame, even when not animating, so toggling m_bEnabled shows
		// without SetDirty.
		if(m_ButtonRenderer != null){
            if (m_bEnabled)
                m_ButtonRenderer.material.color = m_OriginCol;
            else
                m_ButtonRenderer.material.color = m_AlphaCol;
        }

		// -1 means no key is assigned. The static switch and the per-button flag must both be
		// true.
		if(AllowKeyboardControl && m_bKeyboardControl && (int)m_Key != -1 && Input.GetKeyDown(m_Key)){
			OnHit();
		}
	}

    // Runs when the camera is looking at the object
	public void OnHover(){
		// A disabled button ignores hover. OnUnHover has no such check, so a disabled button still
		// returns to rest.
		if(m_bEnabled){
			m_bAnimating = true;
			SetupRaiseVec();
			m_fRaiseDistWant = RaiseFactor;
			m_fScaleWant = ScaleFactor * m_ScaleFactorAdjust;
			Vector3 ScaleWant = m_OriginS * m_fScaleWant;
			Vector3 curScale = m_OriginS;
			// The distance is taken from the origin scale, so ScaleSpeed is the duration in
			// seconds. For a unit origin with ScaleFactor 1.1, the distance is about 0.173, giving
			// 0.173 per second at ScaleSpeed 1.
			m_fScaleSpeed = (ScaleWant-curScale).magnitude / ScaleSpeed;

            // Call any methods that want to run on hover
			foreach(BTNID_CALLBACK cb in m_EnterCallbackID)
				cb(m_ID);
			foreach(BTNOBJ_CALLBACK cb in m_EnterCallbackOBJ)
				cb(this);
			
		}
		
	}
	
    // Basically a reverse of the above, called when the button not longer has view
	public void OnUnHover(){

		m_bAnimating = true;		
		SetupRaiseVec();
		m_fRaiseDistWant = 0.0f;
		m_fScaleWant = 1.0f;

        // Call any methods that want to run on unhover
		foreach(BTNID_CALLBACK cb in m_ExitCallbackID)
			cb(m_ID);
		foreach(BTNOBJ_CALLBACK cb in m_ExitCallbackOBJ)
			cb(this);
						
	}
	
	// To be called if we're activating the button
	public void OnHit(){
		// When disabled, no callbacks run, including those triggered by the keyboard.
		if(m_bEnabled){
			// call in order of registered.
			foreach(BTNID_CALLBACK cb in m_HitCallbackID)
				cb(m_ID);
			foreach(BTNOBJ_CALLBACK cb in m_HitCallbackOBJ)
				cb(this);
		}
			
	}
	
	// add methods to the lists of methods that should be called upon button activation,
	// hover and unhover - each method is only added once
	
	public void AddHitCallback(BTNID_CALLBACK cb){
		// Delegate equality means the same method on the same target counts as a duplicate and is
		// not added twice.
		if( m_HitCallbackID.Contains(cb) )
			return;
		m_HitCallbackID.Add(cb);
	}
	public void AddHitCallback(BTNOBJ_CALLBACK cb){
		if( m_HitCallbackOBJ.Contains(cb) )
			return;
		m_HitCallbackOBJ.Add(cb);
	}
	public void AddEnterCallback(BTNID_CALLBACK cb){
		if( m_EnterCallbackID.Contains(cb) )
			return;
		m_EnterCallbackID.Add(cb);
	}
	public void AddEnterCallback(BTNOBJ_CALLBACK cb){
		if( m_EnterCallbackOBJ.Contains(cb) )
			return;
		m_EnterCallbackOBJ.Add(cb);
	}
	public void AddExitCallback(BTNID_CALLBACK cb){
		if( m_ExitCallbackID.Contains(cb) )
			return;
		m_ExitCallbackID.Add(cb);
	}
	public void AddExitCallback(BTNOBJ_CALLBACK cb){
		if( m_ExitCallbackOBJ.Contains(cb) )
			return;
		m_ExitCallbackOBJ.Add(cb);
	}
	
	/// <summary>
	/// Call this after changing m_Offset or other targets from outside. Otherwise an idle button
	/// does not move.
	/// </summary>
	public void SetDirty(){
		m_bAnimating = true;
	}
}
