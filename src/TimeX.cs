using System;
using System.Globalization;

/// <summary>
/// Unix time (seconds since 1970-01-01 UTC) and its display in the device's local time.
/// </summary>
public static class TimeX
{
	public static long GetUnixTimestamp()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	/// <summary>
	/// Day/month/year, for example "05/03/2017".
	/// </summary>
	public static string GetDateFromUnix(long unixTime)
	{
		return TimeX.toLocal(unixTime).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Day/month without the year, for example "05/03". Two times on the same calendar day give the
	/// same text.
	/// </summary>
	public static string GetDateMonthFromUnix(long unixTime)
	{
		return TimeX.toLocal(unixTime).ToString("dd/MM", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// 24-hour clock, for example "18:30".
	/// </summary>
	public static string GetTimeFromUnix(long unixTime)
	{
		return TimeX.toLocal(unixTime).ToString("HH:mm", CultureInfo.InvariantCulture);
	}

	private static DateTime toLocal(long unixTime)
	{
		return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
	}
}
