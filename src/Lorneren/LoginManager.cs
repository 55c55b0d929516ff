/*
 * Keeps the signed-in user and login state for guest, Facebook and platform game-service accounts,
 * and reports each sign-in attempt through one stored callback. SignIn saves the callback and
 * starts the chosen provider, and every path ends in onLoginSuccess or onLoginFail, which update
 * state and fire the callback once. Game-service connect and disconnect events, subscribed in
 * Start, drive the same two methods even when no sign-in is pending.
 */
using UnityEngine;
using SA.Common.Pattern;

namespace Lorneren
{
	public class LoginManager : SA.Common.Pattern.Singleton<LoginManager>
	{
		public class UserInfo
		{
			public enum LoginType
			{
				Guest,
				FaceBook,
				GameCenter,
				GameService
			}
			public string id;
			public LoginType loginType;
			public string token;
			public string profileURL;
		}

		public UserInfo user;

		public string Id
		{
			get
			{
				if (user != null)
					return user.id;

				return string.Empty;
			}
		}
		public string Token
		{
			get
			{
				if (user != null)
					return user.token;

				return string.Empty;
			}
		}

		/// <summary>
		/// Guest sign-in sets isLogin but leaves user null, so a guest is logged in yet not a
		/// member, and Id and Token return empty strings.
		/// </summary>
		public bool isMember { get { return user != null; } }

		public UserInfo.LoginType LogineType
		{
			get
			{
				if (user != null)
					return user.loginType;

				return UserInfo.LoginType.Guest;
			}
		}

		public bool isLogin { get; private set; }

		System.Action<bool, string> m_loginCallback;

		void Awake()
		{
			DontDestroyOnLoad(gameObject);
			isLogin = false;
		}

		void Start()
		{
			UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
			UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
		}

		void OnPlayerConnected()
		{
			UserInfo user = new UserInfo();
			user.id = UM_GameServiceManager.Instance.Player.PlayerId;
			// The player id serves as both id and token for game-service accounts.
			user.token = UM_GameServiceManager.Instance.Player.PlayerId;
			user.profileURL = string.Empty;
			if (Application.platform == RuntimePlatform.Android)
			{
				user.loginType = UserInfo.LoginType.GameService;
			}
			else
			{
				user.loginType = UserInfo.LoginType.GameCenter;
			}

			onLoginSuccess(user);
		}

		void OnPlayerDisconnected()
		{
			onLoginFail(string.Empty);
		}

		public void SignIn(UserInfo.LoginType loginType, System.Action<bool, string> callBack)
		{
			m_loginCallback = callBack;
			switch (loginType)
			{
				case UserInfo.LoginType.FaceBook:
					FBManager.Login((bool success, string error) =>
					{
						if (!success && !string.IsNullOrEmpty(error))
						{
							onLoginFail(error);
						}
						else
						{
							// FBManager.Login reports success for any result without an error, so
							// a session that never opened is caught here and reported as a cancel.
							if (!Facebook.Unity.FB.IsLoggedIn)
							{
								onLoginFail("Login cancelled by Player");
								return;
							}
							UserInfo user = new UserInfo();
							user.id = FBManager.accessToken.UserId;
							user.token = FBManager.accessToken.TokenString;
							user.loginType = UserInfo.LoginType.FaceBook;
							// {1} appears twice, so 128 is used for both height and width.
							user.profileURL = string.Format("http://graph.facebook.com/{0}/picture?&height={1}&type=normal&width={1}", FBManager.accessToken.UserId, 128);
							onLoginSuccess(user);
						}
					});
					break;
				case UserInfo.LoginType.GameCenter:
				case UserInfo.LoginType.GameService:
					if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
					{
						OnPlayerConnected();
					}
					else
					{
						// Completion arrives later through the OnPlayerConnected event subscribed
						// in Start.
						UM_GameServiceManager.Instance.Connect();
					}
					break;
				case UserInfo.LoginType.Guest:
					onLoginSuccess(null);
					break;
			}
		}

		public void Logout()
		{
			isLogin = false;
			if (user != null)
			{
				switch (user.loginType)
				{
					case UserInfo.LoginType.FaceBook:
						FBManager.Logout();
						break;
					case UserInfo.LoginType.GameCenter:
					case UserInfo.LoginType.GameService:
						UM_GameServiceManager.Instance.Disconnect();
						break;
				}

				user = null;
			}
		}

		#region Callback

		public void onLoginSuccess(UserInfo userInfo)
		{
			user = userInfo;
			isLogin = true;
			if (m_loginCallback != null)
			{
				System.Action<bool, string> callback = m_loginCallback;
				// The callback is cleared before it runs, so a callback that starts another SignIn
				// keeps its new callback.
				m_loginCallback = null;
				callback(true, string.Empty);
			}
		}

		public void onLoginFail(string errorResult)
		{
			isLogin = false;
			if (m_loginCallback != null)
			{
				System.Action<bool, string> callback = m_loginCallback;
				m_loginCallback = null;
				callback(false, errorResult);
			}
		}
		#endregion
	}
}
