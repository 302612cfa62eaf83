/// <summary>
/// Icon indexes 0 to 6 for ATK through PRICE, while NONE sits apart at 99.
/// </summary>
public enum StatusIconIndex
{
	ATK,
	DEF,
	HP,
	LEVEL,
	COST,
	SKILL,
	PRICE,
	NONE = 99
}
