using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ドロップアイテムの管理。倒された敵の位置にコイン、宝箱、素材を落とし、少し見せてから画面の
/// カウンターへ加える。落ちたものが残っている間は DropItemLocker がロックされる。
/// </summary>
public class DropItemManager : Singleton<DropItemManager>
{
	/// <summary>
	/// Seconds a dropped item lies on the floor before it is collected.
	/// </summary>
	private const float COLLECT_DELAY = 1.0f;

	private Locker m_DropItemLocker = new Locker();

	public Locker DropItemLocker {
		get { return m_DropItemLocker; }
	}

	protected override void Initialize()
	{
	}

	/// <summary>
	/// Forgets the drops of an earlier battle.
	/// </summary>
	public void Init()
	{
		StopAllCoroutines();
		m_DropItemLocker = new Locker();
	}

	/// <summary>
	/// Loads the drop effects the phases can give, so the first drop does not wait for a load.
	/// </summary>
	public void LoadDropEffects(List<PhaseData> phases)
	{
		var em = Singleton<EffectManager>.I;
		foreach (var phase in phases) {
			if (phase.Money > 0) {
				em.LoadEffect(em.EffectParam.Coin_Drop);
			}
			if (phase.Equipment != null) {
				em.LoadEffect(GetBoxEffectPath((RARITY_TYPE)phase.Equipment.rarity));
			}
			if (phase.Items != null) {
				foreach (var item in phase.Items) {
					em.LoadEffect(GetMaterialEffectPath((MATERIAL_TYPE)item.material));
				}
			}
		}
	}

	public void DropCoin(int coin, Vector3 position)
	{
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_DropCoin);
		StartCoroutine(Drop(Singleton<EffectManager>.I.EffectParam.Coin_Drop, position, DropItemEffect.DropItemType.Coin,
			menu => menu.MoneyCount += coin));
	}

	public void DropBox(RARITY_TYPE rarity, Vector3 position)
	{
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_DropTreasureBox);
		StartCoroutine(Drop(GetBoxEffectPath(rarity), position, DropItemEffect.DropItemType.Box,
			menu => menu.itemCount++));
	}

	public void DropMaterial(MATERIAL_TYPE material, int count, Vector3 position)
	{
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_DropMaterial);
		StartCoroutine(Drop(GetMaterialEffectPath(material), position, DropItemEffect.DropItemType.Material,
			menu => menu.materialCount += count));
	}

	IEnumerator Drop(string effectPath, Vector3 position, DropItemEffect.DropItemType type, Action<Menu_FaceInGame> collect)
	{
		var key = new object();
		var locker = m_DropItemLocker;
		locker.Lock(key);

		var effect = Singleton<EffectManager>.I.CreateEffect(effectPath, position);
		yield return new WaitForSeconds(COLLECT_DELAY);
		if (effect) {
			Singleton<EffectManager>.I.DestroyEffect(effect);
		}

		var menu = GUIManager.GetMenu<Menu_FaceInGame>();
		collect(menu);
		menu.PlayDropItemCollectedAnim(type);
		locker.Unlock(key);
	}

	/// <summary>
	/// The box of each rarity is the base path followed by the rarity's name, e.g. "..._S".
	/// </summary>
	string GetBoxEffectPath(RARITY_TYPE rarity)
	{
		return Singleton<EffectManager>.I.EffectParam.TreasureBox_Drop_BasePath + rarity;
	}

	string GetMaterialEffectPath(MATERIAL_TYPE material)
	{
		var param = Singleton<EffectManager>.I.EffectParam;
		switch (material) {
		case MATERIAL_TYPE.WOOD:
			return param.Wood_Drop;
		case MATERIAL_TYPE.BONE:
			return param.Bone_Drop;
		case MATERIAL_TYPE.IRON:
			return param.Metal_Drop;
		case MATERIAL_TYPE.CRYSTAL:
			return param.Stone_Drop;
		case MATERIAL_TYPE.DARKSTONE:
			return param.DarkStone_Drop;
		case MATERIAL_TYPE.INGOT:
			return param.Ingot_Drop;
		case MATERIAL_TYPE.ORB:
			return param.Orb_Drop;
		}
		return null;
	}
}
