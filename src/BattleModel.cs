using System;
using System.Collections.Generic;

/// <summary>
/// バトルデータ
/// </summary>
[Serializable]
public class BattleModel
{
    /// <summary>
    /// Fields stay public so Unity serializes them; each name is its data key, so renaming one
    /// breaks loading of existing stage data.
    /// </summary>
    public string dungeonName;
    public string questName;

    public List<BattleDataModel> battle;

    // JSON用
    public float version;
    public List<EnemyModel> enemyModels;
}

/// <summary>
/// クエスト情報
/// </summary>
[Serializable]
public class BattleDataModel
{
    public int  phaseId = 0;        // フェイズID
    public int  mainEnemy = 0;      // 大型敵出現ID
    public int layoutNo = 0;        // レイアウトID				
    public int level = 0;           // レベル
    public int no = 0;              // #番号
    public int phaseType = 0;       // フェイズタイプ
    public string advice;		// 攻略アドバイス

    public PhaseRewardModel reward;

    public bool tutorial = false;   // チュートリアルクエストならtrue
    public bool enemyFirstAttack = false;   // 敵側が先攻ならtrue
}
