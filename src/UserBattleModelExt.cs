/*
 * Serializable data classes for battle rewards, map environment and enemies, nested through fields
 * such as PhaseRewardModel.equipment and EnvironmentModel.mapSphere. Only SphereModel has
 * behavior: ToSphere turns its four floats into a Sphere centered at (x, y, z) with radius r.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 報酬の装備情報（バトルとロビーマッチの終了時に利用する）
/// </summary>
[Serializable]
public class PhaseRewardModel {
	public int money;
	public int experience;
	public int moneyBag;
	public RewardEquipmentModel equipment;
	public List<ItemModel> items;
}

[Serializable]
public class RewardEquipmentModel {
	public int id;
	public string model;
	public int rarity;
	/// <summary>
	/// A new RewardEquipmentModel has count 1 until it is assigned.
	/// </summary>
	public int count = 1;
}

[Serializable]
public class EnvironmentModel {
	#region Backgroundのマップの作成が楽に変更になったのでバージョン管理しなくてもよくなった
	/**
	 * 指定した背景マップを返してくれます。
	 * 変化する要素数はmapに入ってる
	 */
	public int map;
	public int mapVariation;
	
	//v1 backgroundパスとサーバー側で持っているパス配列を生成して返してくれる
	//v2 背景でないマップを追加。
	public int version;
	#endregion

	#region 変更前の処理
	/**
	 * マップの球体情報
	 */
	public SphereModel mapSphere;
	#endregion
}

[Serializable]
public class SphereModel {
	public float r;
	public float x;
	public float y;
	public float z;

	public Sphere ToSphere() {
		// For x=1, y=2, z=3, r=0.5 this gives a sphere centered at (1, 2, 3) with radius 0.5.
		return new Sphere(new Vector3(x, y, z), r);
	}
}

[Serializable]
public class EnemyModel {
	/**
	 * 敵を識別するID
	 */
	public int id;
	/**
	 * 敵を表示するためのモデル。atobと同様のバンドル管理を行う。
	 */
	public string model;
	/**
	 * 敵のモデルバージョン
	 */
	public int modelVersion;
}

/**
 * 人型の敵専用モデル。
 * これはすぐに廃止予定なので共通化は行わない。
 */
[Serializable]
public class HumanEnemyModel {
	/**
	 * 体力
	 */
	public int hp;
	
	/**
	 * 名前
	 */
	public string name;
	
	/**
	 * 敵キャラのアバター
	 */
	public AvatarModel avatar;
	
	/**
	 * 敵キャラの武器構成
	 */
	public SynergyModel synergy;
	public WeaponModel weapon;
	public HeadModel head;
	public BodyModel body;
	
	/**
	 * 敵キャラのスキル構成
	 */
	public List<SkillModel> skill;

	/**
	 * 敵の種類
	 * NORMAL:通常
	 * BOSS:ボス
	 * LARGE_BOSS:大ボス
	 */
	public String enemyType;
	
	/**
	 * 敵報酬
	 */
	public HumanRewardModel reward;
}

/**
 * 敵報酬モデル
 */
[Serializable]
public class HumanRewardModel {
	/**
	 * お金。現在公称50G以下であるが、GWLには100以上で書かれているので注意。
	 * とはいえ現状では50Gとしてかかわらず計算されているレガシーパスを考えると
	 * 多分モンスターと人間で処理が異なるので、そのまま使うときには注意が必要かもしれない。
	 */
	public int money;
	
	/**
	 * どんなに書いても装備ガチャを引かせた時だけ落ちるアイテムの個数。
	 */
	public int item;
}

/// <summary>
/// Unlike HumanEnemyModel, a monster carries its stats in a nested MonsterParameterModel. Its
/// reward is a MonsterRewardModel, which has moneyBag where the human reward has item.
/// </summary>
[Serializable]
public class MonsterEnemyModel {
	/**
	 * 名前
	 */
	public string name;

	/**
	 * 敵のモデル
	 */
	public string model;
	
	/** 
	 * 所属種別
	 */
	public string enemyType;
	
	/**
	 * 敵報酬
	 */
	public MonsterRewardModel reward;

	/**
	 * 敵のパラメータ
	 */
	public MonsterParameterModel parameter;
}

/**
 * モンスター用のパラメータ
 * GWLより転記
 * 
 * 名前、説明、経験値、モデルファイル、所属種別を変更した際は、
 * 特記がない限りはパラメータファイルのバージョンを変更しないでください。
 */
[Serializable]
public class MonsterParameterModel {
	/** 
	 * 体力 
	 */
	public int hp;

	/**
	 * 攻撃力
	 */
	public int atk;

	/**
	 * 防御力
	 */
	public int def;

	/**
	 * 移動力
	 */
	public int move;

	/**
	 * 俊敏性
	 */
	public int rapidity;
}

/**
 * 敵報酬モデル
 */
[Serializable]
public class MonsterRewardModel {
	/**
	 * お金。現在公称50G以下であるが、GWLには100以上で書かれているので注意。
	 * とはいえ現状では50Gとしてかかわらず計算されているレガシーパスを考えると
	 * 多分モンスターと人間で処理が異なるので、そのまま使うときには注意が必要かもしれない。
	 */
	public int money;

	/**
	 * 特定条件(期間限定イベント等)時のボーナス獲得額。
	 */
	public int moneyBag;
}
