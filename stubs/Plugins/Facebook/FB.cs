// Stands in for the Facebook SDK for Unity (Facebook.Unity): logs in an account made from the device id.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public interface IResult
	{
		string Error { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }

		internal AccessToken(string userId, string tokenString)
		{
			UserId = userId;
			TokenString = tokenString;
		}
	}

	internal class FBResult : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			FBResult result = new FBResult();
			if (!IsInitialized)
			{
				result.Error = "FB.Init has not been called";
			}
			else
			{
				string userId = "fb" + SystemInfo.deviceUniqueIdentifier;
				AccessToken.CurrentAccessToken = new AccessToken(userId, "token-" + userId);
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			// No Graph request is made: the callback gets a result with no data, with an error
			// only when logged out, where the SDK sends the query to Facebook.
			FBResult result = new FBResult();
			if (!IsLoggedIn)
			{
				result.Error = "not logged in";
			}
			if (callback != null)
			{
				callback(result);
			}
		}
	}
}
