// Stands in for IGAWorks' Android plug-in (Common sessions, AdBrix events): only logs.
using UnityEngine;

namespace IgaworksUnityAOS
{
	public class IgaworksUnityPluginAOS
	{
		public static void InitPlugin()
		{
			Debug.Log("Igaworks: InitPlugin");
		}

		public class Common
		{
			public static void startSession()
			{
				Debug.Log("Igaworks: startSession");
			}

			public static void endSession()
			{
				Debug.Log("Igaworks: endSession");
			}
		}

		public class Adbrix
		{
			public enum Currency
			{
				KR_KRW,
				US_USD
			}

			public static void firstTimeExperience(string name)
			{
				Debug.Log("AdBrix: firstTimeExperience " + name);
			}

			public static void retention(string name)
			{
				Debug.Log("AdBrix: retention " + name);
			}

			/// <summary>
			/// productName and category are dropped here, where the plug-in passes them on with the
			/// purchase event.
			/// </summary>
			public static void purchase(string orderId, string productId, string productName, double price, int quantity, Currency currency, string category)
			{
				Debug.Log(string.Format("AdBrix: purchase {0} {1} {2} x{3} {4}", orderId, productId, price, quantity, currency));
			}
		}
	}
}
