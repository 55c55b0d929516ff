// Stands in for the Naver Cafe SDK (GLink): opening the cafe home only logs.
using UnityEngine;

public class GLink
{
	private static GLink s_instance;

	public static GLink sharedInstance()
	{
		if (s_instance == null)
		{
			s_instance = new GLink();
		}
		return s_instance;
	}

	public void executeHome()
	{
		Debug.Log("GLink: executeHome");
	}
}
