/*
 * Gacha menu response: banner, ads, available gacha types, mannequin equipment and extended user
 * data. Two helpers each pick one gacha type out of list by a fixed id, so they depend on list
 * having been filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class GachaType
{
    public int id;
    public string name;
    public string type;
    public string priceType;
    public int priceValue;
    public bool bonus;
}

[Serializable]
public class GachaListModel : BaseModel<GachaListModel>
{
	public string abc;
	public BannerModel banner;
    public List<GachaAdModel> ad;
    public List<GachaType> list;
    public List<EquipmentModel> mannequinModels;
    public MyExtModel myExt;


    /// <summary>
    /// Returns the first entry whose id is 1, or null when none matches; a null list throws because
    /// Where needs a source.
    /// </summary>
    public GachaType GetGemGachaInfo()
	{
        return list.Where(c => c.id == 1).FirstOrDefault();
	}

    /// <summary>
    /// Same lookup with id 2; duplicates beyond the first are ignored.
    /// </summary>
    public GachaType GetMateGachaInfo()
    {
        return list.Where(c => c.id == 2).FirstOrDefault();
    }
}

[Serializable]
public class GachaAdModel
{
	public string type;
	public string message;
	public AdEquipmentModel weapon;
	public AdEquipmentModel head;
	public AdEquipmentModel body;
	public AdEquipmentModel accessory;
}

[Serializable]
public class AdEquipmentModel
{
	public string name;
	public string model;
	public int modelVersion;
	public int cost;
	public int material;
	public List<SkillModel> skills;
	public int atk;	
	public int def;	
	public int hp;
}
