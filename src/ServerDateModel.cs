/*
 * Estimates current server time from one server timestamp plus device time elapsed since Updated()
 * ran. Updated must be called after construction, otherwise CurrentUnixTime logs an error and
 * returns int.MinValue.
 */
using System;

/// <summary>
/// サーバーから返却された日時情報を保持する.
/// </summary>
[System.Serializable]
public class ServerDateModel
{
	/// <summary>
	/// int.MaxValue and DateTime.MinValue are unset markers; the latter is checked.
	/// </summary>
	private int serverUnixTime = int.MaxValue;
	private DateTime lastUpdatedDeviceDateTime = DateTime.MinValue;

	public ServerDateModel(int serverUnixTime)
	{
		this.serverUnixTime = serverUnixTime;
	}
	public void Updated()
	{
		lastUpdatedDeviceDateTime = GetCurrentDeviceTime();
	}

	/// <summary>
	/// サーバーの現在時刻を返却する
	/// </summary>
	/// <returns>The unix time.</returns>
	public int CurrentUnixTime()
	{
		if (lastUpdatedDeviceDateTime.Equals(DateTime.MinValue))
		{
			Debug.LogError("[ServerDateModel] please call Updated() before.");
			return int.MinValue;
		}
		// E.g. server time 1000 and 30 device seconds since Updated give 1030.
		var passedSeconds = (int)(GetCurrentDeviceTime() - lastUpdatedDeviceDateTime).TotalSeconds;
		return serverUnixTime + passedSeconds;
	}

	public int ElapsedSeconds(int basisUnixTime)
	{
		// Basis minus now, so a future basis yields a positive count of seconds remaining.
		return basisUnixTime - CurrentUnixTime();
	}

	private DateTime GetCurrentDeviceTime()
	{
		return DateTime.Now.ToUniversalTime();
	}
}
