using UnityEngine;

/// <summary>
/// Debug log with an optional category prefix.
/// </summary>
public static class Log
{
	public enum Category
	{
		Http,
	}

	public static void i(string message)
	{
		Debug.Log(message);
	}

	public static void i(Category category, string message)
	{
		Debug.Log(string.Format("[{0}] {1}", category, message));
	}
}
