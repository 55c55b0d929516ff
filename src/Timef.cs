using System;

/// <summary>
/// Server-synchronised clock (UTC). Each reply's timeStamp (milliseconds since 1970-01-01 UTC) resets
/// the offset from the local clock.
/// </summary>
public static class Timef
{
	static TimeSpan s_offset = TimeSpan.Zero;
	static long s_timestamp;

	public static DateTime time
	{
		get { return DateTime.UtcNow + s_offset; }
	}

	public static long timestamp
	{
		get { return s_timestamp; }
		set
		{
			s_timestamp = value;
			s_offset = DateTimeOffset.FromUnixTimeMilliseconds(value).UtcDateTime - DateTime.UtcNow;
		}
	}
}
