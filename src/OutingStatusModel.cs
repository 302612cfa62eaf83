/*
 * Outing status per monster, plus how much time one gold shortens.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class OutingStatusModel : BaseModel<OutingStatusModel>	// お出かけ状態
{
	public List<OutingMonsterModel> monsters;
    public int shorteningTimePerGold;
}

[Serializable]
public class OutingMonsterModel
{
	public int id;
	public string name;
	public string model;
	public int modelVersion;
	public string message;
	public string status;
	public int arriveTime;
	public int leaveTime;

	/// <summary>
	/// Compares the upper-cased status text with each OutingStatus member name in declaration order
	/// and returns the first match, e.g. "ready" matches READY. No match falls back to READY; a
	/// null status throws at ToUpper.
	/// </summary>
	public OutingStatus GetStatus()
	{
		foreach (OutingStatus status in Enum.GetValues(typeof(OutingStatus)))
		{
			if (this.status.ToUpper() == status.ToString())
			{
				return status;
			}
		}
		return OutingStatus.READY;
	}
}
