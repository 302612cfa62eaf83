/*
 * Serializable holder for a date string and its timezone type and name.
 */
using System;

[Serializable]
public class LastLoginAtModel
{
	public string date;

	public int timezone_type;

	public string timezone;
}
