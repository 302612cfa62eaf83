/// <summary>
/// Skill modes for a player, valued 0 to 2, with NONE as the zero default.
/// </summary>
public enum PLAYER_SKILL_MODE
{
	NONE,
	SLING_SKILL,
	ALL_SLING_SKILL
}
