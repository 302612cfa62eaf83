/*
 * Turns a reward given as a type code and attribute string into a typed reward. GEM, COIN and MATE
 * keep one parsed amount; EQUIP and ITEM parse a comma-separated record into nested EquipReward or
 * ItemReward objects. The type is fixed at construction, and each accessor logs an error when read
 * for a different type. The nested records convert their parsed fields into EquipmentModel and
 * ItemModel.
 */
using System;

public class RewardModel
{
	/// <summary>
	/// ERROR is the field default; MAX follows ITEM and so equals 6.
	/// </summary>
	public enum TYPE
	{
		ERROR = -1,
		GEM = 1,
		COIN = 2,
		MATE = 3,
		EQUIP = 4,
        ITEM = 5,
		MAX,
	}
	
	private int m_Gem;
	private int m_Coin;
	private int m_Mate;

	private EquipReward m_Equip;
	private ItemReward m_Item;

	/// <summary>
	/// Only the constructors set this; there is no public setter.
	/// </summary>
	private TYPE m_Type = TYPE.ERROR;

	/// <summary>
	/// Parameterless constructor builds a MATE reward of 100.
	/// </summary>
	public RewardModel()
	{
		m_Type = TYPE.MATE;
		m_Mate = 100;
	}

	/// <summary>
	/// Casts the int straight to TYPE. A code with no case, e.g. 0 or 7, leaves every amount 0 and
	/// both records null while Type still reports the cast value.
	/// </summary>
	public RewardModel (int reward_type,    string reward_item_attr)
	{
		m_Type = (TYPE) reward_type;
		switch( m_Type )
		{
		case TYPE.GEM:
			// TryParse never throws: "250" gives 250, while bad or null text leaves 0.
			int.TryParse( reward_item_attr, out m_Gem );
			break;
		case TYPE.COIN:
			int.TryParse( reward_item_attr, out m_Coin );
			break;
		case TYPE.MATE:
			int.TryParse( reward_item_attr, out m_Mate );
			break;
		case TYPE.EQUIP:
			// The attribute string is split inside EquipReward, so null text throws there.
			m_Equip = new EquipReward( reward_item_attr );
			break;
		case TYPE.ITEM:
			m_Item = new ItemReward( reward_item_attr );
			break;
		}
	}


    public TYPE Type
    {
        get
        {
            return this.m_Type;
        }
    }


    public int Gem
    {
        get
        {
            // A mismatch only logs; the stored value, 0 for other types, is still returned.
            if (this.m_Type != TYPE.GEM)
            {
                Debug.LogError("Error Type MissMatch");
            }
            return this.m_Gem;
        }
    }


    public int Coin
    {
        get
        {
            if (this.m_Type != TYPE.COIN)
            {
                Debug.LogError("Error Type MissMatch");
            }
            return this.m_Coin;
        }
    }

    public int Mate
    {
        get
        {
            if (this.m_Type != TYPE.MATE)
            {
                Debug.LogError("Error Type MissMatch");
            }
            return this.m_Mate;
        }
    }


    public EquipReward Equip
    {
        get
        {
            // Unlike the amount getters, a mismatch returns null, so callers should check Type
            // first.
            if (this.m_Type != TYPE.EQUIP)
            {
                Debug.LogError("Error Type MissMatch");
                return null;
            }
            return this.m_Equip;
        }
    }


    public ItemReward Item
    {
        get
        {
            if (this.m_Type != TYPE.ITEM)
            {
                Debug.LogError("Error Type MissMatch");
                return null;
            }
            return this.m_Item;
        }
    }



    public class EquipReward
    {
        /// <summary>
        /// Record order: name, material, rarity, model, count, gender.
        /// </summary>
        private const int MAX_ELEENTS_NUM = 6;

        private string m_Name;
        private MATERIAL_TYPE m_Material;
        private RARITY_TYPE m_Rarity;
        private int m_Num;
		private GENDER	m_Gender;

		/// <summary>
		/// Kept as the model name when parsing stops early.
		/// </summary>
		private string m_Model = "w_b_1009_01";

        public EquipReward(string attr)
        {
            string[] attributes = attr.Split(',');

            // Fewer than six parts logs and returns, leaving name null, count 0, enums at zero and
            // the default model; extra parts are ignored.
            if (attributes.Length < MAX_ELEENTS_NUM)
            {
                Debug.LogError("Equip Reward Attributes Error");
                return;
            }
            m_Name = attributes[0];
            // int.Parse throws on non-numeric text. E.g. "a,1,2,m,3,0" gives name a, material 1,
            // rarity 2, model m, count 3, gender 0.
            m_Material = (MATERIAL_TYPE)int.Parse(attributes[1]);
            m_Rarity = (RARITY_TYPE)int.Parse(attributes[2]);
            m_Model = attributes[3];
            m_Num = int.Parse(attributes[4]);
			m_Gender = (GENDER)( int.Parse( attributes[ 5 ] ) );
        }

        public string Name
        {
            get { return m_Name; }
        }

        public MATERIAL_TYPE Material
        {
            get { return m_Material; }
        }

        public RARITY_TYPE Rarity
        {
            get { return m_Rarity; }
        }

        public string Model
        {
            get { return m_Model; }
        }

        public int Num
        {
            get { return m_Num; }
        }
		
		public GENDER Gender
		{
			get { return m_Gender; }
		}

        /// <summary>
        /// Copies name, material, rarity, gender and model; Num is not carried over.
        /// </summary>
        public EquipmentModel ToEquipmentModel()
        {
            return new EquipmentModel
            {
                name = m_Name,
                material = (int)m_Material,
                rarity = (int)m_Rarity,
				gender = (int)m_Gender,
                model = m_Model
            };
        }
    }

    public class ItemReward
    {
        /// <summary>
        /// Record order: name, material, rarity, model, count; no gender.
        /// </summary>
        private const int MAX_ELEENTS_NUM = 5;

        private string m_Name;
        private MATERIAL_TYPE m_Material;
        private RARITY_TYPE m_Rarity;
        private int m_Num;
        private string m_Model = "i_w_10";

        public ItemReward(string attr)
        {
            string[] attributes = attr.Split(',');

            // Fewer than five parts logs and returns with name null, count 0 and the default
            // model.
            if (attributes.Length < MAX_ELEENTS_NUM)
            {
                Debug.LogError("Item Reward Attributes Error");
                return;
            }
            m_Name = attributes[0];
            m_Material = (MATERIAL_TYPE)int.Parse(attributes[1]);
            m_Rarity = (RARITY_TYPE)int.Parse(attributes[2]);
            m_Model = attributes[3];
            m_Num = int.Parse(attributes[4]);
        }

        public string Name
        {
            get { return m_Name; }
        }

        public MATERIAL_TYPE Material
        {
            get { return m_Material; }
        }

        public RARITY_TYPE Rarity
        {
            get { return m_Rarity; }
        }

        public string Model
        {
            get { return m_Model; }
        }

        public int Num
        {
            get { return m_Num; }
        }

        /// <summary>
        /// Copies name, material, rarity and model; count keeps ItemModel's initial 1 rather than
        /// Num.
        /// </summary>
        public ItemModel ToItemModel()
        {
            return new ItemModel { 
                name = m_Name, 
                material = (int)m_Material, 
                rarity = (int)m_Rarity, 
                model = this.Model 
            };
        }
    }
}
