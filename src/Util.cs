using System;
using System.Text;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// Shared helpers: enum parsing, random numbers, drawing order and text checks.
/// </summary>
public static class Util
{
	/// <summary>
	/// Parses an enum value by name, ignoring case; an unknown or empty name gives the first value.
	/// </summary>
	public static T Parse<T>(string value) where T : struct
	{
		T result;
		if (string.IsNullOrEmpty(value) || false == Enum.TryParse<T>(value.Trim(), true, out result))
		{
			return default(T);
		}
		return result;
	}

	/// <summary>
	/// Random integer from min to max, both included.
	/// </summary>
	public static int Rand(int min, int max)
	{
		return UnityEngine.Random.Range(min, max + 1);
	}

	public static float RandFloat(float min, float max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// Limits the camera's drawing to the given viewport rect (fractions of the screen).
	/// </summary>
	public static void SetScissorRect(Camera camera, Rect rect)
	{
		camera.rect = rect;
	}

	public static void SetSpineDepth(SkeletonAnimation spine, int depth)
	{
		if (spine == null)
		{
			return;
		}

		MeshRenderer meshRenderer = spine.GetComponent<MeshRenderer>();
		if (meshRenderer != null)
		{
			meshRenderer.sortingOrder = depth;
		}
	}

	/// <summary>
	/// Shows the named sprite at the size it has in its atlas.
	/// </summary>
	public static void SetUISpriteFileName(UISprite sprite, string fileName)
	{
		if (sprite == null)
		{
			return;
		}

		sprite.spriteName = fileName;
		sprite.MakePixelPerfect();
	}

	public static bool isContainHangul(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}

		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if ((c >= '\uAC00' && c <= '\uD7A3') || (c >= '\u1100' && c <= '\u11FF') || (c >= '\u3130' && c <= '\u318F'))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The text as UTF-16 (the labels' encoding); characters that UTF-16 cannot hold become U+FFFD.
	/// </summary>
	public static string GetUTF16Encoding(string text)
	{
		if (text == null)
		{
			return null;
		}
		return Encoding.Unicode.GetString(Encoding.Unicode.GetBytes(text));
	}

	public static bool IsValidBase64String(string text)
	{
		if (string.IsNullOrEmpty(text) || text.Length % 4 != 0)
		{
			return false;
		}

		byte[] buffer = new byte[text.Length];
		int written;
		return Convert.TryFromBase64String(text, buffer, out written);
	}

	public static string Base64Decode(string text, Encoding encoding)
	{
		return encoding.GetString(Convert.FromBase64String(text));
	}
}
