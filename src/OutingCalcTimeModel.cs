/*
 * Outing time response holding the expected outing end time.
 */
using System;

[Serializable]
public class OutingCalcTimeModel : BaseModel<OutingCalcTimeModel>
{
	public int time;	// お出かけ終了予定時刻
}
