/*
 * Stores objects in Unity PlayerPrefs as Base64 text of their BinaryFormatter output, under
 * caller-chosen string keys such as the two provided. Deserialize reverses the steps and returns
 * default(T) when the key is absent.
 */
using System;
using System.IO;

using System.Text;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// シリアライズユーティリティ
/// </summary>
public static class SerializeHelper
{
	// シリアライズ時のキー
	public static readonly string BATTLE_SAVE_DATA = "BattleSaveData";

	public static readonly string CHECK_BATTLE_EXIST_SAVE_DATA = "CheckBattleExistSaveData";

	/// <summary>
	/// バイナリでのシリアライズ
	/// </summary>
	/// <typeparam name="T">入力するオブジェクトの型</typeparam>
	/// <param name="prefKey">対象キー</param>
	/// <param name="serializableObject">入力するオブジェクト</param>
	public static void Serialize<T> ( string prefKey, T serializableObject )
	{
		MemoryStream stream = new MemoryStream();
		BinaryFormatter customFormatter = new BinaryFormatter ();
		// BinaryFormatter throws SerializationException if any object in the graph is of a type
		// not marked serializable.
		customFormatter.Serialize ( stream, serializableObject );

		// Base64 turns the raw bytes into text, since PlayerPrefs holds strings.
		var encoded = Convert.ToBase64String ( stream.ToArray() );

		UnityEngine.PlayerPrefs.SetString( prefKey, encoded );
	}

	/// <summary>
	/// バイナリからオブジェクトの状態を再構成する
	/// </summary>
	/// <typeparam name="T">入力するオブジェクトの型</typeparam>
	/// <param name="prefKey">対象キー</param>
	/// <returns>入力するオブジェクト</returns>
	public static T Deserialize<T> ( string prefKey )
	{
		if (!UnityEngine.PlayerPrefs.HasKey ( prefKey ) )
		{
			return default(T);
		}

		BinaryFormatter customFormatter = new BinaryFormatter ();
		
		var decoded = UnityEngine.PlayerPrefs.GetString( prefKey );	
		var encoded = Convert.FromBase64String( decoded );
		
		System.IO.MemoryStream stream = new System.IO.MemoryStream( encoded );
		// A malformed stored string makes FromBase64String throw FormatException. A graph of
		// another type makes this cast throw InvalidCastException.
		T t = (T)customFormatter.Deserialize ( stream );

		return t;
	}
}
