using System;
using System.Collections.Generic;

[Serializable]
public class UserSpecialQuestModel : BaseModel<UserSpecialQuestModel>
{
	/// <summary>
	/// イベント解放済みのときのみ存在する
	/// </summary>
	public List<SpecialDungeonModel> dungeons;
	/// <summary>
	/// イベント未開放の場合にのみ存在する
	/// </summary>
	public string msg;
}

/// <summary>
/// 通常クエスト用ダンジョン管理モデル
/// </summary>
[Serializable]
public class SpecialDungeonModel
{
	public int id;
	public string name;
	/// <summary>
	/// Each entry is only present after the event is unlocked.
	/// </summary>
	public int difficulty;
	/// <summary>
	/// マップ座標
	/// </summary>
	public int x;
	public int y;
	public List<QuestDataModel> quests;
	/// <summary>
	/// 今はマップ場所にボタンを配置しない前提なので存在しない
	/// </summary>
	public string texture;
	/// <summary>
	/// ダンジョン内の一枚絵
	/// </summary>
	public string msg;
}
