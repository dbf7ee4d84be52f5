/*
 * Implements an on-screen 3D keyboard that builds a text entry from pointer input on key colliders
 * and from characters typed on a physical keyboard. Keys add themselves to the shared static list
 * through RegisterKey. The pointer handlers raycast from the GUI camera against each visible key,
 * track a hovered key per pointer ID, and pass selected keys to OnKeySelect, which dispatches on
 * the key's system command. SetTransitionIn must run before input is accepted. SetTransitionOut
 * stops input, and about one second of frame time later Update deactivates the whole object
 * hierarchy; Enter stores m_FollowingState for GetNextState and sets m_bAccepted.
 */
using UnityEngine;
using System.Collections.Generic;

public class KEYBOARD : MonoBehaviour {
	/// <summary>
	/// Static, so every KEYBOARD instance and every KEY shares one list; list order decides which
	/// key wins when several colliders are hit.
	/// </summary>
	public static List<KEY> m_Keys = new List<KEY>();
	public static bool m_bUpperCase = true;
	public bool UseCameraVector = false;
	/// <summary>
	/// Maps a pointer ID to the key it is currently hovering, so several pointers can each hover a
	/// different key.
	/// </summary>
	private Dictionary<int, KEY> m_CurrentHovers = new Dictionary<int, KEY>();
	/// <summary>
	/// Pointer IDs whose hold began on a key; HoldEnd only clears hover for IDs found here.
	/// </summary>
	private List<int> m_CurrentHolds = new List<int>();
	public Font KeyFont;
	public Material KeyFontMaterial;
	public Mesh KeyMesh;
	public Material KeyMaterial;
	public float RaiseFactor = 1;
	public float ScaleFactor = 1;
	public float RaiseSpeed = 1;
	public float ScaleSpeed = 1;
	public float SpinSpeed = 1;
	public float SpinTime = 1;
	public float TransitionTime = 1;
	public float VerticalTextOffset = 1;
	public AnimationCurve KeyTransitionCurveIn = null;
	public AnimationCurve KeyTransitionCurveOut = null;
	public Vector3 KeyTransition;
	public float EntryBoundsWidth = 1.9f;
	private Font currFont;
	private Mesh currMesh;
	private Material currFontMaterial;
	private Material currMaterial;
	private float currVertOff;
	private TextMesh m_TextEntry;
	private Transform m_MeasureL;
	private Transform m_MeasureR;
	private GameObject m_Reticule;
	private bool m_bEnable = false;
	/// <summary>
	/// True from SetTransitionIn until the first edit, so the first typed character or backspace
	/// replaces the whole pre-set text, and Enter is ignored until then.
	/// </summary>
	private bool m_bNewEntry = false;
	/// <summary>
	/// Last case value pushed to the shift lights, so the tagged lights are only searched and
	/// updated when the case actually changes.
	/// </summary>
	private bool m_bPrevUpper = true;
	private FRONTENDCONTROLLER.MenuState m_StateSwitch = FRONTENDCONTROLLER.MenuState.MAINMENU;
	public FRONTENDCONTROLLER.MenuState m_FollowingState = FRONTENDCONTROLLER.MenuState.MAINMENU;
	public FRONTENDCONTROLLER.MenuState m_CurrentState = FRONTENDCONTROLLER.MenuState.KEYBOARDENTRY;
	public bool m_bAccepted = false;
	/// <summary>
	/// Seconds accumulated while disabled; Update waits until this reaches 1 before deactivating
	/// the hierarchy.
	/// </summary>
	private float tDisabled = 0;
	private bool bRendering = true;
	
	/// <summary>
	/// Set by the most recent Start; GetScale falls back to Vector3.one while it is null.
	/// </summary>
	private static GameObject m_GameObject = null;
	
