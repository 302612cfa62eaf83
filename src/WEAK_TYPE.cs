/*
 * Bit flags that combine, so CUT | THRUST is 5, and NONE is 0.
 */
using System;

[Flags]
public enum WEAK_TYPE
{
	NONE = 0,
	CUT = 1,
	BLOW = 2,
	THRUST = 4,
	MAGIC = 8
}
