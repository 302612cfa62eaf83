using UnityEngine;


	/// <summary>
	/// サウンドに関係するパラメーターのまとめ
	/// </summary>
	public class SEParameter : ScriptableObject {

/// <summary>
/// SE_PARAMのルートpath
/// </summary>
public const string ROOT_PATH = "Assets/Brarovik/Resources/SE/Battle";

/// <summary>
/// Prefix under Resources; every clip name below is loaded relative to it.
/// </summary>
public const string RESOURCE_BASE_PATH = "SE/Battle";


///////ここから下は/SE/BattleのSE名と1：1対応//////////

/// <summary>
/// 戦闘配置完了
/// </summary>
public string Battle_PhaseAdvance;

/// <summary>
/// 戦闘終了
/// </summary>
public string Battle_PhaseVictory;

/// <summary>
/// クエスト勝利
/// </summary>
public string Battle_QuestVictory;

/// <summary>
/// クエスト敗北
/// </summary>
public string Battle_QuestDefeat;

public string Common_Collide;

public string Player_Activated;

public string Player_Exchanged;

public string Player_Dead;

/// <summary>
/// ゴムを引っ張る音
/// </summary>
public string Player_RubberPull;

/// <summary>
/// ゴム解放
/// </summary>
public string Player_RubberRelease;

/// <summary>
/// 剣攻撃
/// </summary>
public string Player_AttackCut;

/// <summary>
/// 槍攻撃
/// </summary>
public string Player_AttackLance;

/// <summary>
/// ハンマー攻撃
/// </summary>
public string Player_AttackHummer;

/// <summary>
/// ナックル攻撃
/// </summary>
public string Player_AttackNuckle;

public string Player_AttackRod;

/// <summary>
/// コイン獲得
/// </summary>
public string Player_GetCoin;

/// <summary>
/// アイテム（回復含む）獲得
/// </summary>
public string Player_GetItem;

/// <summary>
/// コインドロップ
/// </summary>
public string Player_DropCoin;

public string Player_DropTreasureBox;

public string Player_DropMaterial;

/// <summary>
/// スキルゲージMAX
/// </summary>
public string Player_SkillPointMax;

public string Player_BladeSlingExplosion;

/// <summary>
/// 反発
/// </summary>
public string Player_Rebound;

public string Player_SkillStart;

public string Slime_Idle;

public string Slime_Damage;

public string Slime_Die;

public string Slime_Attack;

public string Bull_Idle;

public string Bull_Damage;

public string Bull_Die;

public string Bull_Attack;

public string Bull_Hit;

public string Golem_Die;

public string Golem_Damage;

public string Golem_StoneAttackWait;

public string Golem_StoneAttack;

public string Golem_Destroy;

public string Mushroom_Idle;

public string Mushroom_Damage;

public string Mushroom_Die;

public string Mushroom_SmallMushroomAttack;

public string Frog_Idle;

public string Frog_Damage;

public string Frog_Die;

public string Frog_Eat;

public string MiniDragon_Idle;

public string MiniDragon_Damage;

public string MiniDragon_Die;

public string MiniDragon_Breath;

public string MiniDragon_TailAttack;

public string Plant_Idle;

public string Plant_Damage;

public string Plant_Die;

public string Plant_Eat;

public string Dragon_Idle;

public string Dragon_Damage;

public string Dragon_Die;

public string Dragon_LargeBreathPhase1;

public string Dragon_LargeBreathPhase2;

public string UndeadKnight_Destroy;

/// <summary>
/// スキルMAX
/// </summary>
public string Skill_Gauge_Max;

public string Skill_Phenix_Fly;

public string Skill_Phenix_Hit;

public string Skill_Hand_Hit;

/// <summary>
/// スキル起動
/// </summary>
public string Skill_Lightningcross;

/// <summary>
/// スキル起動
/// </summary>
public string Skill_Icicle_edge;

/// <summary>
/// スキル起動
/// </summary>
public string Skill_Tornado;

/// <summary>
/// スキル起動
/// </summary>
public string Skill_Dragon;

/// <summary>
/// スキル起動
/// </summary>
public string SKill_Lightning;

/// <summary>
/// スキル起動
/// </summary>
public string Skill_Claw;


/// <summary>
/// スキル起動
/// </summary>
public string  Skill_Burst;

/// <summary>
/// スキル起動
/// </summary>
public string Skill_BombExpose;

/// <summary>
/// スキル起動
/// </summary>
public string Skill_Cure;

/// <summary>
/// スキル起動
/// </summary>
public string Skill_3Way;

/// <summary>
/// スキル起動
/// </summary>
public string Skill_Shuriken;

/// <summary>
/// スキル起動
/// </summary>
public string Skill_Metor;

public string AllSkill_Cutin;

public string Combo_Link;

public string Result_Levelup;

public string Result_GaugeIncreasing;

public string Enemy_Erase;

public string Coin_to_UI_1;

public string Coin_to_UI_2;

public string Coin_to_UI_3;

public string Coin_to_UI_4;

public string Coin_to_UI_5;

public string Result_PopItemIcon;

public string Result_OpenTreasureBox;

public string Emote;

/// <summary>
/// Loads only the player clips listed here. Each path is added to Sounds.ClipDict, so calling Init
/// twice throws on the duplicate key.
/// </summary>
public void Init() {
	_Cache(Player_Activated);
	_Cache(Player_Exchanged);
	_Cache(Player_Dead);
	_Cache(Player_RubberPull);
	_Cache(Player_RubberRelease);
	_Cache(Player_AttackCut);
	_Cache(Player_AttackNuckle);
}

/// <summary>
/// AudioClipを取得するメソッド
/// </summary>
/// <param name="path">SE名で使用するAudioClipのファイルパス</param>
void _Cache(string path) {
	// AudioClipをセット
	var clips = Resources.Load(path) as AudioClip;
	// Dictionary.Add throws on a duplicate key. If the load fails, the clip stored here is null.
	Sounds.ClipDict.Add(path, clips);
}


	/// <summary>
	/// AudioClipを取得するメソッド
	/// </summary>
	/// <param name="path">SE名で使用するAudioClipのファイルパス</param>
	public static AudioClip GetClip ( string path ) {

		// The cache key is the combined path, so GetClip and SoundLoader share the same entries in
		// Sounds.ClipDict.
		string combinedPath = AssetPathUtils.CombinePaths( RESOURCE_BASE_PATH, path );
		AudioClip clip = Sounds.GetClip( combinedPath );

		// On a cache miss, loads the clip from Resources and caches it. A clip that could not be
		// loaded is cached as null, so the next call finds null again and loads it again.
		if ( clip == null ) {
			clip = Resources.Load( combinedPath ) as AudioClip;
			Sounds.ClipDict[ combinedPath ] = clip;
		}

		return clip;
	}

}
