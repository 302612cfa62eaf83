/*
 * Extends the character status so a monster's death also spawns the current battle phase's
 * rewards: coins, an equipment box chosen by rarity, and materials.
 */
#pragma warning disable 168
using UnityEngine;
using System.Linq;


public class Logic_Monster_Status : Logic_Character_Status
{
	public Monster Owner
	{
		get
		{
			return (Monster)base.Owner;
		}
	}

	protected virtual bool AutoDropItems
	{
		get
		{
			return true;
		}
	}

	public override void Init(CharacterParameter parameter) {
		base.Init(parameter);
	}

	protected override void Die()
	{
		// base.Die sets HP to 0 first, so the HP check that follows always passes and
		// AutoDropItems alone decides. Subclasses can return false there to skip drops on death.
		base.Die();
		
		// HP消失した場合、ドロップアイテム計算処理
		if (AutoDropItems && HP <= 0) {
			DropItems();
		}
	}

	protected void DropItems(bool ignore_equip = false)
	{
		PhaseData phaseData = Singleton<BattleManager>.I.BattleData.Phases [Singleton<BattleManager>.I.CurrentPhaseId];

		var rewardMoney = phaseData.CalcRewardMoney(Owner);
		var rewardItems = phaseData.CalcRewardItem(Owner);
		var rewardEquipment = phaseData.GetRewardEquipment(Owner);

		if (rewardMoney > 0) {
			Singleton<DropItemManager>.I.DropCoin(rewardMoney, transform.position);
		}

		// ignore_equip skips only the equipment box; coins and materials still drop.
		if (!ignore_equip && rewardEquipment != null) {
			// A rarity at or beyond MAX, or equal to NONE, is logged and drops no box.
			if (rewardEquipment.rarity >= (int)RARITY_TYPE.MAX || rewardEquipment.rarity == (int)RARITY_TYPE.NONE) {
				Debug.LogWarning("********** Unknown Rarity Equipment:" + rewardEquipment.id + " **********\nRarity:" + rewardEquipment.rarity);
			} else {
				Singleton<DropItemManager>.I.DropBox((RARITY_TYPE)rewardEquipment.rarity, transform.position);
			}
		}

		if (rewardItems != null && rewardItems.Any()) {
			foreach (var rewardItem in rewardItems) {
				Singleton<DropItemManager>.I.DropMaterial((MATERIAL_TYPE)rewardItem.material, rewardItem.count, transform.position);
			}
		}
	}
	
	private void OnCompleteCoinSlide(GameObject target)
	{
		Destroy(target);
	}
}
