/*
 * Registers a hit callback on this object's BUTTON3D that opens the configured asset URL. An empty
 * URL does nothing, and a failed launch shows a message.
 */
using UnityEngine;

public class WEBLINK_BUTTON : MonoBehaviour
{
	public ASSETVERSIONING.ASSETURLS UrlIDX;
	
	void Start ()
	{
		GetComponent<BUTTON3D>().AddHitCallback(ButtonPress);	
	}
	
	private void ButtonPress (int id)
	{
		string url = ASSETVERSIONING.GetAssetUrl(UrlIDX);
		
		if(!url.Equals(string.Empty))
		{
			if(!RRInappBillingPluginKit.LaunchWebLink(url))
			{
				PERSISTANTCONTROL.NicelyFittedFrontendGameMessage("Sorry, your device does not allow web-link launching.",4f);
			}
		}
	}
}
