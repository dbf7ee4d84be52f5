// Stand-in for the Android in-app billing plug-in: the market answers unpaid, nothing is ever purchased.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BillingCONST
{
	public const string PLUGIN_PKG = "com.bigtop.billing";
}

public static class RRInappBillingPluginKit
{
	internal static List<string> s_Purchased = new List<string>();

	internal static void SetPurchasedForTest(string productId)
	{
		s_Purchased.Add(productId);
	}

	public static bool InitInAppBillingSupport() { return true; }

	public static bool RestorePurchases()
	{
		RRInappBillingCallback.AnswerRestore(s_Purchased);
		return true;
	}

	public static int IsProductPurchased(string productId) { return s_Purchased.Contains(productId) ? 1 : 0; }

	public static bool NeedPurchaseRestore() { return false; }

	public static bool BuyProduct(string productId)
	{
		Engine.Broadcast("OnApplicationPause", true);
		RRInappBillingCallback.AnswerPurchase(productId);
		Engine.Broadcast("OnApplicationPause", false);
		return true;
	}

	public static bool LaunchWebLink(string url)
	{
		Debug.Log("LaunchWebLink: " + url);
		return true;
	}
}

public class RRInappBillingCallback : MonoBehaviour
{
	public static event Action<string> purchaseSuccessful;
	public static event Action<string> purchaseFailed;
	public static event Action<string> purchaseCancelled;
	public static event Action<string> purchaseUserCancelled;
	public static event Action<string> purchaseRefunded;
	public static event Action<string> purchaseRequested;
	public static event Action<bool> purchaseRestoreResponse;

	internal static void AnswerRestore(List<string> purchased)
	{
		if (purchaseRestoreResponse != null) purchaseRestoreResponse(true);
		foreach (string id in purchased) if (purchaseSuccessful != null) purchaseSuccessful(id);
	}

	internal static void AnswerPurchase(string productId)
	{
		if (purchaseRequested != null) purchaseRequested(productId);
		if (purchaseCancelled != null) purchaseCancelled(productId);
	}
}
