/// <summary>
/// Motion types: five weapon kinds valued 0 to 4, then COMMON1 and COMMON2.
/// </summary>
public enum UI_MOTION_TYPE
{
	BLADE,
	HAMMER,
	LANCE,
	ROD,
	GROVE,
	COMMON1,
	COMMON2
}
