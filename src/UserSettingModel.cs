/*
 * Wraps a SettingModel plus password and result fields; one constructor stores the given settings,
 * the other leaves them null.
 */
using System;

/// <summary>
/// User setting model.
/// </summary>
[Serializable]
public class UserSettingModel : BaseModel<UserSettingModel>
{
	public SettingModel setting;
	public bool password;
	public string result;
	
	public UserSettingModel ( SettingModel setting ) {
		this.setting = setting;
	}

	public UserSettingModel () {
	}
}
