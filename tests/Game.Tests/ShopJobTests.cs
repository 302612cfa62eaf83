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
		Play.Home();
		Play.Press("ShopButton");
		Play.Press("ButtonBuyGem");
		Play.Wait<Menu_Shop>();
	}

	[Fact]
	public void BuyingGoldGoesToTheStoreWhichLeavesItUnpaid()
	{
		Play.Server();
		OpenGoldList();
		Play.Press("BuyButton");

		Assert.Contains("gold/canpurchase productionId=jp.brarovik.slingshot.gold100 safetyLockPassword=", Play.Requests());
		Assert.Contains("RequestPurchase gold100", Native.Calls);
		// Unpaid: the gold the list left in the cache stays, and the shop stays open.
		Assert.Equal(1000, LocalCacheManager.I.MyExt.GetClone().myExt.gold);
		Assert.Equal(EX2D_GUIController.State.Opened, GUIManager.GetMenu<Menu_Shop>().CurrentState);
	}

	[Fact]
	public void APaidPurchaseDropsTheCachedGoldSoThatTheStatusAsksForTheNewTotal()
	{
		Play.Server();
		OpenGoldList();
		Native.ApprovePurchases = true;
		try {
			Play.Press("BuyButton");
		} finally {
			Native.ApprovePurchases = false;
		}

		Assert.Contains(ShopPlay.After("gold/canpurchase productionId=jp.brarovik.slingshot.gold100 safetyLockPassword="), r => r.StartsWith("user/myext"));
	}

	[Fact]
	public void AnAgeNotYetGivenIsAskedFirstAndAWrongMonthIsRefused()
	{
		Play.Server();
		Play.Answer("gold/purchaseitemlist", ShopPlay.GoldList(false, false));
		OpenGoldList();
		Play.Press("BuyButton");
		Play.Shown("REG_AGE_TITLE");

		Play.Type("AgeY", "2000");
		Play.Type("AgeM", "13");
		Play.Press("ButtonYes");

		Play.Shown("REG_AGE_ERROR");
		Assert.DoesNotContain(Play.Requests(), r => r.StartsWith("user/updateage") || r.StartsWith("gold/canpurchase"));
	}

	[Fact]
	public void AGivenAgeIsSentAndThePurchaseGoesOn()
	{
		Play.Server();
		Play.Answer("gold/purchaseitemlist", ShopPlay.GoldList(false, false));
		OpenGoldList();
		Play.Press("BuyButton");
		Play.Type("AgeY", "2000");
		Play.Type("AgeM", "4");
		Play.Press("ButtonYes");
		Play.Shown("REG_AGE_CONFIRM");
		Play.Press("ButtonYes");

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
		Play.Press("BuyButton");

		Play.Shown("AGELIMIT_SHOP_BODY");
		Assert.DoesNotContain(Play.Requests(), r => r.StartsWith("gold/canpurchase"));
	}

	[Fact]
	public void TheSafetyLockAsksForThePasswordItSends()
	{
		Play.Server();
		Play.EditPlayer("usersetting/my", "\"safety\": \"off\"", "\"safety\": \"on\"");
		OpenGoldList();
		Play.Press("BuyButton");
		Play.Shown("SAFETY_TITLE");
		Play.Type("KeyboardInput", "1234");
		Play.Press("ButtonYesEx");

		Assert.Contains("gold/canpurchase productionId=jp.brarovik.slingshot.gold100 safetyLockPassword=1234", Play.Requests());
	}

	[Fact]
	public void ARefusedPurchaseShowsWhyAndNeverReachesTheStore()
	{
		Play.Server();
		Play.Answer("gold/canpurchase", "{\"error\": [\"4006\", \"wrong password\"]}");
		OpenGoldList();
		Play.Press("BuyButton");

		Play.Shown("wrong password");
		Assert.DoesNotContain(Native.Calls, c => c.StartsWith("RequestPurchase"));
	}

	[Fact]
	public void HeavyUseIsConfirmedBeforeTheStore()
	{
		Play.Server();
		Play.Answer("gold/canpurchase", "{\"error\": [\"4009\", \"slow down\"]}");
		OpenGoldList();
		Play.Press("BuyButton");
		Play.Shown("slow down");
		Assert.DoesNotContain(Native.Calls, c => c.StartsWith("RequestPurchase"));

		Play.Press("ButtonYes");
		Assert.Contains("RequestPurchase gold100", Native.Calls);
	}
}

/// <summary>What the shop group's tests read of the server's answers and requests.</summary>
static class ShopPlay
{
	/// <summary>The requests made after the first one that is request (which must have been made).</summary>
	public static List<string> After(string request)
	{
		var all = Play.Requests();
		Assert.Contains(request, all);
		return all.Skip(all.IndexOf(request) + 1).ToList();
	}

	/// <summary>The gold list's answer, with the player's age given or not and 13 or over or not.</summary>
	public static string GoldList(bool ageGiven, bool over13)
	{
		return File.ReadAllText(Path.Combine(GameServer.DataFolder, "gold/purchaseitemlist.json")).Replace(
			"\"isAgeAuthenticated\": true, \"is13thOver\": true",
			"\"isAgeAuthenticated\": " + (ageGiven ? "true" : "false") + ", \"is13thOver\": " + (over13 ? "true" : "false"));
	}
}
