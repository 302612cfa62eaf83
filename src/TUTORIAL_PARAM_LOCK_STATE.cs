/*
 * Lock states: UNLOCKED is 0, LOCKED is 1 and KEEP_LOCKED is 2.
 */
using UnityEngine;

public enum TUTORIAL_PARAM_LOCK_STATE
{
	UNLOCKED,
	LOCKED,
	KEEP_LOCKED
}
