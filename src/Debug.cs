using System;
using UnityEngine;

/// <summary>
/// Global-namespace class: unqualified Debug calls resolve here, not to UnityEngine.Debug, so they
/// all do nothing.
/// </summary>
public static class Debug
{
	/// <summary>
	/// メッセージログ.
	/// </summary>
	/// <param name="message">ログメッセージ</param>
    public static void Log(object message)
    {
    }

	/// <summary>
	/// メッセージログ.
	/// </summary>
	/// <param name="message">ログメッセージ</param>
	/// <param name="context">Object.</param>
    public static void Log(object message, UnityEngine.Object context)
    {
    }

	/// <summary>
	/// 警告ログ.
	/// </summary>
	/// <param name="message">ログメッセージ</param>
    public static void LogWarning(object message)
    {
    }

	/// <summary>
	/// 警告ログ.
	/// </summary>
	/// <param name="message">ログメッセージ</param>
	/// <param name="context">Object.</param>
    public static void LogWarning(object message, UnityEngine.Object context)
    {
    }

	/// <summary>
	/// エラーログ.
	/// </summary>
	/// <param name="message">ログメッセージ</param>
    public static void LogError(object message)
    {
    }

	/// <summary>
	/// エラーログ.
	/// </summary>
	/// <param name="message">ログメッセージ</param>
	/// <param name="context">Object.</param>
    public static void LogError(object message, UnityEngine.Object context)
    {
    }

	/// <summary>
	/// ビルド時には出力しない.
	/// </summary>
	public static void LogJSON<T>(T instance)
	{
	}
}
