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
		Equip.Home("user/myext", "{\"myExt\": {\"gold\": " + gold + "}}");
		Equip.Tap("GachaButton");
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_Gacha>() && GUIManager.GetMenu<Menu_Gacha>().ControllerEnabled, 10f), Equip.Screen());
	}

	static int Gold() { return Singleton<LocalCacheManager>.I.MyExt.GetClone().myExt.gold; }

	[Fact]
	public void AGoldDrawTakesThePriceAndRevealsThePieceInTheGachaScene()
	{
		Gacha(1000);
		Equip.Tap("ButtonCosmoGacha");
		Equip.Answer("CONFIRM_COSMO_GACHA", "ButtonYes");
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_GachaEquipmentDetail>(), 20f), Equip.Screen());

		Assert.Contains(Equip.Lines, l => l.EndsWith("scene Gacha"));
		Assert.Equal(700, Gold());
		Assert.Contains(Singleton<LocalCacheManager>.I.Equipments.GetClone().equipments, e => e.id == 11);
		var stand = GameObject.Find("GachaRoot/gacha_background/loc_root/stand_loc/gacha_weapon_anim");
		Assert.Equal("w_b_000(Clone)", stand.transform.GetChild(0).name);
	}

	[Fact]
	public void TooLittleGoldOffersTheShopAndDrawsNothing()
	{
		Gacha(100);
		Equip.Tap("ButtonCosmoGacha");
		Equip.Answer("QUEST_RECOVER_ACTION", "ButtonYes");

		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_Shop>(), 10f), Equip.Screen());
		Assert.DoesNotContain(Equip.Lines, l => l.Contains("/shop/get"));
	}

	[Fact]
	public void APresentRaisesTheBoxCountInsteadOfJoiningTheList()
	{
		Gacha(1000);
		Play.Edit("shop/get", "\"isPresent\": false", "\"isPresent\": true");
		Equip.Tap("ButtonCosmoGacha");
		Equip.Answer("CONFIRM_COSMO_GACHA", "ButtonYes");
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_GachaEquipmentDetail>(), 20f), Equip.Screen());

		Assert.DoesNotContain(Singleton<LocalCacheManager>.I.Equipments.GetClone().equipments, e => e.id == 11);
		Assert.Equal(1, Singleton<LocalCacheManager>.I.UserHome.GetClone().count);
	}

	[Fact]
	public void ADrawTheServerRefusesKeepsTheGoldAndLeavesTheGacha()
	{
		Gacha(1000);
		Play.Answer("shop/get", "{\"error\": [\"" + (int)ErrorCode.ERR_GOLD_LACK_GOLD + "\", \"lack\"]}");
		Equip.Tap("ButtonCosmoGacha");
		Equip.Answer("CONFIRM_COSMO_GACHA", "ButtonYes");

		Assert.True(UnityHost.RunUntil(() => Play.DialogText() != "", 10f), Equip.Screen());
		Assert.Equal(1000, Gold());
		Equip.Tap("ButtonOK");
		Assert.True(UnityHost.RunUntil(() => !GUIManager.GetMenu<Menu_Gacha>().gameObject.activeSelf, 10f), Equip.Screen());
		Assert.False(Play.IsOpen<Menu_GachaEquipmentDetail>());
	}
}

/// <summary>The start and a finger for the equipment group's tests.</summary>
static class Equip
{
	/// <summary>What the start printed (scene loads, panels, taps, API answers).</summary>
	internal static List<string> Lines = new List<string>();

	/// <summary>Starts the server (answers: api, json, ...) and runs a returning player's start to the home screen.</summary>
	internal static void Home(params string[] answers)
	{
		Home(null, answers);
	}

	/// <summary>The same, with prepare changing the server's data first.</summary>
	internal static void Home(Action prepare, params string[] answers)
	{
		Play.Server();
		Play.Record();
		if (prepare != null) prepare();
		for (int i = 0; i < answers.Length; i += 2)
			Play.Answer(answers[i], answers[i + 1]);
		Lines = new List<string>();
		bool home = Program.Run(new[] { "60", "--returning", "--press", "ButtonNo", "--press-start", "--press", "Close", "--until", "Menu_Home" }, Lines.Add);
		Assert.True(home, string.Join("\n", Lines));
		UnityHost.RunFor(1f);
	}

	/// <summary>Taps the middle of the screen, where no button is; then runs a second.</summary>
	internal static void TapScreen()
	{
		UnityHost.Tap(new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f));
		UnityHost.RunFor(1f);
	}

	/// <summary>Taps, as a finger does through the GUI camera, the button of that name (the first where match holds)
	/// once its panel takes input; then runs a second of game time.</summary>
	internal static void Tap(string name, Func<EX2D_Button, bool> match = null)
	{
		EX2D_Button button = null;
		Assert.True(UnityHost.RunUntil(() => (button = Pressable(name, match)) != null, 10f), name + " cannot be pressed: " + Screen());
		var camera = button.CallBackClass.GetComponent<EX2D_GUIController>().GUICamera;
		Vector3 p = camera.WorldToScreenPoint(button.transform.position);
		UnityHost.Tap(new Vector2(p.x, p.y));
		UnityHost.RunFor(1f);
	}

	static EX2D_Button Pressable(string name, Func<EX2D_Button, bool> match)
	{
		foreach (EX2D_Button b in UnityEngine.Object.FindObjectsOfType(typeof(EX2D_Button))) {
			var c = b.name == name && b.gameObject.activeInHierarchy && b.ButtonEnable && b.collider != null && b.collider.enabled &&
				b.CallBackClass != null && (match == null || match(b)) ? b.CallBackClass.GetComponent<EX2D_GUIController>() : null;
			if (c != null && c.ControllerEnabled && c.CurrentState == EX2D_GUIController.State.Opened && !Singleton<GUIBgManager>.I.IsFading)
				return b;
		}
		return null;
	}

	/// <summary>Runs until the common dialog says text (a message key), then taps button on it.</summary>
	internal static void Answer(string text, string button)
	{
		Assert.True(UnityHost.RunUntil(() => Play.DialogText().Replace(" ", "").Contains(text), 10f), "no dialog " + text + ": " + Screen());
		Tap(button);
	}

	/// <summary>The error code the open common dialog shows ("" when none).</summary>
	internal static string DialogCode()
	{
		var dialog = Dialog.sInstance;
		return dialog == null || !dialog.gameObject.activeInHierarchy ? "" : Play.Field<TextMesh>(dialog, "m_ErrorCode").text;
	}

	/// <summary>The open panels, the dialog's text and the buttons that can be seen, for a failure's message.</summary>
	internal static string Screen()
	{
		var text = "";
		foreach (var kv in GUIManager.I.MenuDict)
			if (kv.Value != null && kv.Value.gameObject.activeInHierarchy)
				text += kv.Key + (kv.Value.ControllerEnabled ? "" : "(off)") + " ";
		text += "[" + Play.DialogText() + " " + DialogCode() + "] buttons:";
		foreach (EX2D_Button b in UnityEngine.Object.FindObjectsOfType(typeof(EX2D_Button)))
			if (b.gameObject.activeInHierarchy)
				text += " " + b.name;
		return text + "\n" + string.Join("\n", Lines);
	}

}
