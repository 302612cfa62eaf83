/*
 * Shop purchase response: equipment, achievement, extended user data, present flag.
 */
using System.Collections.Generic;

public class ShopGetModel : BaseModel<ShopGetModel>
{
	public List<EquipmentModel> equipments;
    public AchievementModel achievement;
	public UserMyExtModel myExt;
    public bool isPresent;
}
