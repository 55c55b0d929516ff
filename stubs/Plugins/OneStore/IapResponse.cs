// Stands in for ONE store's IAP response model and payment request: every payment answers unpaid unless a test set one.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IapResponse
{
	public const string SuccessCode = "0000";
	public const string UnpaidCode = "9100";

	public class Product
	{
		public string id;
		public string price;
	}

	public class Result
	{
		public string code;
		public string message;
		public string txid;
		public string receipt;
	}

	public Result result;
}

public static class OneStoreIap
{
	private static readonly Dictionary<string, string> s_testPurchases = new Dictionary<string, string>();

	/// <summary>Test hook: the next payment of productId succeeds once, with this transaction id.</summary>
	public static void TestSetPurchase(string productId, string txid)
	{
		s_testPurchases[productId] = txid;
	}

	public static void RequestPayment(string productId, Action<IapResponse> callback)
	{
		IapResponse response = new IapResponse();
		response.result = new IapResponse.Result();
		string txid;
		if (s_testPurchases.TryGetValue(productId, out txid))
		{
			s_testPurchases.Remove(productId);
			response.result.code = IapResponse.SuccessCode;
			response.result.txid = txid;
			response.result.receipt = "receipt-" + txid;
		}
		else
		{
			response.result.code = IapResponse.UnpaidCode;
			response.result.message = "payment not made";
		}
		Debug.Log("OneStoreIap.RequestPayment " + productId + " -> " + response.result.code);
		if (callback != null)
		{
			callback(response);
		}
	}
}
