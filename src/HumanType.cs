/*
 * Serializable list of human enemy avatar variants. Each variant is keyed by character type and id
 * and names its weapon, body and head resources. Its four localized names are indexed by language.
 */
using System.Collections.Generic;
using UnityEngine;

public class HumanType : DataClassBase
{
	[SerializeField]
	private List<Avatar> avatarList = new List<Avatar>();

	public List<Avatar> AvatarList
	{
		get { return this.avatarList; }
	}

	[System.Serializable]
	public class Avatar
	{
		public CHARA_TYPE charaType;
		public int id;
		public string weaponName;
		public string bodyName;
		public string headName;
		public string[] name = new string[4];	// for LokUI
	}
}
