// Stand-in of the Unity engine: PlayerPrefs, kept in a JSON file (UnityHost.PlayerPrefsFile).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace UnityEngine
{
	// Read from the file on first use (again after UnityHost.Reset or a new PlayerPrefsFile) and written back on
	// every change, so what is set survives a crash as well as a restart.
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static PlayerPrefs() { EngineLoop.ResetAll += Forget; }

		internal static void Forget() { s_Values = null; }

		static Dictionary<string, object> Values {
			get {
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, object>();
				string file = UnityHost.PlayerPrefsFile;
				if (File.Exists(file)) {
					JsonData data = JsonMapper.ToObject(File.ReadAllText(file));
					foreach (string key in ((IDictionary)data).Keys)
						s_Values[key] = data[key].IsInt ? (object)(int)data[key] : (string)data[key];
				}
				return s_Values;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

		public static void Save()
		{
			string file = UnityHost.PlayerPrefsFile;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
			File.WriteAllText(file, JsonMapper.ToJson(Values));
		}
	}
}
