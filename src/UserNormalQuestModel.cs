using System;
using System.Collections.Generic;

[Serializable]
public class UserNormalQuestModel : BaseModel<UserNormalQuestModel>
{
	/// <summary>
	/// ダンジョンリスト
	/// </summary>
	public List<NormalDungeonModel> dungeons;
	/// <summary>
	/// 全てのダンジョンセレクトをクリアした時に配られる報酬のタイプ
	/// 0：なし 1:装備 2:ソウル
	/// </summary>
	public int rewardItemType;
	/// <summary>
	/// 全てのダンジョンセレクトをクリアした時に配られる報酬のパラメータ
	/// 仕組みはガチャレシピ　rewardItemTypeによって中身が変わる
	/// </summary>
	public string rewardItemAttributes;
	/// <summary>
	/// 全てのダンジョンセレクトをクリアした時に変化するクエスト名
	/// rewardItemTypeが0のときはnull
	/// </summary>
	public string questName;

}

/// <summary>
/// 通常クエスト用ダンジョン管理モデル
/// </summary>
[Serializable]
public class NormalDungeonModel
{
	/// <summary>
	/// One dungeon on the normal quest map, with its balloons and clear recipe.
	/// </summary>
	public int id;
	public string name;
	public List<QuestBalloonModel> balloons;
	// レシピ
	public RecipeModel recipe;
}

/// <summary>
/// 通常クエスト用クエスト案内場所モデル
/// </summary>
[Serializable]
public class QuestBalloonModel
{
	public int id;
	public string name;
	/// <summary>
	/// マップ座標
	/// </summary>
	public int x;
	public int y;
	public int charaId;
	public string msg;
	/// <summary>
	/// Quests reached from this balloon on the map.
	/// </summary>
	public List<QuestDataModel> quests;
}

/// <summary>
/// クエスト管理モデル
/// </summary>
[Serializable]
public class QuestDataModel
{
	public int id;
	public string name;
	/// <summary>
	/// 必要行動数
	/// </summary>
	public int requiredAction;
	/// <summary>
	/// 作戦数
	/// </summary>
	public int phaseCount;
	public string desc;
	/// <summary>
	/// ユーザごとのクリア状態
	/// 0:未クリア 1:一度クリアしている 2:クリア済み
	/// </summary>
	public int userStatus;
	/// <summary>
	/// Version is a string here, not an int as in other models.
	/// </summary>
	public string version;
	public bool enableFlag;
	public int difficulty;
}
