/// <summary>
/// Undead knight values: normal and dead-state HP, a variation number defaulting to 1, and a
/// recovery turn count.
/// </summary>
public class UndeadKnightParameter : MonsterParameter
{
	public int NormalHP;
	public int DeadHP;
	
	public int variationNo = 1;
	
	public int ReqRecoverTurnNum = 2;
}
