// Stands in for Ultimate Mobile's in-app purchase client: every purchase answers unpaid unless a test set one with TestSetPurchase.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UM_InAppPurchaseManager
{
	private static readonly Dictionary<string, string> s_testPurchases = new Dictionary<string, string>();

	public static bool IsConnected { get; private set; }

	public static void Connect()
	{
		IsConnected = true;
	}

	/// <summary>Test hook: the next purchase of productId succeeds once, with this order id.</summary>
	public static void TestSetPurchase(string productId, string orderId)
	{
		s_testPurchases[productId] = orderId;
	}

	public static void Purchase(string productId, Action<UM_PurchaseResult> callback)
	{
		UM_PurchaseResult result = new UM_PurchaseResult();
		result.Google_PurchaseInfo.SKU = productId;
		result.IOS_PurchaseInfo.ProductIdentifier = productId;
		string orderId;
		if (IsConnected && s_testPurchases.TryGetValue(productId, out orderId))
		{
			s_testPurchases.Remove(productId);
			result.isSuccess = true;
			result.Google_PurchaseInfo.OrderId = orderId;
			result.Google_PurchaseInfo.Token = "token-" + orderId;
			result.Google_PurchaseInfo.DeveloperPayload = productId;
			result.IOS_PurchaseInfo.Receipt = orderId;
		}
		Debug.Log("UM_InAppPurchaseManager.Purchase " + productId + (result.isSuccess ? " paid (test)" : " unpaid"));
		if (callback != null)
		{
			callback(result);
		}
	}
}
