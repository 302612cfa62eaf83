/*
 * Each flag is a distinct bit of a uint, so QUEST | EQUIP gives 6.
 */
using UnityEngine;

public enum TUTORIAL_FLAG : uint
{
	NONE = 0u,
	REGISTER = 1u,
	QUEST = 2u,
	EQUIP = 4u,
	QUEST2 = 8u,
	COMPO = 16u,
	GACHA = 32u,
	MULTI = 64u,
	EQUIP2 = 128u
}
