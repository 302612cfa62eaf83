/*
 * Outing start response: monster message and arrival time.
 */
using System;

[Serializable]
public class OutingGoModel : BaseModel<OutingGoModel>
{
	public string monsterMessage;
	public int arriveTime;
}
