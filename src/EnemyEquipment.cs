/*
 * Serializable enemy equipment entry with short field names, read through read-only properties: a
 * variation number, an enemy type, and a name and version for each of weapon, head and body.
 */
using System;

[Serializable]
public class EnemyEquipment
{
	public int vn;

	public int et;

	public string w;

	public int wv;

	public string h;

	public int hv;

	public string b;

	public int bv;

	public int VariationNo
	{
		get
		{
			return this.vn;
		}
	}

	public int EnemyType
	{
		get
		{
			return this.et;
		}
	}

	public string WeaponName
	{
		get
		{
			return this.w;
		}
	}

	public int WeaponVersion
	{
		get
		{
			return this.wv;
		}
	}

	public string HeadName
	{
		get
		{
			return this.h;
		}
	}

	public int HeadVersion
	{
		get
		{
			return this.hv;
		}
	}

	public string BodyName
	{
		get
		{
			return this.b;
		}
	}

	public int BodyVersion
	{
		get
		{
			return this.bv;
		}
	}
}
