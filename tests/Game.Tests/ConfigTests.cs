/*
 * Drives the config screen through Play's helpers against the test server. Each test starts the
 * server with Play.Server and sets any canned answers with Play.Answer or Play.EditPlayer. It then
 * walks to the screen with Config and taps objects by name. Finally it checks the request lines
 * printed after Play.Record, together with what the screen and the managers show. Settings is the
 * answer template whose %bgm mark each test fills in. Shows reads a switch row, while Type and
 * Safety bundle the keyboard steps and the opening of the password dialog.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static Play;

// The config screen (from the home header's "other" button): the switches saved on the server, the safety password,
// the cache deletion and the serial codes.
public class ConfigTests
{
	/// <summary>
	/// %bgm becomes "on" or "off" per test; Safety also rewrites the safety switch to "off" for the
	/// answers that must show the lock off.
	/// </summary>
	const string Settings = "{\"setting\": {\"bgm\": \"%bgm\", \"sound\": \"on\", \"stopper\": \"off\", \"safety\": \"on\", \"autorotation\": \"on\"}}";

	/// <summary>A returning player at the config screen (after Play.Server and the answers).</summary>
	static void Config()
	{
		Home();
		Press("MenuOpenButton");
		Press("OtherButton");
		// Until waits for the menu to open, so the presses that follow find its buttons.
		Until(Play.IsOpen<Menu_Config>);
	}

	static bool Shows(string setting, bool on)
	{
		var row = GUIManager.GetMenu<Menu_Config>().transform.Find("ConfigSwitches/" + setting);
		// Both state objects are checked, so a row showing both or neither counts as showing no
		// state.
		return row.Find("ActiveOn").gameObject.activeSelf == on && row.Find("ActiveOff").gameObject.activeSelf == !on;
	}

	[Fact]
	public void TurningTheMusicOffSavesItAndSilencesTheMusic()
	{
		Play.Server();
		// Only the replace call answers with bgm off, so the switch still shows on before the
		// press and can show off only after the answer comes back.
		Play.Answer("usersetting/replace", Settings.Replace("%bgm", "off"));
		Config();
		// Recording starts after the screen is open, so Printed holds only what the press sends.
		Play.Record();
		Assert.True(Shows("ButtonBgm", true));

		Press("ButtonBgm/DeactiveOff");

		Until(() => Shows("ButtonBgm", false));
		Assert.Contains("/ajax/usersetting/replace", Play.Printed());
		Assert.Contains("bgm=off", Play.Printed());
		Assert.False(Sounds.I.BGMEnabled);
		string bgm = null;
		// The local cache must hold the new value as well as the screen; the callback copies it
		// out.
		LocalCacheManager.I.UserSettings.get(s => bgm = s.setting.bgm, null);
		Assert.Equal("off", bgm);
	}

	[Fact]
	public void ASwitchTheServerRefusesStaysAsItWas()
	{
		Play.Server();
		// Every replace call fails with a "busy" error, which the client must show and roll back
		// from.
		Play.Answer("usersetting/replace", "{\"error\": [\"1001\", \"busy\"]}");
		Config();

		Press("ButtonBgm/DeactiveOff");

		// The error dialog is closed first; then the switch, the menu's own copy of the setting
		// and the music must all still be on.
		Reply("busy", "ButtonOK");
		Assert.True(Shows("ButtonBgm", true));
		Assert.Equal("on", Play.Field<UserSettingModel>(GUIManager.GetMenu<Menu_Config>(), "m_UserSettings").setting.bgm);
		Assert.True(Sounds.I.BGMEnabled);
	}

	/// <summary>Taps a password field and types text on the keyboard that opens.</summary>
	static void Type(string field, string text)
	{
		Press(field);
		// TypeOnKeyboard has to report success, and half a second lets the field take the text
		// before the next tap.
		Assert.True(UnityHost.TypeOnKeyboard(text));
		UnityHost.RunFor(0.5f);
	}

	/// <summary>At the config screen with the safety lock off, its switch pressed: the password dialog is open.</summary>
	static void Safety()
	{
		Play.Server();
		// The lock starts off here, so DeactiveOn turns it on; only the password call answers with
		// safety on.
		Play.Answer("usersetting/my", Settings.Replace("%bgm", "on").Replace("\"safety\": \"on\"", "\"safety\": \"off\""));
		Play.Answer("usersetting/replace", Settings.Replace("%bgm", "on").Replace("\"safety\": \"on\"", "\"safety\": \"off\""));
		Play.Answer("usersetting/replacepassword", Settings.Replace("%bgm", "on"));
		Config();
		Play.Record();
		Press("ButtonSafety/DeactiveOn");
		Until(Play.IsOpen<Menu_ConfigPasswordDialog>);
	}

	[Fact]
	public void TheSafetyLockGoesOnWithANewPassword()
	{
		Safety();

		Type("KeyboardNewPassword", "ab12");
		Type("KeyboardNewConfirmPassword", "ab12");
		Press("ButtonSend");
		Reply("SAFETY_ON", "ButtonOK");

		// nowpassword is empty because no password was set while the lock was off.
		Assert.Contains("/ajax/usersetting/replacepassword status=on nowpassword= newpassword=ab12 confirmpassword=ab12", Play.Printed());
		Assert.True(Shows("ButtonSafety", true));
		Assert.False(Play.IsOpen<Menu_ConfigPasswordDialog>());
	}

	[Fact]
	public void APasswordThatIsNotFourLettersOrDigitsIsNotSent()
	{
		Safety();

		// Three characters break the four-character rule, so the client refuses before sending and
		// the recorded lines hold no replacepassword call.
		Type("KeyboardNewPassword", "ab1");
		Type("KeyboardNewConfirmPassword", "ab1");
		Press("ButtonSend");

		Until(() => Play.DialogText() == "SAFETY_ERROR_PASSWORD_0003", 5f);
		Assert.DoesNotContain("replacepassword", Play.Printed());
	}

	[Fact]
	public void ARegisteredPlayerChangesTheTransferPasswordAndTheSecretQuestion()
	{
		Play.Server();
		// EditPlayer adds the advanced-user fields in front of "gold" in the user/myext answer,
		// which makes ButtonAdvance lead to the password and question forms.
		Play.EditPlayer("user/myext", "{\"gold\"", "{\"isAdvancedUser\": true, \"advancedUserMail\": \"player@example.com\", \"gold\"");
		Config();

		Press("ButtonAdvance");
		Press("ChangePasswordButton");
		Type("InputCurrentPassword", "secret1");
		Type("InputPassword", "secret2");
		Type("InputPassword2", "secret2");
		Press("MailChangePasswordButton");
		Reply("SAFETY_SUB", "ButtonOK");
		Press("ChangeSecretButton");
		Press("InputQuestion");
		// The third question button is what turns up as secretQuestionType=3 in the request
		// checked below.
		Press("ButtonQuestion3");
		Type("InputQuestionAnswer", "Mike");
		Press("MailChangeSecretButton");

		Until(() => Play.DialogText() == "SAFETY_SUB", 5f);
		Assert.Contains("/ajax/advanced/changepassword currentPassword=secret1 newPassword=secret2 newPasswordConfirm=secret2", Play.Printed());
		Assert.Contains("/ajax/advanced/changesecretquestion secretQuestionType=3 secretQuestionAnswer=Mike", Play.Printed());
	}

	[Fact]
	public void DeletingTheCacheEmptiesTheImageAndShaderFolders()
	{
		Play.Server();
		Config();
		// Both the image cache and the shader folder under persistentDataPath are filled before
		// the deletion.
		string images = ImageCache.CACHE_PATH, shader = Application.persistentDataPath + "/shader";
		foreach (var dir in new[] { images, shader }) {
			// The file sits in a nested folder, and the test expects the whole folder gone rather
			// than emptied.
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			File.WriteAllText(Path.Combine(dir, "sub", "cached.png"), "x");
		}

		Press("ButtonCache/Button");
		Reply("CONFIG_CACHE_YN", "ButtonYes");

		Until(() => Play.DialogText() == "CONFIG_CACHE_COMPLETE", 5f);
		Assert.False(Directory.Exists(images));
		Assert.False(Directory.Exists(shader));
	}

	[Fact]
	public void ASerialCodeIsEnteredForTheChosenCampaign()
	{
		Play.Server();
		// One campaign with id 7; SelectItem_1 picks it, so the request must carry id=7.
		Play.Answer("serial/list", "{\"serials\": [{\"id\": 7, \"name\": \"Spring\", \"endDate\": 2000000000}]}");
		// An answer with an empty list is what the client shows as the present notice.
		Play.Answer("serial/input", "{\"serials\": []}");
		Config();
		Play.Record();

		Press("ButtonSerial");
		Press("ButtonSelection");
		Press("SelectItem_1");
		Until(() => Play.DialogText().StartsWith("SERIAL"), 5f);
		Press("KeyboardInput");
		Assert.True(UnityHost.TypeOnKeyboard("SPRING2"));
		Press("ButtonYesEx");

		Until(() => Play.DialogText() == "SERIAL_CODE_SUCCESSNOTICE_PRESENT", 5f);
		Assert.Contains("/ajax/serial/input id=7 code=SPRING2", Play.Printed());
	}

	[Fact]
	public void AnEmptySerialCodeIsNotSent()
	{
		Play.Server();
		Play.Answer("serial/list", "{\"serials\": [{\"id\": 7, \"name\": \"Spring\", \"endDate\": 2000000000}]}");
		Config();
		Play.Record();

		Press("ButtonSerial");
		Press("ButtonSelection");
		Press("SelectItem_1");
		// Nothing was typed, so the client must refuse the empty code before any serial/input
		// call.
		Press("ButtonYesEx");

		Until(() => Play.DialogText() == "ERR_SERIAL_EMPTY_CODE", 5f);
		Assert.DoesNotContain("serial/input", Play.Printed());
	}
}
