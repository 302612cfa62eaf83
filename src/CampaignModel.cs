using System;

/// <summary>
/// クエスト情報(キャンペーン)
/// </summary>
[Serializable]
public class CampaignModel
{
    /// <summary>
    /// Field names are the serialized keys; renaming one breaks existing campaign data.
    /// </summary>
    public int dungeonId = 0;   // 対象ダンジョンID
    public string target;       // クエストID
    public int value = 0;       // 倍率
    public int startDate = 0;   // 開始日時
    public int endDate = 0;     // 終了日時
    public string msg;          // キャンペーン文言
}
