/*
 * Evolution response: user data, evolved equipment, character, overFlag, mannequin equipment,
 * achievement.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EvolveModel : BaseModel<EvolveModel>
{
	public MyModel my;
	public EquipmentModel evolve;
	public CharaModel chara;
	public bool overFlag;
    public List<EquipmentModel> mannequinModels;
    public AchievementModel achievement;
}
