/// <summary>
/// States numbered 0 to 4, with NONE as the default and CANCEL last.
/// </summary>
public enum RUBBER_STATE
{
	NONE,
	PULL,
	UPDATE,
	RELEASE,
	CANCEL
}
