/*
 * One test loads a scene holding only LocalizationManager and GameString on a Japanese device and
 * reads messages by enum and by key. The other runs DecodeString and then InsertNewLineAuto with
 * no scene loaded.
 */
using Message;
using UnityEngine;
using Xunit;

public class StringTests
{
	[Fact]
	public void AMessageIsTheRowOfItsEnumInTheTableOfTheDeviceLanguage()
	{
		UnityHost.Reset();
		UnityHost.SystemLanguage = SystemLanguage.Japanese;
		UnityHost.RegisterScene("UIScene", () => {
			Scenes.Add<LocalizationManager>(Scenes.Obj("LocalizationManager"));
			Scenes.Add<GameString>(Scenes.Obj("GameString"));
		});
		UnityHost.LoadFirstScene("UIScene");

		// The tables in src/Resources/Message hold each message's enum name as its text.
		Assert.Equal("BUTTON_OK", GameString.GetString(Common_msg.BUTTON_OK));
		Assert.Equal("ITEM_PRICE_FORMAT", GameString.GetString("ITEM_PRICE_FORMAT"));
		Assert.Equal("CANCEL", GameString.GetString(Ingame_msg.CANCEL));
		Assert.Equal(new[] { "ERR_REGISTER_BANNED_USER", "ERR_REGISTER_BANNED_USER" }, GameString.GetString(error_msg.ERR_REGISTER_BANNED_USER));
		// An unknown key gives an empty string, not null.
		Assert.Equal("", GameString.GetString("NO_SUCH_MESSAGE"));
	}

	[Fact]
	public void DecodedTextBreaksAfterTheGivenCountOfVisibleCharactersNotCountingRichTextTags()
	{
		// As Menu_EquipmentDetail shows an equipment's description.
		string text = GameString.InsertNewLineAuto(GameString.DecodeString("ab<CM>c<BR><color=red>defg</color>h¥ni"), 3);

		// DecodeString turns <CM> into a comma and <BR> and ¥n into breaks; counting only visible
		// characters, "ab," and "def" each fill three, while "c" and "gh" end at existing breaks
		// first.
		Assert.Equal("ab,\nc\n<color=red>def\ng</color>h\ni", text);
	}
}
