using System;
using System.Collections.Generic;

[Serializable]
public class UserBattleModel : BaseModel<UserBattleModel>
{
	/// <summary>
	/// 戦闘で使われるキャラ一覧
	/// </summary>
	public List<CharaModel> deck;

	/// <summary>
	/// 戦闘の情報
	/// </summary>
	public BattleModel battle;
	/// <summary>
	/// 環境
	/// </summary>
	public EnvironmentModel environment;

	/// <summary>
	/// パラメーター定義ファイルパス
	/// </summary>
	public string parameterIndexPath;

	/// <summary>
	/// パラメーター定義ファイルバージョン
	/// </summary>
	public int parameterIndexVersion;

	/// <summary>
	/// パラメーター定義ファイルチェックサム
	/// </summary>
	public string parameterIndexCK;

	/// <summary>
	/// チュートリアルフラグ
	/// </summary>
	public int tutorialFlag;

	/**
	 * 実績
	 */
	public AchievementModel achievement;

	/// <summary>
	/// Plain int flag from the server; 0 means no pre-talk event.
	/// </summary>
	public int pretalkevent;

	/**
	 * ファンファーレのバージョン
	 */
	public int pretalkeventVersion;
}
