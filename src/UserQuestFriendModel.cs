using System;
using System.Collections.Generic;

/// <summary>
/// User quest friend model.
/// </summary>
[Serializable]
public class UserQuestFriendModel : BaseModel<UserQuestFriendModel>
{
	/// <summary>
	/// ユーザーのフレンドリスト
	/// </summary>
	public List<QuestFriendModel> friends;

	/// <summary>
	/// ユーザーがフレンドにしてもいいと思っているユーザーのリスト
	/// </summary>
	public List<QuestFriendModel> strangers;

	/// <summary>
	/// フレンドリスト開放報酬アイテム
	/// </summary>
	public QuestFriendRewardModel reward;
}
