/*
 * Profile entry whose coloured backing and delete button follow a three-way state; SetNonDeletable
 * turns off the X and delete controls.
 */
using UnityEngine;

public class PROFILEMENUOBJECT : MonoBehaviour
{
	public GameObject RedBack;
	public GameObject GreenBack;
	public GameObject BlueBack;
	public GameObject KillBtn;
	public string m_ProfileName;
	public string m_ProfileID;

	public enum STATE
	{
		UNSELECTED = 0,
		SELECTED,
		DELETE
	}

	/// <summary>
	/// Exactly one backing renderer is shown: red for DELETE, green for SELECTED, blue for
	/// UNSELECTED. The kill button is visible and clickable only in DELETE.
	/// </summary>
	public void SetState(STATE state)
	{
		RedBack.GetComponentInChildren< Renderer >().enabled = (state == STATE.DELETE);
		GreenBack.GetComponentInChildren< Renderer >().enabled = (state == STATE.SELECTED);
		BlueBack.GetComponentInChildren< Renderer >().enabled = (state == STATE.UNSELECTED);

		KillBtn.GetComponentInChildren< Renderer >().enabled = (state == STATE.DELETE);
		KillBtn.GetComponent<BUTTON3D>().m_bEnabled = (state == STATE.DELETE);
	}

	public void SetNonDeletable()
	{
		// For both children, the renderer, the BUTTON3D component and its m_bEnabled flag are all
		// turned off.
		transform.FindChild("GUI_X").GetComponentInChildren<Renderer>().enabled = false;
		transform.FindChild("GUI_X").GetComponentInChildren<BUTTON3D>().enabled = false;
		transform.FindChild("GUI_X").GetComponentInChildren<BUTTON3D>().m_bEnabled = false;
		transform.FindChild("GUI_Delete").GetComponentInChildren<Renderer>().enabled = false;
		transform.FindChild("GUI_Delete").GetComponentInChildren<BUTTON3D>().enabled = false;
		transform.FindChild("GUI_Delete").GetComponentInChildren<BUTTON3D>().m_bEnabled = false;
	}
}
