/*
 * Runs a debug panel that fetches a list of API descriptions from the server, lists the ones
 * flagged for display in a combo box, and lets the user edit each parameter and send the request.
 * OnGUI draws the editor only after InitAPIS has filled apis, built the combo box and set
 * initialized. The pretty-printed response is stored in result and drawn over the editor.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class APITool : MonoBehaviour
{
	private APIS apis;
	private API api;
	private ComboBox comboBoxControl;
	private GUIContent[] comboBoxList;

	public bool initialized = false;

	private GUIStyle guiStyle = new GUIStyle();
	
	private int width = 100;
	
	private int height = 20;
	
	private int interval = 20;
	
	/// <summary>
	/// Maps each parameter key to the text currently typed for it; emptied whenever the selected
	/// API changes.
	/// </summary>
	private Hashtable paramValue = new Hashtable();
	
	/// <summary>
	/// Starting at 1 means any other index returned on the first draw resets paramValue and
	/// reselects api from the filtered list.
	/// </summary>
	private int currentIndex = 1;
	
	private JsonFormatter formatter = new JsonFormatter();
	
	private string result = string.Empty;

	private static WWWProgressChanged onProgressChanged;
		
	private static WWWFailed onFailedHandler;
	
	private static Action<ErrorCode> onErrorHandler;

	// Use this for initialization
	void Start ()
	{
		// Layout scales with the screen: on a 1080-pixel-high screen, height is 54, interval 56
		// and font size 21.
		width = Screen.width/3;
		height = Screen.height/20;
		interval = Screen.height/19;
		guiStyle.fontSize = Screen.height/50;
		guiStyle.normal.textColor = Color.white;
		guiStyle.hover.background = new Texture2D (2, 2);
		guiStyle.padding.bottom = 4;
	}
	
	private void InitAPIS ()
	{
		// If the response is an error, a dialog is shown and initialized stays false, so OnGUI
		// keeps the editor hidden.
		Singleton<HTTPRequest2>.I.RequestAPI<APIS> ("/debug/apilist", delegate (APIS result) {
			if (result.IsError()) {
				Dialog.ErrorDialog(result, delegate(ErrorCode errorCode) {
					switch(errorCode) {
					case ErrorCode.ERR_UNKNOWN:
						break;
					}
				});
				return;
			}
			apis = result;
			api = apis.apis[0];
			CreateComboBox();
			initialized = true;
		});
	}
	
	private void CreateComboBox ()
	{
		List<GUIContent> contentList = new List<GUIContent>();
		List<API> apiList = new List<API>();
		foreach (API a in apis.apis) {
			if (a.displayUnity) {
				contentList.Add(new GUIContent(a.name));
				apiList.Add(a);
			}
		}
		// Replaces the list with the filtered one so combo box indices index straight into
		// apis.apis.
		apis.apis = apiList;
		comboBoxControl = new ComboBox (new Rect (5, 50, Screen.width - 10, height), new GUIContent ("api select"), contentList.ToArray (), "button", "box", guiStyle);
	}
	
	void OnGUI ()
	{
		if (initialized == true) {
			int index = comboBoxControl.Show ();
			if (index != currentIndex) {
				currentIndex = index;
				paramValue = new Hashtable ();
				api = apis.apis [index];
			}
			
			// Rows start at 4 * interval, below the combo box placed at y = 50.
			int editIndex = 4;
			Rect nameRect = new Rect (10, editIndex * interval, width, height);
			GUI.TextField (nameRect, api.name, 16);
			
			editIndex++;
			Rect keyRectTitle = new Rect (10, editIndex * interval, width, height);
			Rect valueRectTitle = new Rect (10 + width, editIndex * interval, width, height);
			Rect descRectTitle = new Rect (20 + width * 2, editIndex * interval, width, height);
			GUI.TextField (keyRectTitle, "KEY", 16);
			GUI.TextField (valueRectTitle, "VALUE", 16);
			GUI.TextField (descRectTitle, "DESC", 16);
			foreach (Param param in api.param) {
				editIndex++;
				Rect keyRect = new Rect (10, editIndex * interval, width, height);
				Rect valueRect = new Rect (10 + width, editIndex * interval, width, height);
				Rect descRect = new Rect (20 + width * 2, editIndex * interval, width, height);
				GUI.TextField (keyRect, param.key, 16, guiStyle);
				GUI.TextField (descRect, param.desc, 16, guiStyle);
				// A key not yet stored is seeded from param.value so the field first shows the
				// default.
				if (!paramValue.ContainsKey (param.key)) {
					paramValue [param.key] = GUI.TextField (valueRect, param.value, 16, guiStyle);
				}
				paramValue [param.key] = GUI.TextField (valueRect, (string)paramValue [param.key], 16, guiStyle);
			}
			editIndex++;
			Rect submitRect = new Rect (10, editIndex * interval, width, height);
			bool submitResult = GUI.Button (submitRect, "submit");
			if (submitResult) {
				RequestAPI ();
			}
		}
		
		if (!string.IsNullOrEmpty (result)) {
			GUI.TextArea (new Rect (10, 10, Screen.width - 20, Screen.height - 70), result, 200);
			if (GUI.Button (new Rect (10, Screen.height - 50, 50, 30), "clear")) {
				result = string.Empty;
				// Clearing also hides the editor until the API list is fetched again.
				initialized = false;
			}
		}
	}
	
	private void RequestAPI ()
	{
		Hashtable paramTemp = null;
		// An empty table is sent as null.
		if (paramValue.Count != 0) {
			paramTemp = paramValue;
		}
		HTTP.Request (Singleton<HTTPRequest2>.I.GetHost() + api.url, paramTemp, delegate(float p) {
			//do nothing
		}, delegate(WWW www, byte[] res) {
			result = formatter.PrettyPrint (www.text);
		}, delegate(string errorMessage) {
			//do nothing
		});
	}

}
