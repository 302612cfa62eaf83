/// <summary>
/// Grades spaced by 10 from C = 10 up to MAX = 70, and NONE aliases UNKNOWN at 0.
/// </summary>
public enum RARITY_TYPE
{
	UNKNOWN = 0,
	NONE = UNKNOWN,
	C = 10,
	B = 20,
	A = 30,
	S = 40,
	SS = 50,
	LE = 60,
	MAX = 70
}
