/*
 * Quest completion response: current user totals, gold gained, drop rewards, event reward text,
 * story asset info, experience list, partner data, follow option, panel, tutorial flag,
 * achievements and face id.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class QuestResultModel : BaseModel<QuestResultModel>
{
	// クエスト完了時の処理を担当
	public MyModel my;			// 今持っている数量
	public int getGold;				// 今回取得したゴールド
	public ResultRewardModel reward;
	public EventRewardModel eventReward;
	public int story;
	public int storyAssetVersion;
	public List<int> exps;
	/// <summary>
	/// Raw type code and attribute text in the same shape the RewardModel (int, string) constructor
	/// takes.
	/// </summary>
	public int rewardItemType;
	public string rewardItemAttributes;
	public MyModel partner;
	public bool canFollow;
	public int dispPanel;
	public int tutorialFlag;
    public List<AchievementModel> achievements;

	// 顔ID
	public int faceId;

}

/// <summary>
/// Rewards dropped in the quest: experience, equipment, money, items, piece, recipe.
/// </summary>
[Serializable]
public class ResultRewardModel
{
	public int experience;
	public List<EquipmentModel> equipments;
	public int money;
    public List<ItemModel> items;
	public int dropPieceNo;	// 0なら何もドロップしない　1以上が実際のPieceNo
	public RecipeModel recipe; // 武器錬成
}

[Serializable]
public class EventRewardModel
{
	public string title;
	public string message;
}
