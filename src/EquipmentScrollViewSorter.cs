/*
 * Filters, sorts and labels equipment in a scroll view. Two dictionaries map the sort and filter
 * choices to message keys for their labels. An item passes FilterPredicate only if both the
 * equipment-type filter and the separate gender filter accept it. Sorting puts empty slots first,
 * then orders by the chosen stat in descending order with rarity and level as tie-breakers. After
 * a sort, every list item's text is switched to the active sort type, and
 * IsAvailableCombinationImpl limits which sort types go with which filters.
 */
using UnityEngine;
using System.Collections.Generic;

using Message;

public class EquipmentScrollViewSorter :
	ScrollViewSorterBase<
	EQUIPMENT_FILTER_TYPE,
	EQUIPMENT_SORT_TYPE,
	EquipmentModel
	>
{
	/// <summary>
	/// Sort types without an entry here get Common_msg.BLANK from GetSortTypeText.
	/// </summary>
	protected Dictionary
		<EQUIPMENT_SORT_TYPE, Common_msg>
		m_SortTypeKeyStrings
		= new Dictionary<EQUIPMENT_SORT_TYPE, Common_msg>()
		{
			{
				EQUIPMENT_SORT_TYPE.ATK,
				Common_msg.SORT_KEY_ATTACK
			},
			{
				EQUIPMENT_SORT_TYPE.DEF,
				Common_msg.SORT_KEY_DEFENCE
			},
			{
				EQUIPMENT_SORT_TYPE.HP,
				Common_msg.SORT_KEY_HP
			},
			{
				EQUIPMENT_SORT_TYPE.LEVEL,
				Common_msg.SORT_KEY_LEVEL
			},
			{
				EQUIPMENT_SORT_TYPE.RARITY,
				Common_msg.SORT_KEY_RAIR
			},

			{
				EQUIPMENT_SORT_TYPE.GENDER,
				Common_msg.SORT_KEY_GENDER
			},
		};

	protected Dictionary
		<EQUIPMENT_FILTER_TYPE, Common_msg>
		m_FilterTypeKeyStrings
		= new Dictionary<EQUIPMENT_FILTER_TYPE, Common_msg>()
		{
			{
				EQUIPMENT_FILTER_TYPE.ALL,
				Common_msg.COND_KEY_ALL
			},
			{
				EQUIPMENT_FILTER_TYPE.WEAPON,
				Common_msg.COND_KEY_WEAPON
			},
			{
				EQUIPMENT_FILTER_TYPE.BODY,
				Common_msg.COND_KEY_BODY
			},
			{
				EQUIPMENT_FILTER_TYPE.HEAD,
				Common_msg.COND_KEY_HEAD
			},
			{
				EQUIPMENT_FILTER_TYPE.ACCESSORY,
				Common_msg.COND_KEY_ACCESSARY
			},
			{
				EQUIPMENT_FILTER_TYPE.CAN_EVOLVE,
				Common_msg.COND_KEY_CAN_EVOLVE
			}
		};
	
	/// <summary>
	/// Kept apart from the base class's filter type; its ALL default lets every gender through
	/// until SetGenderFilterType changes it.
	/// </summary>
	GENDER_FILTER_TYPE currentGenderFilterType	= GENDER_FILTER_TYPE.ALL;
	public void SetGenderFilterType(GENDER_FILTER_TYPE genderFilterType)
	{
		currentGenderFilterType	= genderFilterType;	
	}

	protected override void InitImpl() {

	}
	protected override void SetupViewsImpl() {

	}

	protected override void OnSorted() {
		// Excluded items are switched too, so they already show the right value if a later filter
		// brings them back.
		foreach ( GameObject go in scrollView.Helper.Items ) {
			ListItemEquipment lie	= go.GetComponent<ListItemEquipment>();
			lie.SwitchText( currentSortType );
		}
		foreach ( GameObject go in scrollView.Helper.ExcludedItems ) {
			ListItemEquipment lie	= go.GetComponent<ListItemEquipment>();
			lie.SwitchText( currentSortType );
		}
	}

	protected override Common_msg GetFilterTypeText(EQUIPMENT_FILTER_TYPE filterType) {
		if ( m_FilterTypeKeyStrings.ContainsKey(filterType) == false )
			return Common_msg.BLANK;

		return m_FilterTypeKeyStrings[filterType];
	}

	protected override Common_msg GetSortTypeText(EQUIPMENT_SORT_TYPE sortType) {
		if ( m_SortTypeKeyStrings.ContainsKey(sortType) == false )
			return Common_msg.BLANK;

		return m_SortTypeKeyStrings[sortType];
	}

	protected override bool FilterPredicate(EquipmentModel equipment) {
		return EquipmentFilterPredicate(equipment) &&
			GenderFilterPredicate(equipment)
			;
	}
	
	protected bool EquipmentFilterPredicate(EquipmentModel equipment)
	{
		bool result	= false;
		
		// A filter type with no case here leaves result false and rejects every item.
		switch (currentFilterType) {
		case EQUIPMENT_FILTER_TYPE.ALL:
			result	= true;
			break;
		case EQUIPMENT_FILTER_TYPE.WEAPON:
			result	= equipment.GetEquipmentType () == EQUIPMENT_TYPE.WEAPON;
			break;
		case EQUIPMENT_FILTER_TYPE.HEAD:
			result	= equipment.GetEquipmentType () == EQUIPMENT_TYPE.HEAD;
			break;
		case EQUIPMENT_FILTER_TYPE.BODY:
			result	= equipment.GetEquipmentType () == EQUIPMENT_TYPE.BODY;
			break;
		case EQUIPMENT_FILTER_TYPE.ACCESSORY:
			result	= equipment.GetEquipmentType () == EQUIPMENT_TYPE.ACCESSORY;
			break;
		}

		return result;
	}
	
	protected bool GenderFilterPredicate(EquipmentModel equipment)
	{
		bool result	= false;
		
		switch (currentGenderFilterType) {
		case GENDER_FILTER_TYPE.ALL:
			result	= true;
			break;
		case GENDER_FILTER_TYPE.MALE:
		case GENDER_FILTER_TYPE.FEMALE:
			// Compares the stored gender number to the enum's numeric value, so MALE and FEMALE
			// must have the same numbers as equipment.gender.
			result	= equipment.gender == (int)currentGenderFilterType;
			break;
		}
		
		return result;
	}

	protected override int SortComparison(EquipmentModel equipmentA, EquipmentModel equipmentB) {
		return EquipmentsSortComparison(equipmentA, equipmentB);
	}
	protected int EquipmentsSortComparison(EquipmentModel equipmentA, EquipmentModel equipmentB) {
		if ( equipmentA == null && equipmentB == null ) return 0;

		// Null entries and entries whose equipmentId is -1 count as empty slots: two empties are
		// equal, and an empty one sorts before a real one.
		if ( ( equipmentA == null || equipmentA.equipmentId == -1 ) &&
		     ( equipmentB == null || equipmentB.equipmentId == -1 ) ) {
			return 0;
		}
		if ( equipmentA == null || equipmentA.equipmentId == -1 ) {
			return -1;
		}
		if ( equipmentB == null || equipmentB.equipmentId == -1 ) {
			return 1;
		}

		// Negating the difference gives descending order: level 10 against 7 yields -3, so the
		// higher level comes first.
		int levelCompare	= -(equipmentA.level - equipmentB.level);
		int rarityCompare	= -(equipmentA.rarity - equipmentB.rarity);
		int result	= 0;
		// Default tie-breaks are rarity, then level.
		int compare2	= rarityCompare;
		int compare3	= levelCompare;

		switch (currentSortType) {
		case EQUIPMENT_SORT_TYPE.ATK:
			// ATK 120 against 100 gives -20, so the stronger item sorts first; on a tie, rarity
			// and then level decide.
			result = -(equipmentA.atk - equipmentB.atk);
			break;
		case EQUIPMENT_SORT_TYPE.DEF:
			result = -(equipmentA.def - equipmentB.def);
			break;
		case EQUIPMENT_SORT_TYPE.HP:
			result = -(equipmentA.hp - equipmentB.hp);
			break;
		case EQUIPMENT_SORT_TYPE.LEVEL:
			// Sorting by level breaks ties by rarity only.
			result = levelCompare;
			compare2 = rarityCompare;
			compare3 = 0;
			break;
		case EQUIPMENT_SORT_TYPE.PRICE:
			result = -(equipmentA.price - equipmentB.price);
			break;
		case EQUIPMENT_SORT_TYPE.RARITY:
			// Sorting by rarity breaks ties by level only.
			result = rarityCompare;
			compare2 = levelCompare;
			compare3 = 0;
			break;
		case EQUIPMENT_SORT_TYPE.GENDER:
			result = -(equipmentA.gender - equipmentB.gender);
			break;
		default :
			// An unknown sort type orders by id ascending with no tie-breaks.
			return equipmentA.id - equipmentB.id;
		}

		if ( result != 0 ) {
			return result;
		}

		if ( compare2 != 0 ) {
			return compare2;
		}

		return compare3;
	}

	protected override EquipmentModel GameObjectConverter(GameObject obj) {
		// Each row object is expected to carry a ListItemEquipment whose equipment is what the
		// sort and filter see.
		return obj.GetComponent<ListItemEquipment>().equipment;
	}

	protected override bool IsAvailableCombinationImpl () {
		// ATK pairs only with the WEAPON filter, DEF only with BODY, HP with HEAD or ACCESSORY,
		// and GENDER with any filter but WEAPON; other sort types work with every filter.
		switch ( currentSortType ) {
		case EQUIPMENT_SORT_TYPE.ATK:
			if ( currentFilterType == EQUIPMENT_FILTER_TYPE.WEAPON ) 
			{ return true; }
			return false;
		case EQUIPMENT_SORT_TYPE.DEF:
			if ( currentFilterType == EQUIPMENT_FILTER_TYPE.BODY ) 
			{ return true; }
			return false;
		case EQUIPMENT_SORT_TYPE.HP:
			if ( currentFilterType == EQUIPMENT_FILTER_TYPE.HEAD || currentFilterType == EQUIPMENT_FILTER_TYPE.ACCESSORY )
			{ return true; }
			return false;
		case EQUIPMENT_SORT_TYPE.GENDER :
			if ( currentFilterType != EQUIPMENT_FILTER_TYPE.WEAPON )
			{ return true; }
			return false;
		}
		return true;
	}
}
