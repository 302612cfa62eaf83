/// <summary>
/// Panel names numbered 0 to 4, with NON as the zero default.
/// </summary>
public enum SCENE_PANEL_NAME
{
	NON,
	QUEST,
	TALK,
	HOME,
	COOP
}
