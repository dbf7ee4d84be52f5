using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each frame this casts a ray from the GUI camera at the first finger and keeps at most one
/// hovered button. A tap calls OnHit on the button that was hit.
/// </summary>
public class BUTTONCONTROLLER: MonoBehaviour {
	
	// structure containing the ray result and ptr to the button
	private struct HITTESTITEM {
		public RaycastHit hitinfo;
		public BUTTON3D   btn;
	};
	
	// The buttons associated with this controller
	private List<BUTTON3D> m_Buttons = new List<BUTTON3D>();
	
	// a list for sorting the raycast results
	private List<HITTESTITEM> HitList = new List<HITTESTITEM>();

	// scratch item used while raycasting the buttons
	private HITTESTITEM tempItem;

	// the closest button hit in the last update
	private BUTTON3D ClosestHit;

	// reference the reticule
	private GameObject m_Reticule;
	
	// ref to the current hover - only one hover at a time (meh)
	private BUTTON3D m_CurrentHover = null;
	
	// Use analog/gesture info?
	public bool m_bUseSixense = true;
	
	// Return multiple buttons from raycasts?
	public bool m_bMultiHitEnabled = false;
	
	// Search children for buttons
	public bool m_bSearchChildren = false;

	// Array for manually setting up the buttons
	public BUTTON3D[] m_InspectorButtons;
	
	// used to avoid set up issues when called from parent grid
	private bool m_bStarted = false;
	
	public Camera GUIcam;
	
    // Populate the button list - from specified list then check the children if permitted
	void Start () {
		// Start can be called from UpdateButtonList and AddHitCallbackToAllButtons as well as by
		// Unity. The flag prevents the list from being filled twice.
		if( m_bStarted )
			return;
		
		if( m_InspectorButtons!=null && m_InspectorButtons.Length>0){
			foreach(BUTTON3D btn in m_InspectorButtons)
				m_Buttons.Add(btn);
		}

        if (m_bSearchChildren)
        {
            BUTTON3D[] btnchild = GetComponentsInChildren<BUTTON3D>();
            foreach (BUTTON3D btn in btnchild)
            {
                m_Buttons.Add(btn);
            }
        }

		m_bStarted = true;
	}

    // Compare hit items by distance for sorting the button hits
    private static int SortHitItem(HITTESTITEM x, HITTESTITEM y){
        float a = x.hitinfo.distance;
        float b = y.hitinfo.distance;
        if(a > b) return 1;
        if(a < b) return -1;
        return 0;        
    }

    // Hover the button under the first finger position reported by the touch input.
	void Update(){

    // Ensure there is a camera to use for the raycasting needed for button hits
		if(!GUIcam)
			GUIcam = FRONTENDCONTROLLER.GUICamera;	
		
		
		
      Vector2[] fingers;
      Ray r;
      if (TOUCHINPUT.GetFingerPositions(out fingers)){
        r = GUIcam.ScreenPointToRay(fingers[0]);
      } else {
        // With no finger, the ray starts at (-10,-10), off screen, so normally nothing is hit and
        // the hover clears.
        r = GUIcam.ScreenPointToRay(-Vector2.one*10);
      }

		HitList.Clear();
      foreach(BUTTON3D btn in m_Buttons){
        if(btn.m_bEnabled){
          // Limited to 100 units. Every button needs a collider, which BUTTON3D.Start adds if
          // missing.
          if(btn.collider.Raycast(r, out tempItem.hitinfo, 100.0f)){
            tempItem.btn = btn;
            HitList.Add(tempItem);
            // Without multi-hit, the first hit in list order wins, not the nearest one.
            if(!m_bMultiHitEnabled)
              break;          
          }
        }
      }
      

		
      // sort the list in order of distance
      if( HitList.Count > 0 ){
        if(m_bMultiHitEnabled)
          HitList.Sort(SortHitItem);
       
       // Take the first of the results for this test
        ClosestHit = HitList[0].btn; 
      
        // Has a button been hit?
		  if(m_CurrentHover != ClosestHit) {
          // yes, unhover the previous button so to clear its tweens
			  if(m_CurrentHover != null){
				  m_CurrentHover.OnUnHover();
			  }
			  // The old button is unhovered before the new one is hovered, so exit callbacks fire
			  // before enter callbacks.
			  ClosestHit.OnHover();
			  m_CurrentHover = ClosestHit;
		  }

	  } else {
        // Otherwise we hit nothing so unhover the last because we wont
        // get OnUnhover otherwise!
		  if(m_CurrentHover != null){
			  m_CurrentHover.OnUnHover();


		  }
		  m_CurrentHover = null;
	  }		
	}

	public void OnTouchTapReg(Vector2 pos){
		OnTouchTap(pos);
	}

    // Define where on the touch screen a collider was hit and the
    // OnHit to call for the closest
	public bool OnTouchTap(Vector2 pos){
    // An inactive or disabled controller reports the tap as unhandled.
    if(!this.gameObject.active || !this.enabled)
      return false;

		bool ret = false;
		
		if(GUIcam){
			Ray r = GUIcam.ScreenPointToRay(pos);
			
			HitList.Clear();
		      foreach(BUTTON3D btn in m_Buttons){
		        if(btn.m_bEnabled){
				  if(btn.collider.Raycast(r, out tempItem.hitinfo, 100.0f)){
					tempItem.btn = btn;
					HitList.Add(tempItem);
					if(!m_bMultiHitEnabled)
						break;          
				  }
				}
			  }

            // Sort list for distance results - if multi is enabled
			if( HitList.Count > 0 ){
          		if(m_bMultiHitEnabled)
              		HitList.Sort(SortHitItem);
				HitList[0].btn.OnHit();
				ret = true;
			}
		}
		// True only when a button was hit and its OnHit was called.
		return ret;
	}
	
	// defer control of the array to outside if preferred
	public void AddButton(BUTTON3D btn){
		m_Buttons.Add(btn);
	}
	public void RemoveButton(BUTTON3D btn){
		m_Buttons.Remove(btn);
	}
	
	// clear and refresh the list
	public void UpdateButtonList(){
		m_Buttons.Clear();
		m_bStarted = false;
		Start();
	}
	
	// An easier interface to add hit callbacks to all our buttons rather than one by one
	public void AddHitCallbackToAllButtons(BUTTON3D.BTNID_CALLBACK cb){
		// Builds the list first in case this runs before Unity calls Start.
		if(!m_bStarted) Start();
		foreach(BUTTON3D b in m_Buttons)
			b.AddHitCallback(cb);
	}
}
