using UnityEngine;

/// <summary>
/// Easing curves over t in 0..1.
/// </summary>
public static class Ease
{
	public static float sineOut(float t)
	{
		return Mathf.Sin(t * Mathf.PI * 0.5f);
	}
}
