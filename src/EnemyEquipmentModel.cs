/*
 * Wraps a serializable list of enemy equipment entries on BaseModel.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EnemyEquipmentModel : BaseModel<EnemyEquipmentModel>
{
	public List<EnemyEquipment> enemyEquipmentList;
}
