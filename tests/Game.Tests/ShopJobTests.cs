using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The shop and its purchase gates (J36): from the home screen's Shop button to the store, against the server stand-in.
// The store stand-in answers every purchase unpaid.
public class ShopJobTests
{
	/// <summary>Home → Shop → buy gold → the shop's gold list with its rows.</summary>
	static void OpenGoldList()
	{
		ShopPlay.Home();
		ShopPlay.Press("ShopButton");
		ShopPlay.Press("ButtonBuyGem");
		ShopPlay.Wait<Menu_Shop>();
	}

	[Fact]
	public void BuyingGoldGoesToTheStoreWhichLeavesItUnpaid()
	{
		Play.Server();
		OpenGoldList();
		ShopPlay.Press("BuyButton");

		Assert.Contains("gold/canpurchase productionId=jp.brarovik.slingshot.gold100 safetyLockPassword=", Play.Requests());
		Assert.Contains("RequestPurchase gold100", Native.Calls);
		// Unpaid: the gold the list left in the cache stays, and the shop stays open.
		Assert.Equal(5, LocalCacheManager.I.MyExt.GetClone().myExt.gold);
		Assert.Equal(EX2D_GUIController.State.Opened, GUIManager.GetMenu<Menu_Shop>().CurrentState);
	}

	[Fact]
	public void AnAgeNotYetGivenIsAskedFirstAndAWrongMonthIsRefused()
	{
		Play.Server();
		Play.Answer("gold/purchaseitemlist", ShopPlay.GoldList(false, false));
		OpenGoldList();
		ShopPlay.Press("BuyButton");
		ShopPlay.Shown("REG_AGE_TITLE");

		ShopPlay.Type("AgeY", "2000");
		ShopPlay.Type("AgeM", "13");
		ShopPlay.Press("ButtonYes");

		ShopPlay.Shown("REG_AGE_ERROR");
		Assert.DoesNotContain(Play.Requests(), r => r.StartsWith("user/updateage") || r.StartsWith("gold/canpurchase"));
	}

	[Fact]
	public void AGivenAgeIsSentAndThePurchaseGoesOn()
	{
		Play.Server();
		Play.Answer("gold/purchaseitemlist", ShopPlay.GoldList(false, false));
		OpenGoldList();
		ShopPlay.Press("BuyButton");
		ShopPlay.Type("AgeY", "2000");
		ShopPlay.Type("AgeM", "4");
		ShopPlay.Press("ButtonYes");
		ShopPlay.Shown("REG_AGE_CONFIRM");
		ShopPlay.Press("ButtonYes");

		Assert.Contains("user/updateage birthYear=2000 birthMonth=4", Play.Requests());
		Assert.True(LocalCacheManager.I.MyExt.GetClone().myExt.is13thOver);
		Assert.Contains("RequestPurchase gold100", Native.Calls);
	}

	[Fact]
	public void AnAgeUnderThirteenCannotBuy()
	{
		Play.Server();
		Play.Answer("gold/purchaseitemlist", ShopPlay.GoldList(true, false));
		OpenGoldList();
		ShopPlay.Press("BuyButton");

		ShopPlay.Shown("AGELIMIT_SHOP_BODY");
		Assert.DoesNotContain(Play.Requests(), r => r.StartsWith("gold/canpurchase"));
	}

	[Fact]
	public void TheSafetyLockAsksForThePasswordItSends()
	{
		Play.Server();
		Play.Answer("usersetting/my", "{\"setting\": {\"safety\": \"on\"}, \"password\": true}");
		OpenGoldList();
		ShopPlay.Press("BuyButton");
		ShopPlay.Shown("SAFETY_TITLE");
		ShopPlay.Type("KeyboardInput", "1234");
		ShopPlay.Press("ButtonYesEx");

		Assert.Contains("gold/canpurchase productionId=jp.brarovik.slingshot.gold100 safetyLockPassword=1234", Play.Requests());
	}

	[Fact]
	public void ARefusedPurchaseShowsWhyAndNeverReachesTheStore()
	{
		Play.Server();
		Play.Answer("gold/canpurchase", "{\"error\": [\"4006\", \"wrong password\"]}");
		OpenGoldList();
		ShopPlay.Press("BuyButton");

		ShopPlay.Shown("wrong password");
		Assert.DoesNotContain(Native.Calls, c => c.StartsWith("RequestPurchase"));
	}

