/// <summary>
/// Extension that reports whether the player has an enabled AllSlingSkillState component.
/// </summary>
public static class AllSlingSkillHelper
{
	public static bool IsAllSlingSkillActive(this Player player)
	{
		AllSlingSkillState state = player.ComponentCache.GetComponent<AllSlingSkillState>(false);
		return (bool)state && state.enabled;
	}
}
