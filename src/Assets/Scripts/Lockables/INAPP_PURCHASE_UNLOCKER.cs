/*
 * Satisfied when PERSISTANTCONTROL reports the given product ID as purchased, and it returns false
 * from IsSerialisable.
 */
using UnityEngine;

public class INAPP_PURCHASE_UNLOCKER : UNLOCKER
{
    public INAPP_PURCHASE_UNLOCKER( string productID)
	{
		m_ProductID = productID;
	}
	public override bool IsSatisfied()
	{
	    return PERSISTANTCONTROL.IsProductPurchased( m_ProductID);
	}
	public override bool IsSerialisable()
	{
		return false;
	}
	
	private string m_ProductID = string.Empty;
}
