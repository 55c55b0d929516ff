/*
 * Wraps the Facebook SDK for initialization, login with read permissions, two Graph API reads and
 * logout, each reporting back through a (success, error) callback. A single static process flag
 * marks one operation in flight, and while it is set every public call except Logout returns at
 * once without invoking its callback. Login on an SDK that is not yet initialized goes through
 * Initialize with force set, and the init callback then calls Login again.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public class FBManager
{
	/// <summary>
	/// Set before an SDK call starts and cleared first thing in that call's callback.
	/// </summary>
	private static bool m_process = false;

	public static AccessToken accessToken { get { return AccessToken.CurrentAccessToken; } }

	public static bool process { get { return m_process; } set { m_process = value; } }

	public static void Initialize(System.Action<bool, string> Callback, bool force = false)
	{
		if (process)
		{
			return;
		}
		process = true;
		FB.Init(() =>
		{
			// Cleared before calling Login, because Login returns immediately while the flag is
			// set and the chained login would otherwise be dropped.
			process = false;
			if (FB.IsLoggedIn || force)
			{
				Login(Callback);
			}
			else
			{
				if (Callback != null)
					Callback(true, string.Empty);
			}
		}, OnHideUnity);
	}

	private static HideUnityDelegate lm = null;

	private static void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown)
		{
			//Pause the game - we will need to hide
			Time.timeScale = 0;
		}
		else
		{
			//Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	public static void Login(System.Action<bool, string> callBack)
	{
		if (process)
		{
			return;
		}

		if (FB.IsInitialized)
		{
			process = true;
			if (!FB.IsLoggedIn)
			{
				List<string> perms = new List<string>();
				perms.Add("public_profile");
				perms.Add("user_friends");
				// A result without an error counts as success even when no user ended up logged
				// in; LoginManager.SignIn checks FB.IsLoggedIn afterwards to catch that case.
				FB.LogInWithReadPermissions(perms, result =>
				{
					process = false;
					if (result == null)
					{
						if (callBack != null)
						{
							callBack(false, string.Empty);
						}
					}
					else if (!string.IsNullOrEmpty(result.Error))
					{
						if (callBack != null)
						{
							callBack(false, result.Error);
						}
					}
					else
					{
						if (callBack != null)
						{
							callBack(true, string.Empty);
						}
					}
				});
			}
			else
			{
				process = false;
				if (callBack != null)
					callBack(true, string.Empty);
			}
		}
		else
		{
			// force makes the init callback go on to Login even when no session exists yet.
			Initialize(callBack, true);
		}
	}

	public static void GetFaceBookInfo(System.Action<bool, string> Callback)
	{
		if (process)
		{
			return;
		}
		process = true;
		// Only the success flag and the error text reach Callback, not the response body, and a
		// null result produces no callback at all.
		FB.API("/v2.0/me", Facebook.Unity.HttpMethod.GET, result =>
		{
			process = false;
			if (result != null && Callback != null)
			{
				Callback(string.IsNullOrEmpty(result.Error), result.Error);
			}
		});
	}

	public static void GetFriends(System.Action<bool, string> Callback)
	{
		if (process)
		{
			return;
		}
		process = true;

		FB.API("/v2.3/me/friends?limit=100", Facebook.Unity.HttpMethod.GET, result =>
		{
			process = false;
			if (Callback != null)
				Callback(string.IsNullOrEmpty(result.Error), result.Error);
		});
	}

	public static void Logout()
	{
		if (FB.IsLoggedIn)
		{
			FB.LogOut();
		}
	}
}
