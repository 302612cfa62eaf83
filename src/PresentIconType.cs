/*
 * Icon kinds for presents, numbered 0 to 3 with COMMON first.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public enum PresentIconType
{
	COMMON,
	GEM,
	COIN,
	MATE
}
