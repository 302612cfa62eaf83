/*
 * Serializable model listing multiplayer dungeons, each with an id, name, texture string and its
 * QuestDataModel quests.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserMultiQuestModel : BaseModel<UserMultiQuestModel>
{
	// ダンジョンリスト
	public List<MultiDungeonModel> dungeons;
}

/// <summary>
/// マルチ用ダンジョン管理モデル
/// </summary>
[Serializable]
public class MultiDungeonModel
 {
	public int id;
	public string name;
	public List<QuestDataModel> quests;
	public string texture;
}
