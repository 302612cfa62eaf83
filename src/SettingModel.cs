/*
 * Serializable user settings, each stored as a string; autorotation starts as "on".
 */
using System;

/// <summary>
/// ユーザー設定モデル
/// </summary>
[Serializable]
public class SettingModel
{
	public string bgm;
	public string sound;
	public string stopper;
	public string safety;
	public string autorotation = "on";
}
