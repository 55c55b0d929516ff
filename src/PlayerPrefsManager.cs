using UnityEngine;

/// <summary>
/// Saved settings: the session cookie, sound switches, server push and the language. Switches
/// default to on and the language to English until saved.
/// </summary>
public static class PlayerPrefsManager
{
	const string COOKIE_KEY = "Cookie";
	const string MUSIC_KEY = "MusicOn";
	const string SFX_KEY = "SFXOn";
	const string PUSH_KEY = "ServerPush";
	const string LANG_KEY = "LangType";

	public static bool isValidCookieInfo()
	{
		return false == string.IsNullOrEmpty(GetCookieInfo());
	}

	public static string GetCookieInfo()
	{
		return PlayerPrefs.GetString(COOKIE_KEY, string.Empty);
	}

	public static void SetCookieInfo(string cookie)
	{
		PlayerPrefs.SetString(COOKIE_KEY, cookie);
	}

	public static bool IsOnMusic()
	{
		return PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1;
	}

	public static void SetMusicOn(bool on)
	{
		PlayerPrefs.SetInt(MUSIC_KEY, on ? 1 : 0);
	}

	public static bool IsOnSFX()
	{
		return PlayerPrefs.GetInt(SFX_KEY, 1) == 1;
	}

	public static void SetSFXOn(bool on)
	{
		PlayerPrefs.SetInt(SFX_KEY, on ? 1 : 0);
	}

	public static bool IsOnServerPush()
	{
		return PlayerPrefs.GetInt(PUSH_KEY, 1) == 1;
	}

	public static void SetServerPush(bool on)
	{
		PlayerPrefs.SetInt(PUSH_KEY, on ? 1 : 0);
	}

	public static int GetLang()
	{
		return PlayerPrefs.GetInt(LANG_KEY, (int)LangPack.LangType.ENG);
	}

	public static void SetLangType(int langType)
	{
		PlayerPrefs.SetInt(LANG_KEY, langType);
	}

	/// <summary>
	/// Switches between Korean and English.
	/// </summary>
	public static void ToggleLang()
	{
		SetLangType(GetLang() == (int)LangPack.LangType.KOR ? (int)LangPack.LangType.ENG : (int)LangPack.LangType.KOR);
	}
}
