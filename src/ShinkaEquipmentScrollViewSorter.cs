/*
 * Adapts the shared equipment sorter to ListItemShinkaEquipment items. Most hooks do nothing or
 * defer to the base class. The CAN_EVOLVE filter uses the CanEvolve predicate assigned from
 * outside, every other filter uses the base equipment filter, and models are read from each item's
 * ListItemShinkaEquipment component.
 */
using UnityEngine;
using System;

public class ShinkaEquipmentScrollViewSorter : EquipmentScrollViewSorter {
	
	/// <summary>
	/// Needs to be assigned before the CAN_EVOLVE filter is applied;
	/// ShinkaEquipmentScrollView.SetEquipments assigns it using progression values.
	/// </summary>
	public Predicate<EquipmentModel> CanEvolve;

	protected override void InitImpl() {}

	protected override void SetupViewsImpl() {}

	protected override void OnSorted() {}

	protected override Message.Common_msg GetFilterTypeText(EQUIPMENT_FILTER_TYPE filterType) {
		return base.GetFilterTypeText(filterType);
	}

	protected override Message.Common_msg GetSortTypeText(EQUIPMENT_SORT_TYPE sortType) {
		return base.GetSortTypeText(sortType);
	}

	protected override bool FilterPredicate(EquipmentModel equipment) {
		if (currentFilterType == EQUIPMENT_FILTER_TYPE.CAN_EVOLVE)
			return CanEvolve(equipment);
		return EquipmentFilterPredicate(equipment);
	}

	protected override int SortComparison(EquipmentModel equipmentA, EquipmentModel equipmentB) {
		return EquipmentsSortComparison(equipmentA, equipmentB);
	}

	protected override EquipmentModel GameObjectConverter(GameObject obj) {
		return obj.GetComponent<ListItemShinkaEquipment>().GetBaseEquipmentInfo();
	}

	protected override bool IsAvailableCombinationImpl() { return base.IsAvailableCombinationImpl(); }

}
