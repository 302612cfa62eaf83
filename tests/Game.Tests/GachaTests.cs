using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The gacha (J27), run from the home screen against the server stand-in.
public class GachaTests
{
	/// <summary>A returning player with gold at home, then in the gacha with its lineup shown.</summary>
	static void Gacha(int gold)
	{
		Equip.Home(() => Play.EditPlayer("user/myext", "\"gold\": 1000", "\"gold\": " + gold));
		Play.Press("GachaButton");
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_Gacha>() && GUIManager.GetMenu<Menu_Gacha>().ControllerEnabled, 10f), Play.Screen());
	}

	static int Gold() { return Singleton<LocalCacheManager>.I.MyExt.GetClone().myExt.gold; }

	[Fact]
	public void AGoldDrawTakesThePriceAndRevealsThePieceInTheGachaScene()
	{
		Gacha(1000);
		Play.Press("ButtonCosmoGacha");
		Play.Reply("CONFIRM_COSMO_GACHA", "ButtonYes");
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_GachaEquipmentDetail>(), 20f), Play.Screen());

		Assert.Contains(Play.Lines, l => l.EndsWith("scene Gacha"));
		Assert.Equal(700, Gold());
		Assert.Contains(Singleton<LocalCacheManager>.I.Equipments.GetClone().equipments, e => e.id == 11);
		var stand = GameObject.Find("GachaRoot/gacha_background/loc_root/stand_loc/gacha_weapon_anim");
		Assert.Equal("w_b_000(Clone)", stand.transform.GetChild(0).name);
	}

	[Fact]
	public void TheFirstVisitTellsTheServerAndPlaysTheOpeningUpToTheGacha()
	{
		Equip.Home(() => Play.Edit("shop/items", "\"ft\": false", "\"ft\": true"));
		Play.Press("GachaButton");
		Play.Press("ButtonCosmoGacha");

		Play.Shown("CONFIRM_COSMO_GACHA");
		Assert.Contains("shop/watch sId=1", Play.Requests());
		// The opening played the car's camera take to its end, which lets the camera node go.
		Assert.Null(GameObject.Find("UI_car_camera(Clone)").transform.parent);
	}

	[Fact]
	public void TooLittleGoldOffersTheShopAndDrawsNothing()
	{
		Gacha(100);
		Play.Press("ButtonCosmoGacha");
		Play.Reply("QUEST_RECOVER_ACTION", "ButtonYes");

		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_Shop>(), 10f), Play.Screen());
		Assert.DoesNotContain(Play.Lines, l => l.Contains("/shop/get"));
	}

	[Fact]
	public void APresentRaisesTheBoxCountInsteadOfJoiningTheList()
	{
		Gacha(1000);
		int presents = Singleton<LocalCacheManager>.I.UserHome.GetClone().count;
		Play.Edit("shop/get", "\"isPresent\": false", "\"isPresent\": true");
		Play.Press("ButtonCosmoGacha");
		Play.Reply("CONFIRM_COSMO_GACHA", "ButtonYes");
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_GachaEquipmentDetail>(), 20f), Play.Screen());

		Assert.DoesNotContain(Singleton<LocalCacheManager>.I.Equipments.GetClone().equipments, e => e.id == 11);
		Assert.Equal(presents + 1, Singleton<LocalCacheManager>.I.UserHome.GetClone().count);
	}

	[Fact]
	public void ADrawTheServerRefusesKeepsTheGoldAndLeavesTheGacha()
	{
		Gacha(1000);
		Play.Answer("shop/get", "{\"error\": [\"" + (int)ErrorCode.ERR_GOLD_LACK_GOLD + "\", \"lack\"]}");
		Play.Press("ButtonCosmoGacha");
		Play.Reply("CONFIRM_COSMO_GACHA", "ButtonYes");

		Assert.True(UnityHost.RunUntil(() => Play.DialogText() != "", 10f), Play.Screen());
		Assert.Equal(1000, Gold());
		Play.Press("ButtonOK");
		Assert.True(UnityHost.RunUntil(() => !GUIManager.GetMenu<Menu_Gacha>().gameObject.activeSelf, 10f), Play.Screen());
		Assert.False(Play.IsOpen<Menu_GachaEquipmentDetail>());
	}
}

/// <summary>The start for the equipment group's tests.</summary>
static class Equip
{
	/// <summary>Starts the server (answers: api, json, ...) and runs a returning player's start to the home screen.</summary>
	internal static void Home(params string[] answers)
	{
		Home(null, answers);
	}

	/// <summary>The same, with prepare changing the server's data first.</summary>
	internal static void Home(Action prepare, params string[] answers)
	{
		Play.Server();
		if (prepare != null) prepare();
		for (int i = 0; i < answers.Length; i += 2)
			Play.Answer(answers[i], answers[i + 1]);
		Play.Home();
	}

	/// <summary>Taps the middle of the screen, where no button is; then runs a second.</summary>
	internal static void TapScreen()
	{
		UnityHost.Tap(new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f));
		UnityHost.RunFor(1f);
	}

	/// <summary>The error code the open common dialog shows ("" when none).</summary>
	internal static string DialogCode()
	{
		var dialog = Dialog.sInstance;
		return dialog == null || !dialog.gameObject.activeInHierarchy ? "" : Play.Field<TextMesh>(dialog, "m_ErrorCode").text;
	}
}
