// Stands in for IGAWorks' iOS AdBrix plug-in: only logs.
using UnityEngine;

public static class AdBrixPluginIOS
{
	public static string AdBrixCurrencyName(int currency)
	{
		return currency == 1 ? "KRW" : "USD";
	}

	public static void Purchase(string productId, double price, string currency, string category)
	{
		Debug.Log(string.Format("AdBrixIOS: purchase {0} {1} {2}", productId, price, currency));
	}
}
