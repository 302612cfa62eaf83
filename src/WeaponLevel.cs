/*
 * Weapon levels Low, Middle and High, valued 0, 1 and 2.
 */
using System.Runtime.CompilerServices;

public enum WeaponLevel
{
	Low,
	Middle,
	High
}
