/// <summary>
/// Chooses whether poison damage is ABSOLUTE (0) or PERCENT (1).
/// </summary>
public enum POISON_DAMAGE_TYPE
{
	ABSOLUTE,
	PERCENT
}
