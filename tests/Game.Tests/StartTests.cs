/*
 * Three tests start the game as a player would. One loads the Splash scene with the device turned
 * to landscape. One runs the start twice through Play.Start and reads the scene and menu lines it
 * logs. One runs Program.Run with English as the language. Native.Calls is cleared before each
 * Play.Start run so its tracking checks see only that run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The start (example/), run as its README command runs it.
public class StartTests
{
	[Fact]
	public void TheSplashShowsTheCameraOfTheDevicesOrientationSizedToTheScreen()
	{
		// Reset and Register give a fresh host holding the game's scenes; the device is turned
		// before Splash loads so the first frame already sees landscape.
		UnityHost.Reset();
		Scenes.Register();
		UnityHost.RotateDevice(ScreenOrientation.LandscapeLeft);
		UnityHost.LoadFirstScene("Splash");
		var portrait = GameObject.Find("PortraitCamera");
		var landscape = GameObject.Find("LandscapeCamera").camera;
		UnityHost.RunFrames(2);

		// The 640x1136 screen turned: 288 for a 9:16 screen, scaled by its height over width.
		Assert.False(portrait.activeSelf);
		// 640/1136 × 16/9 is about 1.0016, so the expected size is about 288.45, compared to three
		// decimals.
		Assert.Equal(288f * 640f / 1136f * 16f / 9f, landscape.orthographicSize, 3);
		UnityHost.RotateDevice(ScreenOrientation.Portrait);
		UnityHost.RunFrame();
		Assert.True(portrait.activeSelf);
		Assert.False(landscape.gameObject.activeSelf);
	}

	[Fact]
	public void ANewDeviceSeesTheMovieAndMayLogInByTransferAReturningOneIsOfferedTheTransferSetUp()
	{
		Native.Calls.Clear();
		var lines = Play.Start("60", "--until", "Menu_Opening");
		int splash = lines.FindIndex(l => l.EndsWith("scene Splash")), ui = lines.FindIndex(l => l.EndsWith("scene UIScene"));
		// Splash must come before UIScene and the movie must open after UIScene; the whole log is
		// the failure message.
		Assert.True(splash >= 0 && ui > splash && lines.FindIndex(l => l.EndsWith("open  Menu_Movie")) > ui, string.Join("\n", lines));
		Assert.Contains("TrackPageView " + Native.PAGE_OP + " E", Native.Calls);
		Assert.True(GUIManager.GetMenu<Menu_Opening>().ButtonAdvancedLogin.activeSelf);

		Native.Calls.Clear();
		// With --returning there is no movie and no opening page view, and the dialog
		// ADVANCED_INFO_0003 replaces the transfer login button.
		lines = Play.Start("60", "--returning", "--until", "Dialog");
		Assert.DoesNotContain(lines, l => l.EndsWith("open  Menu_Movie"));
		Assert.DoesNotContain("TrackPageView " + Native.PAGE_OP + " E", Native.Calls);
		Assert.Contains(lines, l => l.EndsWith("open  Dialog: ADVANCED_INFO_0003"));
		Assert.False(GUIManager.GetMenu<Menu_Opening>().ButtonAdvancedLogin.activeSelf);
	}

	[Fact]
	public void AnEnglishDeviceStartsWithTheEnglishTables()
	{
		// Program.Run must return true after reaching Menu_Opening; its log lines are dropped.
		Assert.True(Program.Run(new[] { "60", "--language", "English", "--until", "Menu_Opening" }, l => { }));

		var strings = Singleton<GameString>.I;
		Assert.Equal(new[] { "Common_en.msg", "Ingame_en.msg", "error_en.msg", "ErrorCode_en.msg" },
			new[] { strings.commonMsgData, strings.ingameMsgData, strings.errorMsgData, strings.errorCodeData }.Select(t => t.name));
		Assert.Equal("Sun.", strings.GetDayOfWeekString(System.DayOfWeek.Sunday));
	}
}
