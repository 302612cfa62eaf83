/// <summary>
/// Level grades A through F, valued 0 to 5.
/// </summary>
public enum ULT_LEVEL
{
	A,
	B,
	C,
	D,
	E,
	F
}
