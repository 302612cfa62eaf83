/// <summary>
/// FOCUS aliases DAMAGE at 0, so RECOVER takes the value 1.
/// </summary>
public enum SKILL_EFFECT_TYPE
{
	DAMAGE,
	FOCUS = DAMAGE,
	RECOVER
}
