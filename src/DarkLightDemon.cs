/*
 * Monster subclass whose Status returns the base status cast to the demon's own status type.
 */
using UnityEngine;

public class DarkLightDemon : Monster
{
	public Logic_DarkLightDemon_Status Status
	{
		get { return (Logic_DarkLightDemon_Status)base.Status; }
	}
}
