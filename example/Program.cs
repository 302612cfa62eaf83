// The start: does Unity's part at launch. It registers the scenes and prefabs (Scenes), loads the first scene,
// Splash, and runs the player loop, printing the scene loads, panels and API answers (Monitor).
// Usage: mono Example.exe [seconds] [--realtime] [--returning] [--data FOLDER] [--language LANGUAGE] [--landscape]
//        [--press BUTTON | --type FIELD TEXT | --link LINK | --press-start]... [--sling] [--shake] [--until PANEL]
//   seconds      game time to run (default 120)
//   --realtime   pace every frame to the wall clock (otherwise only while a request is in flight)
//   --returning  the device holds the session cookie a registration left (else it is a new device)
//   --data       the device's data folder (PlayerPrefs, caches), kept between runs (default: a new temporary one)
//   --language   the device's language (Application.systemLanguage, default Japanese)
//   --landscape  the device is held in landscape
//   --press      tap that button once it can be pressed; presses are made in the order given
//   --type       tap that input field (in the order of the presses) and type TEXT on the keyboard it opens
//   --link       tap that link (its address or text) of the open web view's page, in the order of the presses
//   --press-start  the same as --press ButtonStart (the title's Start button)
//   --sling      whenever a player's sling waits for the finger in a battle, pull it away from the nearest monster
//   --shake      while the enhancement's bottle is shown, drag to and fro across the screen's middle
//   --until      end once the presses are made and that panel is open or has opened since the last press
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		return Run(args, Console.WriteLine) ? 0 : 1;
	}

	/// <summary>Runs the start as Main does, printing through print; false when the --until panel did not open.</summary>
	public static bool Run(string[] args, Action<string> print)
	{
		float seconds = 120f;
		string until = null, data = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
		bool returning = false, sling = false, shake = false, landscape = false;
		var language = SystemLanguage.Japanese;
		var presses = new List<KeyValuePair<string, string>>();
		for (int i = 0; i < args.Length; i++) {
			switch (args[i]) {
			case "--realtime": UnityHost.RealTime = true; break;
			case "--returning": returning = true; break;
			case "--data": data = args[++i]; break;
			case "--language": language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[++i]); break;
			case "--landscape": landscape = true; break;
			case "--press": presses.Add(new KeyValuePair<string, string>(args[++i], null)); break;
			case "--type": presses.Add(new KeyValuePair<string, string>(args[++i], args[++i])); break;
			case "--link": presses.Add(new KeyValuePair<string, string>(args[++i], Monitor.Link)); break;
			case "--press-start": presses.Add(new KeyValuePair<string, string>("ButtonStart", null)); break;
			case "--sling": sling = true; break;
			case "--shake": shake = true; break;
			case "--until": until = args[++i]; break;
			default: seconds = float.Parse(args[i], CultureInfo.InvariantCulture); break;
			}
		}
		UnityHost.Reset();
		UnityHost.SystemLanguage = language;
		if (landscape) UnityHost.RotateDevice(ScreenOrientation.LandscapeLeft);
		UnityHost.DataFolder = data;
		UnityHost.PlayerPrefsFile = Path.Combine(data, "PlayerPrefs.json");
		if (returning && !PlayerPrefs.HasKey("COOKIE_STORE"))
			PlayerPrefs.SetString("COOKIE_STORE", "slingshotpt=" + Guid.NewGuid().ToString("N") + "; path=/; domain=localhost");
		Monitor.Begin(print, presses, sling, shake);
		Scenes.Register();
		UnityHost.LoadFirstScene("Splash");
		bool done = UnityHost.RunUntil(() => until != null && Monitor.Opened(until), seconds);
		Monitor.Line(done ? "end: " + until + " opened" : "end after " + seconds + " s");
		UnityHost.RealTime = false;
		return until == null || done;
	}
}
