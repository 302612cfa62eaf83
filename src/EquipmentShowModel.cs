/*
 * Serializable model that wraps a single EquipmentModel in its detail field.
 */
using System;

[Serializable]
public class EquipmentShowModel : BaseModel<EquipmentShowModel>
{
	public EquipmentModel detail;
}
