using System;

/// <summary>
/// UNIX時間
/// </summary>
public static class UnixTime
{
	static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Whole seconds since 1970-01-01 UTC.
	/// </summary>
	public static long Now {
		get { return (long)(DateTime.UtcNow - Epoch).TotalSeconds; }
	}
}