	[Fact]
	public void HeavyUseIsConfirmedBeforeTheStore()
	{
		Play.Server();
		Play.Answer("gold/canpurchase", "{\"error\": [\"4009\", \"slow down\"]}");
		OpenGoldList();
		ShopPlay.Press("BuyButton");
		ShopPlay.Shown("slow down");
		Assert.DoesNotContain(Native.Calls, c => c.StartsWith("RequestPurchase"));

		ShopPlay.Press("ButtonYes");
		Assert.Contains("RequestPurchase gold100", Native.Calls);
	}
}

/// <summary>Runs the start to the home screen of a returning player against the server stand-in, taps and types as a
/// finger would, and keeps what the server was asked.</summary>
static class ShopPlay
{
	/// <summary>What the start printed (scene loads, panels, dialogs with their text, API answers), still growing.</summary>
	public static List<string> Lines;

	/// <summary>The requests made after the first one that is request (which must have been made).</summary>
	public static List<string> After(string request)
	{
		var all = Play.Requests();
		Assert.Contains(request, all);
		return all.Skip(all.IndexOf(request) + 1).ToList();
	}

	/// <summary>Runs the start to the home screen (after Play.Server and the test's own answers).</summary>
	public static void Home()
	{
		Native.Calls.Clear();
		Lines = Play.Start("60", "--returning", "--press", "ButtonNo", "--press-start", "--press", "Close", "--until", "Menu_Home");
		Assert.True(Lines.Last().EndsWith("Menu_Home opened"), string.Join("\n", Lines));
		Play.Record();
	}

	/// <summary>The gold list's answer, with the player's age given or not and 13 or over or not.</summary>
	public static string GoldList(bool ageGiven, bool over13)
	{
		return File.ReadAllText(Path.Combine(GameServer.DataFolder, "gold/purchaseitemlist.json")).Replace(
			"\"isAgeAuthenticated\": true, \"is13thOver\": true",
			"\"isAgeAuthenticated\": " + (ageGiven ? "true" : "false") + ", \"is13thOver\": " + (over13 ? "true" : "false"));
	}

	/// <summary>Taps the button of that name once its panel takes input, then runs a second of game time.</summary>
	public static void Press(string name)
	{
		EX2D_Button button = null;
		Assert.True(UnityHost.RunUntil(() => (button = Pressable(b => b.name == name)) != null, 10f), name + " cannot be pressed\n" + string.Join("\n", Lines));
		Tap(button);
	}

	/// <summary>Taps that button (once its panel takes input), then runs a second of game time.</summary>
	public static void Tap(EX2D_Button button)
	{
		Assert.True(UnityHost.RunUntil(() => Pressable(b => b == button) != null, 10f), button.name + " cannot be pressed\n" + string.Join("\n", Lines));
		var camera = button.CallBackClass.GetComponent<EX2D_GUIController>().GUICamera;
		Vector3 p = camera.WorldToScreenPoint(button.transform.position);
		UnityHost.Tap(new Vector2(p.x, p.y));
		UnityHost.RunFor(1f);
	}

	/// <summary>Taps the keyboard button of that name and types text on the keyboard it opens.</summary>
	public static void Type(string button, string text)
	{
		Press(button);
		Assert.True(UnityHost.TypeOnKeyboard(text), "no keyboard open");
		UnityHost.RunFor(0.5f);
	}

	/// <summary>Runs until the menu T has opened.</summary>
	public static T Wait<T>() where T : EX2D_GUIController
	{
		var menu = GUIManager.GetMenu<T>();
		Assert.True(UnityHost.RunUntil(() => menu.CurrentState == EX2D_GUIController.State.Opened, 10f), typeof(T).Name + " did not open\n" + string.Join("\n", Lines));
		return menu;
	}

	/// <summary>Asserts that a dialog has opened whose text holds that (the dialog's line breaks left out).</summary>
	public static void Shown(string text)
	{
		UnityHost.RunFor(0.5f);
		Assert.True(Lines.Any(l => l.Contains("open  Dialog: ") && l.Replace(" ", "").Contains(text.Replace(" ", ""))),
			"no dialog says " + text + "\n" + string.Join("\n", Lines));
	}

	static EX2D_Button Pressable(Func<EX2D_Button, bool> match)
	{
		foreach (EX2D_Button b in UnityEngine.Object.FindObjectsOfType(typeof(EX2D_Button))) {
			var c = match(b) && b.gameObject.activeInHierarchy && b.ButtonEnable && b.collider != null && b.collider.enabled &&
				b.CallBackClass != null ? b.CallBackClass.GetComponent<EX2D_GUIController>() : null;
			if (c != null && c.ControllerEnabled && c.CurrentState == EX2D_GUIController.State.Opened &&
					(!Singleton<GUIBgManager>.I.IsFading || c.gameObject.layer == Scenes.DialogLayer))
				return b;
		}
		return null;
	}
}
