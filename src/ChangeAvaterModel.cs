/*
 * Serializable model on BaseModel that carries a single character.
 */
using System;

[Serializable]
public class ChangeAvaterModel : BaseModel<ChangeAvaterModel>
{
	public CharaModel chara;
}