	void Awake() {
		// Clears keys left in the static list by an earlier instance, since static fields outlive
		// the object.
		m_Keys = new List<KEY>();
	}
	void Start () {
		KEY.UseCameraVector = UseCameraVector;
		KEY.RaiseFactor = RaiseFactor;
		KEY.ScaleFactor = ScaleFactor;
		KEY.RaiseSpeed = RaiseSpeed;
		KEY.ScaleSpeed = ScaleSpeed;
		KEY.SpinSpeed = SpinSpeed;
		KEY.TransitionCurve = KeyTransitionCurveIn;
		m_bUpperCase = true;
		m_bPrevUpper = true;
		m_GameObject = gameObject;
		m_Reticule = GameObject.FindGameObjectWithTag("Reticule");
		m_TextEntry = transform.FindChild("TextEntry/TextMesh").GetComponent<TextMesh>();
		m_MeasureL = transform.FindChild("MeasureNodeL");
		m_MeasureR = transform.FindChild("MeasureNodeR");
		// Runs after the text entry is found, because SetupValues writes font, material and
		// position onto m_TextEntry.
		SetupValues();
	}
	void Update () {
		// While disabled, no input is read; after 1 s the objects are deactivated once, with
		// bRendering keeping this from repeating each frame.
		if(!m_bEnable) {
			if(tDisabled < 1) {
				tDisabled += Time.deltaTime;
			} else if(bRendering) {
				bRendering = false;
				gameObject.SetActiveRecursively(false);
			}
			return;
		}
		char inChar;
		string input = Input.inputString;
		for(int i = 0; i < input.Length; ++i) {
			inChar = input[i];
			// Backspace arrives as 0x08 and Enter as either newline or carriage return; escape
			// (0x1b) and tab are dropped, and every other character is typed as-is.
			if(inChar == 0x08) OnUSBKeyboard(SYSKEY.BACKSPACE);
			else if(inChar == '\n' || inChar == '\r') OnUSBKeyboard(SYSKEY.ENTER);
			else if(inChar == 0x1b) continue;
			else if(inChar == ' ') OnUSBKeyboard(SYSKEY.SPACE);
			else if(inChar == '\t') continue;
			else OnUSBKeyboard(SYSKEY.NOT_SYS_KEY, inChar);
		}
	}
	/// <summary>
	/// Set by DragContinue to the key under the pointer, or null; HoldStart reads it right after
	/// the call.
	/// </summary>
	private KEY kJustHitKey;
	public void DragContinue(int ID, Vector2 pos) {
		Vector3 fF = (Vector3)pos;
		Ray r = FRONTENDCONTROLLER.GUICamera.ScreenPointToRay(fF);
		RaycastHit hitInfo;
		// Only the first visible key hit within 100 units is taken. A pointer moving onto a new
		// key unhovers the old one first, and a pointer over no key loses its hover entry.
		kJustHitKey = null;
		bool bFound = false;
		foreach(KEY k in m_Keys) {
			bFound = k.m_IsVisible && k.KeyCollider.Raycast(r, out hitInfo, 100f);
			if(bFound) {
				kJustHitKey = k;
				if(m_CurrentHovers.ContainsKey(ID)) {
					if(m_CurrentHovers[ID] != k) {
						m_CurrentHovers[ID].OnUnHover();
						k.OnHover();
						m_CurrentHovers[ID] = k;
					}
				} else {
					k.OnHover();
					m_CurrentHovers[ID] = k;
				}
				break;
			}
		}
		if(!bFound && m_CurrentHovers.ContainsKey(ID)) {
			m_CurrentHovers[ID].OnUnHover();
			m_CurrentHovers.Remove(ID);
		}
	}
	public void HoldStart(int ID, Vector2 pos) {
		DragContinue(ID, pos);
		// A hold is recorded only when it starts over a key, and each ID at most once.
		if(kJustHitKey != null && !m_CurrentHolds.Contains(ID)) m_CurrentHolds.Add(ID);
	}
	public void HoldEnd(int ID, Vector2 pos) {
		if(m_CurrentHolds.Contains(ID)) {
			m_CurrentHolds.Remove(ID);
			if(m_CurrentHovers.ContainsKey(ID)) {
				m_CurrentHovers[ID].OnUnHover();
				m_CurrentHovers.Remove(ID);
			}
		}
	}
	public void SelectTouch(Vector2 pos) {
		Vector3 fF = (Vector3)pos;
		Ray r = FRONTENDCONTROLLER.GUICamera.ScreenPointToRay(fF);
		RaycastHit hitInfo;
		bool bFound = false;
		foreach(KEY k in m_Keys) {
			// Selects the first visible key in list order that the ray hits; a tap on empty space
			// does nothing.
			bFound = k.m_IsVisible && k.KeyCollider.Raycast(r, out hitInfo, 100f);
			if(bFound) {
				OnKeySelect(k);
				break;
			}
		}
	}
	public void DragStart(int ID, Vector2 pos) {
		// Starting a drag cancels any hold for that pointer, so its end is handled by DragEnd
		// rather than HoldEnd.
		if(m_CurrentHolds.Contains(ID)) m_CurrentHolds.Remove(ID);
		DragContinue(ID, pos);
	}
	public void DragEnd(int ID, Vector2 pos) {
		if(m_CurrentHovers.ContainsKey(ID)) {
			m_CurrentHovers[ID].OnUnHover();
			m_CurrentHovers.Remove(ID);
		}
	}
	private void OnKeySelect(KEY SelectedKey) {
		switch(SelectedKey.m_SysCmd) {
		case SYSKEY.SWITCH_KEY_NUMSYM:
			// The switch key's own label picks the target layout: a label starting with '1' gives
			// state 3, otherwise 2; the alpha switch gives 0 for a label starting with 'A',
			// otherwise 1.
			if(SelectedKey.KeyTextMesh.text[0] == '1') SetState(3);
			else SetState(2);
			break;
		case SYSKEY.SWITCH_KEY_ALPHA:
			if(SelectedKey.KeyTextMesh.text[0] == 'A') SetState(0);
			else SetState(1, 1f);
			break;
		case SYSKEY.SPACE:
			// Text only grows while the entry's rendered width is under EntryBoundsWidth, which
			// caps input by visual width rather than character count.
			if(m_TextEntry.renderer.bounds.size.x < EntryBoundsWidth) {
				AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.KB_KEY);
				m_TextEntry.text += " ";
				// A space turns capitals back on so the next word starts upper-case.
				m_bUpperCase = true;
			}
			break;
		case SYSKEY.ENTER:
			if(!m_bNewEntry && m_TextEntry.text.Length > 0) { 
				AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.KB_OK);
				m_StateSwitch = m_FollowingState;
				m_bAccepted = true;
			}
			break;
		case SYSKEY.BACKSPACE:
			if(m_TextEntry.text.Length > 0) {
				AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.KB_DEL);
				if(m_bNewEntry) { 
					m_bNewEntry = false;
					m_TextEntry.text = string.Empty;
					m_bUpperCase = true;
				} else {
					string LastChar = m_TextEntry.text[m_TextEntry.text.Length - 1].ToString();
					m_TextEntry.text = m_TextEntry.text.Remove(m_TextEntry.text.Length - 1, 1);
					// After deleting, capitals are on if the text is now empty, now ends in a
					// space, or the removed character was an upper-case letter (one whose upper
					// and lower forms differ). Example: deleting 'W' from "Hi W" leaves "Hi " and
					// turns capitals on; deleting 'i' from "Hi" leaves them off.
					m_bUpperCase = m_TextEntry.text.Length == 0 || m_TextEntry.text[m_TextEntry.text.Length - 1] == ' ' || (LastChar.ToUpper() != LastChar.ToLower() && LastChar == LastChar.ToUpper());
				}
			}
			break;
		case SYSKEY.SHIFT:
			AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.KB_KEY);
			m_bUpperCase = !m_bUpperCase;
			break;
		case SYSKEY.NOT_SYS_KEY:
			if(m_TextEntry.renderer.bounds.size.x < EntryBoundsWidth && SelectedKey.KeyTextMesh) {
				AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.KB_KEY);
				if(m_bNewEntry) {
					m_bNewEntry = false;
					m_TextEntry.text = string.Empty;
				}
				m_TextEntry.text += SelectedKey.KeyTextMesh.text;
				// Only a label with letter case turns capitals off, so digits and symbols leave
				// the shift state as it was.
				if(SelectedKey.KeyTextMesh.text.ToUpper() != SelectedKey.KeyTextMesh.text.ToLower()) m_bUpperCase = false;
			}
			break;
		}
		// Syncs every light tagged Keyboard_ShiftLight to the case flag, but only when the flag
		// has changed since the last sync.
		if(m_bPrevUpper != m_bUpperCase) {
			m_bPrevUpper = m_bUpperCase;
			GameObject[] gos = GameObject.FindGameObjectsWithTag("Keyboard_ShiftLight");
			foreach(GameObject go in gos) {
				go.light.enabled = m_bUpperCase;
			}
		}
	}
	/// <summary>
	/// Handles typed characters with the same rules as OnKeySelect, except that the typed character
	/// itself is appended and there is no shift or layout switching.
	/// </summary>
	private void OnUSBKeyboard(SYSKEY cmd, char c = '\0') {
		switch(cmd) {
		case SYSKEY.SPACE:
			if(m_TextEntry.renderer.bounds.size.x < EntryBoundsWidth) {
				AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.KB_KEY);
				m_TextEntry.text += " ";
				m_bUpperCase = true;
			}
			break;
		case SYSKEY.ENTER:
			if(!m_bNewEntry && m_TextEntry.text.Length > 0) { 
				AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.KB_OK);
				m_StateSwitch = m_FollowingState;
				m_bAccepted = true;
			}
			break;
		case SYSKEY.BACKSPACE:
			if(m_TextEntry.text.Length > 0) {
				AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.KB_DEL);
				if(m_bNewEntry) { 
					m_bNewEntry = false;
					m_TextEntry.text = string.Empty;
					m_bUpperCase = true;
				} else {
					string LastChar = m_TextEntry.text[m_TextEntry.text.Length - 1].ToString();
					m_TextEntry.text = m_TextEntry.text.Remove(m_TextEntry.text.Length - 1, 1);
					m_bUpperCase = m_TextEntry.text.Length == 0 || m_TextEntry.text[m_TextEntry.text.Length - 1] == ' ' || (LastChar.ToUpper() != LastChar.ToLower() && LastChar == LastChar.ToUpper());
				}
			}
			break;
		case SYSKEY.NOT_SYS_KEY:
			if(m_TextEntry.renderer.bounds.size.x < EntryBoundsWidth) {
				AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.KB_KEY);
				if(m_bNewEntry) {
					m_bNewEntry = false;
					m_TextEntry.text = string.Empty;
				}
				m_TextEntry.text += c;
				// The case flag follows the typed character: typing 'H' turns capitals on, then
				// 'e' turns them off; a digit also turns them off unless the text ends in a space.
				m_bUpperCase = m_TextEntry.text.Length == 0 || m_TextEntry.text[m_TextEntry.text.Length - 1] == ' ' || (c.ToString().ToUpper() != c.ToString().ToLower() && c.ToString() == c.ToString().ToUpper());
			}
			break;
		}
		if(m_bPrevUpper != m_bUpperCase) {
			m_bPrevUpper = m_bUpperCase;
			GameObject[] gos = GameObject.FindGameObjectsWithTag("Keyboard_ShiftLight");
			foreach(GameObject go in gos) {
				go.light.enabled = m_bUpperCase;
			}
		}
	}
	public static void RegisterKey(KEY me) {
		m_Keys.Add(me);
	}
	public static Vector3 GetScale() {
		// World scale of the most recently started keyboard, or Vector3.one before any has
		// started.
		return m_GameObject ? m_GameObject.transform.lossyScale : Vector3.one;
	}
	private void SetState(int state, float delaymult = 1.0f) {
		AUDIOPLAYER.PlayOneShotSound(AUDIOPLAYER.SOUNDTYPE.KB_FLIP);
		// Each key's delay is its squared distance from the left measure node divided by the
		// squared node spacing, times SpinTime. A key halfway between the nodes gets 0.5² = 0.25
		// of SpinTime, so the flip sweeps from left to right and speeds up across the board.
		float MeasureDist = (m_MeasureL.position - m_MeasureR.position).sqrMagnitude;
		foreach(KEY k in m_Keys) {
			float timing = ((m_MeasureL.position - k.transform.position).sqrMagnitude / MeasureDist) * SpinTime;
			k.SetState(state, timing * delaymult);
		}
	}
	public void SetTransitionIn() {
		string text = Input.inputString;
		// Resetting the timer cancels a pending deactivation from an earlier SetTransitionOut.
		tDisabled = 0;
		if(!bRendering) {
			bRendering = true;
			gameObject.SetActiveRecursively(true);
		}
		// A delay multiplier of 0 switches all keys to state 0 at once, with no sweep.
		SetState(0, 0);
		m_bNewEntry = true;
		m_bEnable = true;
		m_bAccepted = false;
		m_bUpperCase = true;
		// Until Enter is pressed, GetNextState reports the keyboard's own state, so a caller
		// polling it stays on the keyboard.
		m_StateSwitch = m_CurrentState;
		Vector3 A = transform.FindChild("Keys/Alpha1/Q").transform.position;
		Vector3 B = transform.FindChild("Keys/Alpha1/P").transform.position;
		KEY.TransitionCurve = KeyTransitionCurveIn;
		float MeasureDistance = (A - B).sqrMagnitude;
		foreach(KEY k in m_Keys) {
			// The square root makes the delay linear in distance from the Q key: a key halfway
			// between Q and P starts at 0.5 of TransitionTime and P at the full time.
			float timing = Mathf.Sqrt((A - k.transform.position).sqrMagnitude / MeasureDistance) * TransitionTime;
			k.PlayTransition(timing);
		}
	}
	public void SetTransitionOut() {
		// Input stops at once; Update deactivates the objects about one second later, leaving the
		// outgoing animation that long to play.
		m_bEnable = false;
		Vector3 A = transform.FindChild("Keys/Alpha1/Q").transform.position;
		Vector3 B = transform.FindChild("Keys/Alpha1/P").transform.position;
		KEY.TransitionCurve = KeyTransitionCurveOut;
		float MeasureDistance = (A - B).sqrMagnitude;
		foreach(KEY k in m_Keys) {
			// Measured from the P key with no square root, so the delay grows with squared
			// distance: Q waits the full TransitionTime and a key halfway waits 0.25 of it.
			float timing = ((B - k.transform.position).sqrMagnitude / MeasureDistance) * TransitionTime;
			k.PlayTransition(timing);
		}
	}
	/// <summary>
	/// Pushes the shared KEY settings, then reapplies font, mesh, material and text offset only
	/// when they differ from the cached curr* values; those caches start empty or 0, so a
	/// VerticalTextOffset of 0 is not applied on the first call.
	/// </summary>
	private void SetupValues() {
		KEY.UseCameraVector = UseCameraVector;
		KEY.RaiseFactor = RaiseFactor;
		KEY.ScaleFactor = ScaleFactor;
		KEY.RaiseSpeed = RaiseSpeed;
		KEY.ScaleSpeed = ScaleSpeed;
		KEY.SpinSpeed = SpinSpeed;
		KEY.m_TransVec = KeyTransition;
		bool bFontUpdated = false;
		if(currFont != KeyFont || currFontMaterial != KeyFontMaterial) {
			currFont = KeyFont;
			currFontMaterial = KeyFontMaterial;
			GameObject[] kbKeys = GameObject.FindGameObjectsWithTag("Keyboard_Key");
			foreach(GameObject bG in kbKeys) {
				bG.transform.FindChild("TextMeshF").GetComponent<TextMesh>().font = KeyFont;
				bG.transform.FindChild("TextMeshF").renderer.material = KeyFontMaterial;
				bG.transform.FindChild("TextMeshR").GetComponent<TextMesh>().font = KeyFont;
				bG.transform.FindChild("TextMeshR").renderer.material = KeyFontMaterial;
			}
			m_TextEntry.font = KeyFont;
			m_TextEntry.renderer.material = KeyFontMaterial;
			bFontUpdated = true;
		}
		if(currMesh != KeyMesh) {
			currMesh = KeyMesh;
			GameObject[] kbKeys = GameObject.FindGameObjectsWithTag("Keyboard_Key");
			foreach(GameObject bG in kbKeys) {
				bG.transform.FindChild("Mesh").GetComponent<MeshFilter>().mesh = KeyMesh;
			}
		}
		if(currMaterial != KeyMaterial) {
			currMaterial = KeyMaterial;
			GameObject[] kbKeys = GameObject.FindGameObjectsWithTag("Keyboard_Key");
			foreach(GameObject bG in kbKeys) {
				bG.transform.FindChild("Mesh").renderer.material = KeyMaterial;
			}
		}
		if(currVertOff != VerticalTextOffset) {
			currVertOff = VerticalTextOffset;
			float x = 0, z = 0;
			GameObject[] kbKeys = GameObject.FindGameObjectsWithTag("Keyboard_Key");
			foreach(GameObject bG in kbKeys) {
				// Only the y of each label is replaced; x and z keep their current local values.
				if(bG.transform.FindChild("TextMeshF")) {
					x = bG.transform.FindChild("TextMeshF").transform.localPosition.x;
					z = bG.transform.FindChild("TextMeshF").transform.localPosition.z;
					bG.transform.FindChild("TextMeshF").transform.localPosition = new Vector3(x, VerticalTextOffset, z);
				}
				if(bG.transform.FindChild("TextMeshR")) {
					x = bG.transform.FindChild("TextMeshR").transform.localPosition.x;
					z = bG.transform.FindChild("TextMeshR").transform.localPosition.z;
					bG.transform.FindChild("TextMeshR").transform.localPosition = new Vector3(x, VerticalTextOffset, z);
				}
				if(bG.transform.FindChild("TextMesh")) {
					x = bG.transform.FindChild("TextMesh").transform.localPosition.x;
					z = bG.transform.FindChild("TextMesh").transform.localPosition.z;
					bG.transform.FindChild("TextMesh").transform.localPosition = new Vector3(x, VerticalTextOffset, z);
				}
			}
			x = m_TextEntry.gameObject.transform.localPosition.x;
			z = m_TextEntry.gameObject.transform.localPosition.z;
			m_TextEntry.gameObject.transform.localPosition = new Vector3(x, VerticalTextOffset, z);
		}
		// After a font change, each label is cleared and set back to its own string, and the entry
		// text is assigned to itself, so all labels end with unchanged text in the new font.
		if(bFontUpdated) {
			string tmp;
			GameObject[] kbKeys = GameObject.FindGameObjectsWithTag("Keyboard_Key");
			foreach(GameObject bG in kbKeys) {
				tmp = bG.transform.FindChild("TextMeshF").GetComponent<TextMesh>().text;
				bG.transform.FindChild("TextMeshF").GetComponent<TextMesh>().text = string.Empty;
				bG.transform.FindChild("TextMeshF").GetComponent<TextMesh>().text = tmp;
				tmp = bG.transform.FindChild("TextMeshR").GetComponent<TextMesh>().text;
				bG.transform.FindChild("TextMeshR").GetComponent<TextMesh>().text = string.Empty;
				bG.transform.FindChild("TextMeshR").GetComponent<TextMesh>().text = tmp;
			}
			m_TextEntry.text = m_TextEntry.text;
		}
	}
	public FRONTENDCONTROLLER.MenuState GetNextState() { return m_StateSwitch; }
	public string GetTextEntered() { return m_TextEntry.text; }
	public void SetTextEntered(string text) { m_TextEntry.text = text; }
}
