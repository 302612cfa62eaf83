/*
 * Serializable model that adds nothing beyond what BaseModel gives it.
 */
using System;

[Serializable]
public class EquipmentReduceModel : BaseModel<EquipmentReduceModel>
{
	public EquipmentReduceModel ()
	{
	}
}
