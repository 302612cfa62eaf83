/*
 * Equipment-typed list item creator that adds nothing to its generic base.
 */
using UnityEngine;

using Message;

public class EquipmentScrollViewListItemCreator : ScrollViewListItemCreatorBase<EquipmentModel> {

}
