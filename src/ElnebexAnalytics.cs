/*
 * Static pass-throughs to Unity Analytics for custom events and purchase transactions; every
 * argument goes unchanged to Analytics.CustomEvent or Analytics.Transaction.
 */
using System.Collections.Generic;

public class ElnebexAnalytics : SingletonMono<ElnebexAnalytics>
{
	public static void CustomEvent(string name, IDictionary<string, object> option)
	{
		UnityEngine.Analytics.Analytics.CustomEvent(name, option);
	}

	public static void Transaction(string product_id, decimal price, string currency, string receiptPurchaseData, string signature = null)
	{
		UnityEngine.Analytics.Analytics.Transaction(product_id, price, currency, receiptPurchaseData, signature);
	}

}
