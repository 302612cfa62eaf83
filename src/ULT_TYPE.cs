/*
 * NONE is set to -1, so BLADE starts at 0 and MAGIC ends at 15.
 */
using UnityEngine;

public enum ULT_TYPE
{
	NONE = -1,
	BLADE,
	HAMMER,
	LANCE,
	ROD,
	GLOVE,
	FRIEND_ATK_BUF,
	FRIEND_DEF_BUF,
	FRIEND_ATB_BUF,
	ENEMY_ATK_BUF,
	ENEMY_DEF_BUF,
	ENEMY_ATB_BUF,
	BUMPER,
	HEALING,
	POISON,
	SHELD,
	MAGIC
}
