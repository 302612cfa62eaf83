using System;

/// <summary>
/// Carries an over-limit flag, a summed deposit and extended player data.
/// </summary>
[Serializable]
public class DebugDepositGoldModel : BaseModel<DebugDepositGoldModel>
{
	public bool overLimit;

	public int sumDepositYen;

	public MyExtModel myExt;
}
