/// <summary>
/// Talk actions numbered 0 to 6, where MAX_NUM equals the six entries before it.
/// </summary>
public enum TALK_CHARACTER_ACT
{
	NONE,
	FADE_IN,
	FADE_OUT,
	FLASH,
	BLACK_MASK_START,
	BLACK_MASK_END,
	MAX_NUM
}
