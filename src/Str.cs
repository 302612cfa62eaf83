/*
 * Small string helpers for splitting and formatting.
 */
using System;

public static class Str
{		
	public static string[] Parse(string origin, string prefix){
		// The separator is a whole string, and empty pieces are dropped: "a,,b" split on "," gives
		// ["a","b"].
		string[] tokens = origin.Split(new string[] {prefix},StringSplitOptions.RemoveEmptyEntries);
		return tokens;
	}

	/// <summary>
	/// string.Format で書式を埋める
	/// </summary>
	public static string F(this string format, params object[] args){
		// Extension form, for example "{0}x".F(3) gives "3x".
		return string.Format(format, args);
	}
	
}
