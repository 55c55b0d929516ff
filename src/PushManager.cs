using System;

/// <summary>
/// Push-notification registration. No push service exists on this platform, so init reports
/// failure at once and deviceToken stays empty; login goes on without it.
/// </summary>
public static class PushManager
{
	public static string deviceToken = string.Empty;

	public static void init(Action<bool> callback)
	{
		if (callback != null)
		{
			callback(false);
		}
	}
}
