/*
 * Serializable user records for friend lists. QuestFriendModel is one user with level, follow
 * status, points, last login and a CharaModel. StrangerModel holds the same fields without
 * lastLoginAt or atendLimit. QuestFriendRewardModel describes one reward item.
 */
using System;

/// <summary>
/// ユーザー一人分のデータ
/// </summary>
[Serializable]
public class QuestFriendModel {
	public int id;
	public string name;
	public int lv;
	public string appeal;
	public int followStatus;
	//ユーザーを召集する必要ポイント数
	public int atendLimit;
	
	// サポートプレイヤー機能の上限値。
	public int point;

	public int lastLoginAt;
	public CharaModel chara;
}

/// <summary>
/// フレンドの候補
/// </summary>
[Serializable]
public class StrangerModel {
	public int id;
	public string name;
	public int lv;
	public int followStatus;
	public int point;
	public string appeal;
	public CharaModel chara;
}

/// <summary>
/// フレンドリスト開放報酬アイテムモデル
/// </summary>
[Serializable]
public class QuestFriendRewardModel
{
	// アイテムID
	public int rewardItemId;
	// アイテムタイプ
	public int rewardItemType;
	// アイテム数
	public int rewardItemCount;
	// アイテム属性（JSON文字列）
	public string rewardItemAttributes;
	// アイテム受け取り順序（画面に表示される順番ではない）
	public int rewardItemOrder;
}
