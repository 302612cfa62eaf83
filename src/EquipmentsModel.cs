/*
 * Holds a list of equipment together with a list of synergy rates. It supports removal by id and a
 * count of the items that are not plain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class EquipmentsModel : BaseModel<EquipmentsModel>
{
	public List<EquipmentModel> equipments;
	public List<int> synergyRate;

	public EquipmentsModel ()
	{
	}

	public EquipmentsModel (List<EquipmentModel> equipments, List<int> synergyRate)
	{
		this.equipments = equipments;
		this.synergyRate = synergyRate;
	}

	/// <summary>
	/// Removes only the first equipment whose id matches; if no id matches, the list is left
	/// unchanged.
	/// </summary>
	public override void Remove (int id)
	{
		var equipment = equipments.Where (c => c.id == id).FirstOrDefault ();
		if (equipment != null) {
			equipments.Remove (equipment);
		}
	}

	/// <summary>
	/// Counts the items whose IsPlain check fails, so plain slot models are excluded from the
	/// total.
	/// </summary>
	public int WithoutPlainCount() {
		return equipments.FindAll (_ => !_.IsPlain ()).Count ();
	}
}
