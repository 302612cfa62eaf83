/*
 * Drives the game's account flows from launch through Play by pressing and typing into panels.
 * Server answers are registered ahead of the press that sends the request. Each test then checks
 * the game's singletons, PlayerPrefs and the log of served requests. Everything written to Console
 * during a test goes into one StringWriter: Served scans it for request lines, and Run appends it
 * to every failure message. A test calls Play.Server before its first Play.Start; a later
 * Play.Start in the same test relaunches without calling it again, passing the same --data folder
 * where device storage must carry over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

// The account jobs (first launch, registration, login, transfer, resume) and what they rest on, run from the start
// against the server stand-in; what the server prints (each request it serves) is read back.
public class AccountTests : IDisposable
{
	/// <summary>
	/// Console.SetOut is process-wide, so the previous writer is kept for Dispose to put back;
	/// otherwise later tests would keep writing into this instance's log.
	/// </summary>
	readonly TextWriter console = Console.Out;
	/// <summary>
	/// Holds every Console line of the test: the request lines read by Served, and also other
	/// printed calls such as the mailto URL checked in the forgotten-password test.
	/// </summary>
	readonly StringWriter server = new StringWriter();

	/// <summary>
	/// xUnit builds a new instance for each test, so each test starts with an empty log.
	/// Synchronized serializes writes to the StringWriter, which on its own is not thread-safe for
	/// writes coming from more than one thread.
	/// </summary>
	public AccountTests() { Console.SetOut(TextWriter.Synchronized(server)); }

	public void Dispose() { Console.SetOut(console); }

	/// <summary>Runs the start until the panel opens: a new device, or with "--returning" one that holds a cookie.</summary>
	void Start(string panel, params string[] args)
	{
		// Extra args go after the "--until" pair, so options such as "--returning", "--data" or
		// "--press" reach Play.Start unchanged.
		Play.Server();
		Play.Start(new[] { "60", "--until", panel }.Concat(args).ToArray());
		// The launch must end with the panel's "opened" line as its last line; on failure, Run
		// dumps the play lines and the server log.
		Assert.True(Play.Lines.Last().EndsWith(panel + " opened"), Run());
	}

	/// <summary>
	/// Used only as an assertion message.
	/// </summary>
	string Run() { return string.Join("\n", Play.Lines) + "\n" + server; }

	/// <summary>Runs until the panel opens.</summary>
	void Until(string panel, float seconds = 30f)
	{
		// Unlike Start, which reads Play.Lines after a launch, this polls Monitor.Opened while the
		// running game advances, giving up after the given seconds (30 by default).
		Assert.True(UnityHost.RunUntil(() => Monitor.Opened(panel), seconds), panel + " did not open:\n" + Run());
	}

	/// <summary>True once the server has served a request of that line, e.g. "/ajax/user/create name=Alice".</summary>
	bool Served(string request) { return server.ToString().Contains("GameServer: POST " + request); }

	/// <summary>Makes a request through the game's HTTPRequest2 and runs until it is answered.</summary>
	static T Request<T>(string api) where T : BaseModel<T>, new()
	{
		T answer = null;
		// The callback is the only thing that sets answer, so a reply of any kind ends the wait,
		// an error answer included; the "loginbonus" request after Disconnect relies on this to
		// read its error code.
		Singleton<HTTPRequest2>.I.RequestAPI<T>(api, a => answer = a);
		// Ten seconds of RunUntil; the API path is the failure message.
		Assert.True(UnityHost.RunUntil(() => answer != null, 10f), api);
		return answer;
	}

	/// <summary>The device loses its connection: the game's requests go to a host where nothing answers.</summary>
	static void Disconnect() { Singleton<HTTP>.I.HttpHostType = HTTP_HOST.US_LOCAL; }

	[Fact]
	public void TheFirstLaunchIntroHandsOverToTheTutorialBattle()
	{
		// "--press-start" lets the first-launch intro run on by itself; the checks below wait up
		// to 10 s for the Battle scene.
		Start("Menu_FirstEvent", "--press-start");

		Assert.True(UnityHost.RunUntil(() => Application.loadedLevelName == "Battle", 10f), Run());
		Assert.True(Served("/ajax/user/assetlist"), Run());
		Assert.True(Singleton<DataTransferManager>.I.IsFirstBattle);
	}

	[Fact]
	public void AfterTheTutorialBattleTheNewPlayerChoosesRegistersAndLogsIn()
	{
		// No "--returning", so the device has no cookie and the registration path is taken.
		Start("Menu_Opening");
		// What the tutorial battle's end does.
		Singleton<SceneManager>.I.Load(SceneManager.Scene.UIScene, new SceneSettingModel { NextPanel = SCENE_PANEL_NAME.TALK, TalkNo = 0 });
		Until("Menu_InitialWeaponSelect");
		Play.Press("ButtonNext");
		Play.Press("ButtonOK");
		Play.Press("ButtonYes");
		Until("Menu_InitializeCharaSelect");
		Play.Press("GenderNext");
		Play.Press("FaceNext");
		Play.Press("ButtonCharaOK");
		Play.Press("ButtonYes");
		Until("Menu_Registration");

		// A blank name, unticked terms and an invite code the server does not know are refused.
		Play.Type("KeyboardUserName", "   ");
		// A name of only spaces counts as blank and is refused before any request.
		Play.Press("ButtonRegistration");
		Play.Shown("REG_NAME_ERROR");
		Play.Press("ButtonOK");
		Play.Type("KeyboardUserName", "Alice");
		// Typed in lower case; the served create line expects inviteCode=ABC12, so the game
		// upper-cases the code before sending it.
		Play.Type("KeyboardInviteCode", "abc12");
		Play.Press("ButtonRegistration");
		Play.Press("ButtonOk");
		Play.Shown("REG_AGREEMENT");
		// Served matches a substring, so this proves that no create request of any parameters went
		// out while the terms were unticked.
		Assert.False(Served("/ajax/user/create"), Run());
		Play.Press("ButtonOK");
		Play.Press("Checkbox");
		// Registered before the press that sends the request. The error array is [code, message],
		// and the dialog shows the message followed by the code, as the next line checks.
		Play.Answer("user/create", "{\"error\":[\"13013\",\"no such code\"]}");
		Play.Press("ButtonOk");
		Play.Shown("no such code 13013");
		Play.Press("ButtonOK");

		// A full success answer read from the test output folder, needed for the cookie and the
		// later login.
		Play.Answer("user/create", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/user/create.json")));
		Play.Press("ButtonOk");
		Until("Menu_GooglePlayGamesDialog");
		// The parameters must appear in exactly this order, since Served looks for this whole text
		// inside the log.
		Assert.True(Served("/ajax/user/create name=Alice inviteCode=ABC12 leaderFace=f2 leaderEye=1 initWeapon=2 agreement=1"), Run());
		Assert.True(CookieManager.HasCookie());
		Play.Press("ButtonClose");
		Until("Menu_Home");
		Assert.True(Served("/ajax/user/login"), Run());
	}

	[Fact]
	public void LoginStoresTheSessionCookieAndFillsTheCaches()
	{
		// Read before the login so that the check below can prove the login replaced the stored
		// cookie.
		Start("Menu_Opening", "--returning");
		string cookie = PlayerPrefs.GetString("COOKIE_STORE");
		// Declines the title's account-transfer offer so that ButtonStart is reachable.
		Play.Press("ButtonNo");
		Play.Press("ButtonStart");
		Until("Menu_WebView");

		Assert.True(Served("/ajax/user/login apv=1.0.0"), Run());
		Assert.NotEqual(cookie, PlayerPrefs.GetString("COOKIE_STORE"));
		Assert.StartsWith("slingshotpt=", CookieManager.GetCookie());
		Assert.True(Singleton<LoginManager>.I.Logined);
		var caches = Singleton<LocalCacheManager>.I;
		// These values come from the server's login data and show that each cache was filled by
		// the login answer, not by a later request.
		Assert.Equal("Player", caches.My.GetClone().my.name);
		Assert.Equal(3, caches.UserChara.GetClone().charas.Count);
		Assert.NotNull(caches.Tips.GetClone());
		Assert.Equal("on", caches.UserSettings.GetClone().setting.bgm);
		Assert.Equal(255, caches.TutorialFlag);
		Assert.Equal(Language.JA, caches.Language);
	}

	[Fact]
	public void MaintenanceForcedUpdateAndBanAnswersToTheLoginReachTheirScreens()
	{
		Start("Menu_Opening", "--returning");
		Play.Press("ButtonNo");
		// Each error answer is registered just before the ButtonStart that sends the login.
		Play.Answer("user/login", "{\"error\":[\"1002\",\"maintenance\"]}");
		Play.Press("ButtonStart");
		Play.Shown("ERR_MAINTENANCE");
		Play.Press("ButtonOK");
		// Back at the title, which again offers the account transfer.
		Play.Press("ButtonNo");

		Play.Answer("user/login", "{\"error\":[\"1003\",\"update\"]}");
		Play.Press("ButtonStart");
		Play.Shown("ERR_UPDATE_FORCE");
		// Cleared just before the OK press, so the Contains check proves that the press itself
		// opened the store.
		Native.Calls.Clear();
		Play.Press("ButtonOK");
		Assert.Contains("LaunchMyselfMarket", Native.Calls);
		Play.Press("ButtonNo");

		Play.Answer("user/login", "{\"error\":[\"16003\",\"banned\"]}");
		Play.Press("ButtonStart");
		Until("Menu_BAN");
		// The BAN panel opens without a login being kept.
		Assert.False(Singleton<LoginManager>.I.Logined);
	}

	/// <summary>Runs the start of a returning device that was in a battle when it was closed, until the title opens;
	/// answer changes the server's answers first.</summary>
	void StartWithABattleSave(Action answer)
	{
		// A new folder on each call keeps saves from other tests out. The same path goes to both
		// launches so the second one finds what was written here.
		string data = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));
		Start("Menu_Opening", "--returning", "--data", data);
		// What the quest start and the battle's phase start save.
		SerializeHelper.Serialize(SerializeHelper.CHECK_BATTLE_EXIST_SAVE_DATA, new CheckBattleExistSaveModel("token-1", "101", "", 255));
		SerializeHelper.Serialize(SerializeHelper.BATTLE_SAVE_DATA, new BattleSaveModel { PhaseId = 2, Token = "token-1" });
		// Flushes the two saves to storage before the relaunch reads them.
		PlayerPrefs.Save();
		// Runs after the saves and before the relaunch, so changed answers apply only to the
		// resumed start.
		answer();
		// No Play.Server here: the relaunch talks to the same server, with the answers set above.
		Play.Start("60", "--returning", "--data", data, "--until", "Menu_Opening");
	}

	[Fact]
	public void AnInterruptedBattleResumesAfterLoginWithTheCharactersStillOwned()
	{
		// Character 2 of the saved deck is no longer the player's.
		StartWithABattleSave(() => {
			// Rewrites the owned list entry for character 2 into character 4, so the resumed deck
			// keeps only 1 and 3.
			Play.EditPlayer("chara/list", "{\"charaId\": 2, ", "{\"charaId\": 4, ");
		});

		Assert.True(UnityHost.RunUntil(() => Application.loadedLevelName == "Battle", 20f), Run());
		// The token and quest id are the ones written into the save.
		Assert.True(Served("/ajax/quest/battle token=token-1 questId=101"), Run());
		var transfer = Singleton<DataTransferManager>.I;
		Assert.Equal("token-1", transfer.BattleToken);
		Assert.Equal(new[] { 1, 3 }, transfer.BattleData.deck.Select(c => c.charaId));
	}

	[Fact]
	public void AResumeTheServerRefusesDropsTheSaveAndShowsTheTitle()
	{
		// Code 12009 on the resume request; its message "closed" is the text the dialog must show.
		StartWithABattleSave(() => Play.Answer("quest/battle", "{\"error\":[\"12009\",\"closed\"]}"));
		Play.Shown("closed");
		Play.Press("ButtonOK");

		// Both save keys are gone, so a later launch would not try to resume again.
		Assert.False(PlayerPrefs.HasKey(SerializeHelper.CHECK_BATTLE_EXIST_SAVE_DATA));
		Assert.False(PlayerPrefs.HasKey(SerializeHelper.BATTLE_SAVE_DATA));
		// The title again, which offers the account transfer.
		Play.Shown("ADVANCED_INFO_0003");
	}

	[Fact]
	public void RequestsWithoutParametersAreAnsweredFromTheCacheUntilAnAnswerOrALostConnectionClearsIt()
	{
		Start("Menu_Opening", "--returning");
		Play.Press("ButtonNo");
		Play.Press("ButtonStart");
		Until("Menu_WebView");
		// Set up now, but the next request must not reach the server while the login's cache holds
		// My.
		Play.Answer("user/my", "{\"my\":{\"id\":1,\"name\":\"Renamed\"}}");

		// "Player" comes from the cache, and no request is logged.
		Assert.Equal("Player", Request<UserMyModel>("/user/my").my.name);
		Assert.False(Served("/ajax/user/my"), Run());
		// The clearCache list in an answer empties the named cache ("My"), so the next /user/my
		// goes to the server and gets "Renamed".
		Play.Answer("user/loginbonus", "{\"lap\":0,\"day\":0,\"clearCache\":[\"My\"]}");
		Request<LoginBonusModel>("/user/loginbonus");
		Assert.Equal("Renamed", Request<UserMyModel>("/user/my").my.name);

		// With no host answering, the request fails with ERR_UNKNOWN, and the failure also empties
		// the My cache.
		Disconnect();
		Assert.Equal(ErrorCode.ERR_UNKNOWN, Request<LoginBonusModel>("/user/loginbonus").GetErrorCode());
		Assert.Null(Singleton<LocalCacheManager>.I.My.GetClone());
	}

	[Fact]
	public void ALoginWithoutConnectionShowsTheClientsErrorTextThenTheTitleAgain()
	{
		Start("Menu_Opening", "--returning");
		Play.Press("ButtonNo");
		// Cut off after the title shows but before the login is sent.
		Disconnect();
		Play.Press("ButtonStart");

		// The dialog shows the client's own text keys, as no server message exists.
		Play.Shown("ERR_UNKNOWN ERROR_DIALOG_DESCRIPTION");
		Play.Press("ButtonOK");
		Play.Shown("ADVANCED_INFO_0003", 2);
		Assert.False(Singleton<LoginManager>.I.Logined);
	}

	[Fact]
	public void TheAccountTransferIsSetUpWithAMailAddressPasswordAndSecretQuestion()
	{
		Start("Menu_Opening", "--returning");
		// The title offers the set-up to a player who has not made it.
		Play.Press("ButtonYes");
		Until("Menu_WebView");
		Play.Press("Close");
		Until("Menu_Advanced");
		Play.Press("ButtonOK");
		Play.Press("ButtonMailAccount");
		// An address without a domain is refused on the client, with no request sent.
		Play.Type("InputMail", "player@");
		Play.Shown("ADVANCED_ERROR_MAIL");
		Play.Press("ButtonOK");
		Play.Type("InputMail", "player@example.com");
		Play.Type("InputPassword", "secret1");
		Play.Type("InputPassword2", "secret1");
		Play.Press("InputQuestion");
		// The second question is chosen, which the request sends as secretQuestionType=2.
		Play.Press("ButtonQuestion2");
		Play.Type("InputQuestionAnswer", "Tama");
		Play.Press("ButtonOK");

		Play.Shown("ADVANCED_OK");
		Assert.True(Served("/ajax/register/createslingshotaccount email=player@example.com password=secret1 confirmPassword=secret1 " +
			"secretQuestionType=2 secretQuestionAnswer=Tama"), Run());
		Play.Press("ButtonOK");
		Assert.True(Singleton<UserSettings>.I.IsAdvanced);
		var myExt = Singleton<LocalCacheManager>.I.MyExt.GetClone().myExt;
		Assert.True(myExt.isAdvancedUser);
		// The server answers with the player's whole extension, which the cache keeps.
		Assert.Equal(1000, myExt.gold);
		Assert.Equal("AB12CD", myExt.inviteCode);
	}

	[Fact]
	public void ANewDeviceLogsInToATransferredAccountByMail()
	{
		// A fresh device, with no "--returning" and no cookie.
		Start("Menu_Opening");
		Play.Press("ButtonAdvancedLogin");
		Play.Press("ButtonMailAccount");
		Play.Type("InputMail", "player@example.com");
		Play.Type("InputPassword", "secret1");
		Play.Press("ButtonOK");

		Play.Shown("ADVANCED_AUTH");
		// The device's unique id is sent along with the mail login.
		Assert.True(Served("/ajax/register/authslingshot email=player@example.com password=secret1 uniqueId=standin-device-0001"), Run());
		Play.Press("ButtonOK");
		Until("Menu_Home");
		Assert.True(CookieManager.HasCookie());
		Assert.True(Singleton<UserSettings>.I.IsAdvanced);
	}

	[Fact]
	public void TheDevicesGoogleAccountIsSetUpGivenAPasswordAndLoggedInToFromANewDevice()
	{
		// The presses listed after the panel are handed to Play.Start: they accept the transfer
		// offer and close the web view before Menu_Advanced.
		Start("Menu_Advanced", "--returning", "--press", "ButtonYes", "--press", "Close");
		Play.Press("ButtonOK");
		Play.Press("ButtonGoogleAccount");
		Play.Press("ButtonSelectGoogleAccount");
		Play.Press("SelectItem_1");
		Play.Press("ButtonOK");
		Play.Reply("ADVANCED_OK", "ButtonOK");
		Play.Press("GoogleChangePasswordButton");
		Play.Type("InputPassword", "secret1");
		Play.Type("InputPassword2", "secret1");
		Play.Press("GoogleChangePasswordExecButton");

		Play.Shown("SAFETY_SUB");
		Assert.True(Served("/ajax/register/creategoogleaccount account=player@gmail.com accountKey=standin-google-key-0001"), Run());
		// type=first with an empty current password: this is the first password set for this
		// account.
		Assert.True(Served("/ajax/advanced/setgooglepassword type=first currentPassword= newPassword=secret1 newPasswordConfirm=secret1"), Run());
		// A relaunch without "--returning" acts as a new device logging in to the same Google
		// account, scripted entirely by "--press" arguments.
		Play.Start("60", "--press", "ButtonAdvancedLogin", "--press", "ButtonGoogleAccount", "--press", "ButtonSelectGoogleAccount",
			"--press", "SelectItem_1", "--press", "ButtonOK", "--press", "ButtonOK", "--until", "Menu_Home");
		Assert.True(Served("/ajax/register/authgoogle account=player@gmail.com accountKey=standin-google-key-0001 uniqueId=standin-device-0001"), Run());
		Assert.True(Play.Lines.Last().EndsWith("Menu_Home opened"), Run());
	}

	[Fact]
	public void TheForgottenPasswordFormWritesToTheSupportOnlyWhenComplete()
	{
		Start("Menu_Opening");
		Play.Press("ButtonAdvancedLogin");
		Play.Press("ButtonForget");
		Play.Press("ButtonSelectAccount_F");
		Play.Press("SelectItem_1");
		Play.Type("InputName_F", "Player");
		Play.Type("InputLevel_F", "12");
		Play.Type("InputMail_F", "player");
		Play.Press("ButtonSelectDomain_F");
		Play.Press("SelectItem_1");
		// Refused at first: without the secret question and answer, only the notice is shown.
		Play.Press("ButtonOK");
		// A mail account's form needs the secret question and answer too.
		Play.Shown("FORGET_NOTICE_MSG");
		Play.Press("ButtonOK");
		Play.Press("ButtonSelectQ_F");
		Play.Press("SelectItem_1");
		Play.Type("InputA_F", "Tama");
		Play.Press("ButtonOK");

		// The support mail is opened through Application.OpenURL, whose printed call lands in the
		// Console log.
		string mail = server.ToString();
		Assert.Contains("[Application.OpenURL] mailto:support@help-desk.example?subject=FORGET_MAIL_SUBJECT&body=", mail);
		// The address is put together from the typed name and the domain picked from the list.
		Assert.Contains("player@gmail.com", mail);
		Assert.Contains(" 5.ADVANCED_SECRET_Q\nADVANCED_SECRET_Q1\n", mail);
		Assert.Contains(" 6.ADVANCED_SECRET_A\nTama\n", mail);
	}

	[Fact]
	public void AssetsTheServerListsAreDownloadedWithProgressKeptOnDiskAndFetchedAgainForANewVersion()
	{
		// Its own data folder, reused by the relaunch below so downloaded files and their versions
		// carry over.
		string data = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));
		Play.Server();
		// The login lists an item bundle and has the device clear its asset cache first.
		var login = JsonMapper.ToObject(File.ReadAllText(Path.Combine(GameServer.DataFolder, "user/login.json")));
		// Adds one bundle at version 1 to the login's download list; the answer is registered
		// before the launch that logs in.
		login["downloadAssetList"] = JsonMapper.ToObject("[{\"name\":\"i_100\",\"version\":1}]");
		login["abfcall"] = true;
		Play.Answer("user/login", login.ToJson());
		// The file the device must download, placed under the server's data folder at the asset
		// path; its text "bundle" is checked after loading.
		string bundle = Path.Combine(GameServer.DataFolder, "assets/dev/4.3/item/i_100.android.unity3d");
		Directory.CreateDirectory(Path.GetDirectoryName(bundle));
		File.WriteAllText(bundle, "bundle");
		Play.Start("60", "--returning", "--data", data, "--press", "ButtonNo", "--press-start", "--press", "Close", "--until", "Menu_Home");

		Assert.Contains(Play.Lines, l => l.EndsWith("open  Progress"));
		// Downloads are GET lines, which Served does not cover, so the log is searched directly,
		// including the requested version.
		Assert.True(server.ToString().Contains("GET /assets/dev/4.3/item/i_100.android.unity3d v=1"), Run());
		Assert.True(Singleton<ResourceManager>.I.CheckFileExists("i_100", 1));

		// Started again, the device has it on disk at version 1; version 2 is downloaded anew.
		Play.Start("60", "--returning", "--data", data, "--until", "Menu_Opening");
		// A relaunch with the same data folder still has version 1, so that version is not new.
		Assert.False(Singleton<ResourceManager>.I.IsNewVersion("i_100", 1));
		Dictionary<string, ResourceHolder> loaded = null;
		// Asking for version 2 must download again rather than use the copy on disk.
		Singleton<ResourceManager>.I.Load(new List<LoadCommand> { new LoadCommand("i_100", 2) }, holders => loaded = holders);
		Assert.True(UnityHost.RunUntil(() => loaded != null, 10f), Run());
		Assert.True(server.ToString().Contains("GET /assets/dev/4.3/item/i_100.android.unity3d v=2"), Run());
		Assert.Equal("bundle", ((TextAsset)loaded["i_100"].Resource).text);
		// The stored version key now follows the new download.
		Assert.Equal(2, PlayerPrefs.GetInt("i_100"));
	}
}
