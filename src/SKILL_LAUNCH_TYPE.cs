/// <summary>
/// Launch kinds CONTINUOUS, CHARGE_WAIT and CHARGE_BONUS, valued 0, 1 and 2.
/// </summary>
public enum SKILL_LAUNCH_TYPE
{
	CONTINUOUS,
	CHARGE_WAIT,
	CHARGE_BONUS
}
