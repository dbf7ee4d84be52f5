/*
 * Starts an in-app purchase of m_GameToPurchase's product ID whenever the attached BUTTON3D is
 * hit.
 */
using UnityEngine;

public class  IAP_GAME_BUTTON : MonoBehaviour
{
	public GAMETYPE m_GameToPurchase;
	
	private void Start()
	{
		GetComponent<BUTTON3D>().AddHitCallback(new BUTTON3D.BTNID_CALLBACK(this.PurchaseButtonPress));
	}

	private void PurchaseButtonPress(int id)
	{
		PERSISTANTCONTROL.BeginInAppPurchase(TYPELOOKUP.InAppPurchaseProductID(m_GameToPurchase));
	}
}
