/*
 * Five tests each call Play.Server and reach the home screen, then check screens, the debug tools,
 * the loading tips and the landscape layout. The first test opens and closes screens through
 * GUIManager by their type names, running frames so each transition can finish before its state is
 * read. The debug test adds the console and API tool to the scene itself and sets Time.timeScale
 * back to 1 at the end, because that value is global and outlives the test.
 */
using System;
using UnityEngine;
using Xunit;
using static Play;

// The screens nothing in the game opens, the debug tools a release build keeps shut, the loading tips and the
// turn of the phone, each from the home screen the start reaches.
public class ScreensTests
{
	[Fact]
	public void EachScreenThatOnlyOpensOpensAndClosesThroughItsGUIManager()
	{
		Play.Server();
		Home();
		// The dialogs' kinds come last: a Dialog takes over the common dialog when it wakes.
		var types = new[] { typeof(Menu_Ranking), typeof(Menu_PictureBook), typeof(Menu_PlayerDetail), typeof(Menu_SerialNumber),
			typeof(Menu_Setting), typeof(Menu_Template), typeof(Menu_Effect), typeof(Menu_Other), typeof(Menu_Friend), typeof(Menu_Help),
			typeof(Menu_Disintegration), typeof(Menu_RetireResult), typeof(Menu_PauseDialog), typeof(Menu_NoCoinDialog),
			typeof(Menu_CoinUseDialog), typeof(Menu_Dialog) };
		foreach (var type in types) {
			// GetMenu is generic, so reflection picks its parameterless overload and binds it to
			// each type in turn; a null result means the scene holds no menu of that type, and the
			// type's name in the message tells which.
			var menu = (EX2D_GUIController)typeof(GUIManager).GetMethod("GetMenu", System.Type.EmptyTypes).MakeGenericMethod(type).Invoke(null, null);
			Assert.True(menu != null, type.Name);

			GUIManager.Open(type.Name, "None");
			// The state is read only after two frames, which is the time the test gives the open
			// transition to reach Opened.
			UnityHost.RunFrames(2);
			Assert.True(menu.gameObject.activeInHierarchy && menu.CurrentState == EX2D_GUIController.State.Opened, type.Name);

			GUIManager.Close(type.Name, "None");
			UnityHost.RunFrames(2);
			// Closing deactivates the menu's own object, so activeSelf is checked here, where
			// opening checked activeInHierarchy.
			Assert.True(!menu.gameObject.activeSelf && menu.CurrentState == EX2D_GUIController.State.Closed, type.Name);
		}
	}

	[Fact]
	public void DebugCommandsRunButTheReleaseBuildKeepsTheConsoleShut()
	{
		Play.Server();
		Play.Answer("debug/apilist", "{\"apis\": [{\"displayUnity\": true, \"name\": \"my\", \"url\": \"/user/my\", \"param\": []}]}");
		Home();
		// A debug build's scene holds the console and the API tool.
		var console = new GameObject("DebugCommandGUI").AddComponent<SlingShotDebug.DebugCommandGUI>();
		var tool = new GameObject("APITool").AddComponent<APITool>();

		// Return is pressed with the console in the scene, and _guiOpen must still be false
		// afterwards in this build.
		UnityHost.KeyDown(KeyCode.Return);
		UnityHost.RunFrames(2);
		Assert.False(Play.Field<bool>(console, "_guiOpen"));

		// RunCommand returns the command's text result: userid answers "1", and an unknown name
		// gives null rather than throwing.
		Assert.Equal("1", DebugCommand.RunCommand("userid", new string[0]));
		Assert.Null(DebugCommand.RunCommand("no-such-command", new string[0]));
		DebugCommand.RunCommand("web-debug", new string[0]);
		// web-debug makes the API tool fetch debug/apilist; the test waits for its initialized
		// flag, then reads the one API the answer set above listed.
		Until(() => tool.initialized);
		Assert.Equal("my", Play.Field<APIS>(tool, "apis").apis[0].name);
		DebugCommand.RunCommand("x2", new string[0]);
		Assert.Equal(2f, Time.timeScale);
		// Time.timeScale is global, so the doubling from x2 is undone here.
		Time.timeScale = 1f;
	}

	[Fact]
	public void TheAPIListOpensInTheDebugWebView()
	{
		Play.Server();
		Home();
		var menu = GUIManager.GetMenu<Menu_WebDebug>();

		GUIManager.Open("Menu_WebDebug", "None");

		// The HTML is read right after Open without running frames; OnEscape then drops the web
		// view object.
		Assert.Contains("<h1>/debug/apilist</h1>", menu.webViewObject.Html);
		menu.OnEscape();
		Assert.Null(menu.webViewObject);
	}

	[Fact]
	public void TheLoadingTipsShowATipForTheQuestTheyAreAskedFor()
	{
		Play.Server();
		Home();
		var tips = UnityEngine.Object.FindObjectOfType<LoadingTipsWindow>();
		var text = Play.Field<TextMesh>(tips, "textTips");

		// CLEAR_QUEST is shown as the tip LOADING_TIPS_003; the text equals the key because the
		// message tables hold each key as its text.
		GUIManager.I.DispLoadingTips(true, "CLEAR_QUEST");

		Assert.True(Play.Field<GameObject>(tips, "root").activeSelf);
		Assert.Equal("LOADING_TIPS_003", text.text);
		GUIManager.I.DispLoadingTips(false);
		Assert.False(Play.Field<GameObject>(tips, "root").activeSelf);
		// A tip is shown only for a key.
		GUIManager.I.DispLoadingTips(true, "");
		Assert.False(Play.Field<GameObject>(tips, "root").activeSelf);
	}

	[Fact]
	public void APhoneHeldInLandscapeLaysTheHomeMenusOutForIt()
	{
		Play.Server();
		Home(true, "--landscape");
		var camera = GameObject.Find("GUI").camera;
		var header = GUIManager.GetMenu<Menu_Header>().headerMenu.transform;

		Assert.Equal(OrientationManager.Orientation.LANDSCAPE, OrientationManager.I.CurrentMode);
		Assert.Equal(OrientationManager.LANDSCAPECAMERASIZE, camera.orthographicSize);
		// -orthographicSize * aspect is the left edge of the view in world units, so the header
		// must sit flush with the left side, checked to two decimals.
		Assert.Equal(-camera.orthographicSize * camera.aspect, header.position.x, 2);
	}
}
