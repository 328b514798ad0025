using System;

/// <summary>
/// Time conversions. The game keeps times as local DateTime ticks; the server sends JavaScript
/// times, milliseconds since 1970-01-01 UTC.
/// </summary>
public class TimeSupport
{
	static readonly DateTime JS_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// end - start: positive when end is later.
	/// </summary>
	public static TimeSpan GetTimeSpan(DateTime start, DateTime end)
	{
		return end - start;
	}

	/// <summary>
	/// JavaScript milliseconds to local DateTime ticks: 0 gives the epoch in local time.
	/// </summary>
	public static long ConvertJSTimeToUnity(long time)
	{
		return JS_EPOCH.AddMilliseconds(time).ToLocalTime().Ticks;
	}

	/// <summary>
	/// The current date, in local time when convertToLocalTime is set, else UTC. No time server is
	/// reached from here, so the device clock answers.
	/// </summary>
	public static DateTime GetNISTDate(bool convertToLocalTime)
	{
		DateTime now = DateTime.UtcNow;
		return convertToLocalTime ? now.ToLocalTime() : now;
	}
}
