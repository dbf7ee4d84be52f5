/*
 * Button that plays a configured video when hit and shows or hides itself by in-app purchase
 * status. Start registers the hit callback and an event receiver whose purchase-update events call
 * ApplyActiveState; OnDestroy unregisters that receiver.
 */
using UnityEngine;

public class PLAYVID_GAME_BUTTON : MonoBehaviour
{
	public ASSETVERSIONING.ASSETURLS m_VidToPlay; // which one?
	public GAMETYPE m_RelatedGame; // used to determine in-app purchase
	public bool m_bDeactivateIfPurchased;

	private IAP_SUCCESS_EVENT_RX evnt_rx;

	// Use this for initialization
	void Start ()
	{
		GetComponent< BUTTON3D >().AddHitCallback(PlayButtonPress);

		evnt_rx = new IAP_SUCCESS_EVENT_RX();
		evnt_rx.theBtn = this;
		evnt_rx.RegisterEvent();
	}

	public void ApplyActiveState()
	{
		bool bDeactivate = false;
		if (m_bDeactivateIfPurchased)
		{
			// Checked only when the flag is set; otherwise this method always leaves the button
			// enabled and active.
			bDeactivate = PERSISTANTCONTROL.IsProductPurchased(TYPELOOKUP.InAppPurchaseProductID(m_RelatedGame));
		}

		GetComponent<BUTTON3D>().m_bEnabled = !bDeactivate;
		gameObject.active = !bDeactivate;
	}

	// Update is called once per frame
	public void Update ()
	{
		// Keyed on PERSISTANTCONTROL.GetGame(), not m_RelatedGame, and re-run every frame, so it
		// overwrites the m_bEnabled value that ApplyActiveState sets.
		if (PERSISTANTCONTROL.IsProductPurchased(TYPELOOKUP.InAppPurchaseProductID(PERSISTANTCONTROL.GetGame())))
		{
			GetComponent<BUTTON3D>().m_bEnabled = false;

			// also turn off visible manually
			GetComponent<Renderer>().enabled = false;
		}
		else
		{
			GetComponent<BUTTON3D>().m_bEnabled = true;

			GetComponent<Renderer>().enabled = true;
		}
	}

	void PlayButtonPress(int id)
	{
		PERSISTANTCONTROL.ShowVideo(m_VidToPlay);
	}

	void OnDestroy()
	{
		if (evnt_rx != null)
		{
			evnt_rx.UnRegisterEvent();
		}
	}


	public class IAP_SUCCESS_EVENT_RX : LAEVENT_RECEIVER
	{
		public PLAYVID_GAME_BUTTON theBtn;

		public override void OnEvent(LAEVENTTYPE evnt, params object[] parameters)
		{
			// Other event types are ignored.
			if (evnt == LAEVENTTYPE.EVNT_IAPUPDATE)
			{
				if (theBtn != null)
				{
					theBtn.ApplyActiveState();
				}
			}
		}
	}
}
