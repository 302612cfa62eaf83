/*
 * Gacha draw response: equipment won plus achievement progress.
 */
using System.Collections.Generic;

public class GachaDrawModel : BaseModel<GachaDrawModel>
{
	public List<EquipmentModel> equipments; // 当選した武器
    public AchievementModel achievement;    // アチーブメント進捗
}
