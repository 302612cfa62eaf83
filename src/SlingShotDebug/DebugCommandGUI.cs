/*
 * Provides an on-screen console for debug commands, drawn with immediate-mode GUI. The Return key
 * toggles it, locking or unlocking game input. OnGUI shows either a filtered list of commands with
 * their usage or the text returned by the last command. Pressing OK appends a newline to the
 * input, and Update treats a trailing newline as the signal to run each semicolon-separated
 * command through DebugCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace SlingShotDebug {
	// use IMGUI for some reason
	public class DebugCommandGUI : MonoBehaviour {
		private const float okButtonWidth = 60f;
		private const float headerHeight = 40f;
		private const float textAreaHeight = 30f;
		private const float xMargin = 40f;
		private const float yMargin = 60f;
		private const float yMarginAboveFooter = 10f;
		private const float touchThresholdTime = 0.5f;
		
		public GUISkin skin;
		
		private string _inputString = string.Empty;
		private Vector2 _scrollPos = Vector2.zero;
		private bool _guiOpen;
		/// <summary>
		/// Set on Open and consumed after the text field is laid out, so focus is requested once
		/// per opening.
		/// </summary>
		private string _controlNameToFocus;
		private string _outputString;

		public bool IsGUIOpen {
			get {
				return _guiOpen;
			}
		}

		public void Open() {
			_guiOpen = true;
			_controlNameToFocus = "command_field";
			// The console itself is passed as the lock owner, and Close unlocks with the same
			// object.
			if (InputManager.I != null) { InputManager.I.InputLock.Lock(this); }
		}

		public void Close() {
			_guiOpen = false;
			if (InputManager.I != null) { InputManager.I.InputLock.Unlock(this); }
		}

		void OnGUI() {
			if (!_guiOpen) return;
			if (GUI.skin != skin) {
				GUI.skin = skin;
			}
			// Layout uses a virtual height: Screen.height in the editor (scale 1), otherwise 960.
			// For example, a 1920×1080 screen gives scale 1.125 and a layout width of 960 ×
			// 1920/1080 ≈ 1707.
			float scaleFactor = (Application.isEditor) ? Screen.height : 960f;
			float scaleFactorWidth = scaleFactor * ((float)Screen.width / (float)Screen.height);
			
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * (float)Screen.height / scaleFactor);
			// With 960 units of height, the list area is 960 - 30 - 120 - 10 = 800 high before the
			// 40-unit header is taken off.
			Rect commandsRect = new Rect(xMargin, yMargin, scaleFactorWidth - 2f * xMargin, scaleFactor - textAreaHeight - 2f * yMargin - yMarginAboveFooter);
			// A pending result replaces the command list, and the input field is not drawn, until
			// Back clears it.
			if (_outputString != null) {
				GUI.Box(commandsRect, "Result");
				commandsRect.y += headerHeight;
				commandsRect.height -= headerHeight;
				GUILayout.BeginArea(commandsRect);
				if (GUILayout.Button("Back", GUILayout.Width(100f))) {
					_outputString = null;
					return;
				}
				_scrollPos = GUILayout.BeginScrollView(_scrollPos);
				GUILayout.Label(_outputString);
				GUILayout.EndScrollView();
				GUILayout.EndArea();
				return;
			} else {
				GUI.Box(commandsRect, "Debug Commands");
			}

			commandsRect.y += headerHeight;
			commandsRect.height -= headerHeight;
			GUILayout.BeginArea(commandsRect);

			GUILayout.BeginHorizontal();
			GUILayout.EndHorizontal();

			_scrollPos = GUILayout.BeginScrollView(_scrollPos);
			IEnumerable<string> commands = DebugCommand.GetCommands();
			if (_inputString != string.Empty) {
				// Keeps commands whose name or any alias starts with the typed text, so "sp" also
				// matches a command with the alias "spawn".
				commands = commands.Where((c) => { return c.StartsWith(_inputString) || DebugCommand.GetAliases(c).Any((a) => { return a.StartsWith(_inputString); }) ; });
			}
			foreach (string command in commands) {
				GUILayout.BeginHorizontal();
				if (GUILayout.Button("+", GUILayout.Width(textAreaHeight), GUILayout.Height(textAreaHeight))) {
					// Copies the command name into the input so that its arguments can be typed
					// after it.
					_inputString = command;
				}
				string commandString = DebugCommand.GetCommandString(command);
				GUILayout.Label(commandString);
				GUILayout.EndHorizontal();
			}

			GUILayout.EndScrollView();
			GUILayout.EndArea();

			GUILayout.BeginArea(new Rect(xMargin, scaleFactor - textAreaHeight - yMargin, scaleFactorWidth - xMargin, textAreaHeight));

			GUILayout.BeginHorizontal();
			GUI.SetNextControlName("command_field");
			_inputString = GUILayout.TextArea(_inputString, GUILayout.Width(scaleFactorWidth - yMargin - 80f - 5f), GUILayout.MinHeight(textAreaHeight));
			if (GUILayout.Button("OK", GUILayout.Width(okButtonWidth), GUILayout.MinHeight(textAreaHeight))) {
				// The appended newline is what Update checks for before running the input.
				_inputString += Environment.NewLine;
			}
			GUILayout.EndHorizontal();
			
			GUILayout.EndArea();
			if (_controlNameToFocus != null) {
				GUI.FocusControl(_controlNameToFocus);
				_controlNameToFocus = null;
			}
		}

		void Update() {
			// Nothing runs while Property.release is set, including the Return toggle.
			if (Property.release) {
				return;
			}
			if (Input.GetKeyDown(KeyCode.Return)) {
				if (_guiOpen) {
					Close();
				} else {
					Open();
				}
			}
			if (_inputString.EndsWith(Environment.NewLine)) {
				// For example, "give 3; heal" splits into "give" with args ["3"] and "heal" with
				// none. Blank parts are skipped.
				string[] commands = _inputString.Split(';');
				foreach (string c in commands) {
					string[] commandArgs = c.Split().Select((s) => { return s.Trim(); }).Where((s) => { return s != string.Empty; }).ToArray();
					if (commandArgs.Any()) {
						string command = commandArgs.First();
						string[] args = new string[commandArgs.Length - 1];
						Array.Copy(commandArgs, 1, args, 0, args.Length);
						try {
							object returnObj = DebugCommand.RunCommand(command, args);
							// Only string results are shown; other return values and null leave
							// the output unchanged.
							if (returnObj is string) {
								_outputString = (string)returnObj;
							}
						} catch (Exception e) {
							// A failing command is logged, and the remaining commands still run.
							Debug.LogError(string.Format("Debug command `{0}' failed: {1}", command, e));
						}
					}
				}
				_inputString = string.Empty;
				// The console stays open only when there is a result to show.
				if (_outputString == null) {
					Close();
				}
			}
			
		}
		
    }

}
