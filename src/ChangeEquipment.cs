/*
 * Serializable model carrying a list of characters and a tutorial flag.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ChangeEquipment : BaseModel<ChangeEquipment>
{
	public List<CharaModel> charas;

	public int tutorialFlag;
}
