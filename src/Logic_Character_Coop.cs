/*
 * Character logic component whose Init does nothing.
 */
using UnityEngine;

public class Logic_Character_Coop : Logic_Character_Base
{
	public override void Init (CharacterParameter parameter)
	{
		
	}
}
