/*
 * Serializable record of one battle: its token, the user models from before the battle, dungeon
 * and quest names, the phase list, and the map and light map choices, which index fixed path
 * tables. Each PhaseData holds one phase's reward pool and, on request, splits it across killed
 * monsters by reading the live enemy list and the party from the BattleManager singleton. The
 * reward methods keep running totals inside the PhaseData instance, so a second fight with the
 * same instance starts from the amounts already paid.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class BattleData
{
    [SerializeField]
    private string m_BattleToken;
    public string BattleToken
    {
        get { return m_BattleToken; }
        set { m_BattleToken = value; }
    }
    
    [SerializeField]
    private UserMyModel m_PrevMyModel;
    public UserMyModel PrevMyModel
    {
        get { return m_PrevMyModel; }
        set { m_PrevMyModel = value; }
    }
    
    [SerializeField]
    private UserMyExtModel m_PrevMyExt;
    public UserMyExtModel PrevMyExt
    {
        get { return m_PrevMyExt; }
        set { m_PrevMyExt = value; }
    }
    
    [SerializeField]
    private string m_DungeonName;
    public string DungeonName
    {
        get { return m_DungeonName; }
        set { m_DungeonName = value; }
    }
    
    [SerializeField]
    private string m_QuestName;
    public string QuestName
    {
        get { return m_QuestName; }
        set { m_QuestName = value; }
    }
    
    [SerializeField]
    private List<PhaseData> m_Phases;
    public List<PhaseData> Phases
    {
        get { return m_Phases; }
        set { m_Phases = value; }
    }

    /// <summary>
    /// The enum's integer value indexes MAP_PREFAB_PATH in MapPath, so its member order must line
    /// up with that array's 14 entries.
    /// </summary>
    public MAP Map;

    public Sphere MapSphere;

    public int MapVersion;

    /// <summary>
    /// Indexes LIGHT_MAP_PATH, which has only six entries; a value outside 0 to 5 makes
    /// LightMapPath throw IndexOutOfRangeException.
    /// </summary>
    public LIGHT_MAP LightMap;
    
    private readonly string[] LIGHT_MAP_PATH = {
        "Model/Map/map_cave/Lightmap/map_cave_LightmapFar-0",
        "Model/Map/map_cave2/Lightmap/map_cave2_LightmapFar-0",
        "Model/Map/map_cave3/Lightmap/map_cave3_LightmapFar-0",
        "Model/Map/map_mountain/Lightmap/map_mountain_LightmapFar-0",
        "Model/Map/map_mountain2/Lightmap/map_mountain2_LightmapFar-0",
        "Model/Map/map_op/Lightmap/map_op_LightmapFar-0"
    };
    
    /// <summary>
    /// Static and shared by all instances; MapPath returns a bare name from it, unlike the folder
    /// paths in the light map table.
    /// </summary>
    public readonly static string[] MAP_PREFAB_PATH = {
        "map_plain",
        "map_plain2",
        "map_plain3",
        "map_colosseum",
        "map_colosseum2",
        "map_cave",
        "map_cave2",
        "map_cave3",
        "map_mountain",
        "map_mountain2",
        "map_town",
        "map_town2",
        "map_lava",
        "map_op"
    };

    public string MapPath
    {
        get { return MAP_PREFAB_PATH[(int)Map]; }
    }
    public string LightMapPath
    {
        get { return LIGHT_MAP_PATH[(int)LightMap]; }
    }
}

[Serializable]
public class PhaseData
{
    [SerializeField]
    private CHARA_TYPE m_MainMonster;
    public CHARA_TYPE MainMonster
    {
        get { return m_MainMonster; }
        set { m_MainMonster = value; }
    }
    
    [SerializeField]
    private int m_PlaceType;
    public int PlaceType
    {
        get { return m_PlaceType; }
        set { m_PlaceType = value; }
    }
    
    [SerializeField]
    private int m_PlaceNo;
    public int PlaceNo
    {
        get { return m_PlaceNo; }
        set { m_PlaceNo = value; }
    }
    
    [SerializeField]
    private int m_MonsterLevel;
    public int MonsterLevel
    {
        get { return m_MonsterLevel; }
        set { m_MonsterLevel = value; }
    }
    
    [SerializeField]
    private PhaseIconController.PHASE_TYPE m_PhaseType;
    public PhaseIconController.PHASE_TYPE PhaseType
    {
        get { return m_PhaseType; }
        set { m_PhaseType = value; }
    }
    
    [SerializeField]
    private int m_Money;
    public int Money
    {
        get { return m_Money; }
        set { m_Money = value; }
    }
    
    [SerializeField]
    private int m_Exp;
    public int Exp
    {
        get { return m_Exp; }
        set { m_Exp = value; }
    }
    
    [SerializeField]
    private List<ItemModel> m_Items = new List<ItemModel>();
    public List<ItemModel> Items
    {
        get { return m_Items; }
        set { m_Items = value; }
    }
    
    [SerializeField]
    private RewardEquipmentModel m_Equipment;
    public RewardEquipmentModel Equipment
    {
        get { return m_Equipment; }
        set { m_Equipment = value; }
    }
    
    [SerializeField]
    private bool m_AllowEnemyFirstAttack = false;
    public bool AllowEnemyFirstAttack
    {
        get { return m_AllowEnemyFirstAttack; }
        set { m_AllowEnemyFirstAttack = value; }
    }

    /// <summary>
    /// The party of the phase: one character per filled slot of the battle's player parameters.
    /// </summary>
    public List<PlayerParameter> Characters
    {
        // ToList builds a new list on every read, so adding to or removing from the result leaves
        // PlayerParamList unchanged.
        get { return Singleton<BattleManager>.I.PlayerParamList.Where(param => param != null).ToList(); }
    }

    public List<Character> GetMonsterList()
    {
        // The phase parameter is looked up by main monster, place type and place number on every
        // call; GetPlayerLocations repeats the same lookup.
        return Singleton<BattleManager>.I.ParameterIndex.GetPhaseParameter(m_MainMonster, m_PlaceType, m_PlaceNo).MonsterList;
    }
    
    public LocationParameter[] GetPlayerLocations()
    {
        return Singleton<BattleManager>.I.ParameterIndex.GetPhaseParameter(m_MainMonster, m_PlaceType, m_PlaceNo).PlayerLocation;
    }
    
    /// <summary>
    /// -1 marks the percent total as not yet computed; the first CalcRewardMoney call fills it from
    /// the enemies present then, and it is never recomputed.
    /// </summary>
    private int m_SumMoneyPercent = -1;
    private int m_AlreadyDropMoney = 0;
    public int CalcRewardMoney(Monster chara)
    {
        var bm = Singleton<BattleManager>.I;
        if (m_SumMoneyPercent == -1)
        {
            m_SumMoneyPercent = 0;
            foreach (Monster enemy in bm.StageObjectManager.Characters.Enemies<CharacterBase>())
            {
                m_SumMoneyPercent += enemy.Parameter.RewardMoneyPer;
            }
        }
        // When no enemy is left alive, whatever integer truncation held back is paid out in full,
        // so the amounts returned over the fight add up to m_Money.
        if (!bm.StageObjectManager.Characters.Enemies<CharacterBase>().Alive<CharacterBase>().Any())
        {
            return (m_Money - m_AlreadyDropMoney);
        }
        
        // The multiply and divide are integer operations, so the share is truncated. Example:
        // m_Money 10 and three enemies at 1 percent each gives a total of 3; the first two kills
        // get 10*1/3 = 3 each, and the final kill gets 10 - 6 = 4. A percent total of 0 with an
        // enemy still alive throws DivideByZeroException.
        var res = (int)Math.Floor((float)(m_Money * chara.Parameter.RewardMoneyPer / m_SumMoneyPercent));
        m_AlreadyDropMoney += res;
        return res;
    }
    
    /// <summary>
    /// Uses the same sentinel and running-total scheme as the money fields, counting items already
    /// handed out from the front of m_Items.
    /// </summary>
    private int m_SumItemPercent = -1;
    private int m_AlreadyDropItem = 0;
    public List<ItemModel> CalcRewardItem(Monster chara)
    {
        var bm =Singleton<BattleManager>.I;
        if (m_SumItemPercent == -1)
        {
            m_SumItemPercent = 0;
            foreach (Monster enemy in bm.StageObjectManager.Characters.Enemies<CharacterBase>())
            {
                m_SumItemPercent += enemy.Parameter.RewardItemPer;
            }
        }
        
        // Once every item has been given out, the method returns null rather than an empty list,
        // so callers must check for null.
        if (m_AlreadyDropItem >= m_Items.Count)
        {
            return null;
        }
        int num = 0;
        if (!bm.StageObjectManager.Characters.Enemies<CharacterBase>().Alive<CharacterBase>().Any())
        {
            num = (m_Items.Count - m_AlreadyDropItem);
        }
        else
        {
            // Items go out in list order as a truncated share. Example: 5 items and three enemies
            // at 1 percent each gives 5*1/3 = 1 item for each of the first two kills, and the last
            // kill takes the remaining 3. A share can be 0, which yields an empty list.
            num = (int)Math.Floor((float)(m_Items.Count * chara.Parameter.RewardItemPer / m_SumItemPercent));
        }
        var items = m_Items.GetRange(m_AlreadyDropItem, num);
        m_AlreadyDropItem += num;
        return items;
    }
        
    /// <summary>
    /// Id of the one enemy that carries the equipment, or -1 until the first call picks it.
    /// </summary>
    private int m_DropCharaId = -1;
    public RewardEquipmentModel GetRewardEquipment(Monster monster)
    {
        if(m_DropCharaId==-1)
        {
            // The carrier is drawn at random from the enemies present on the first call and then
            // kept, so calls for any other monster return null.
            m_DropCharaId = Singleton<BattleManager>.I.StageObjectManager.Characters.Enemies<CharacterBase>().Shuffle().FirstOrDefault().Id;
        }
        if(monster.Id==m_DropCharaId)
            return m_Equipment;
        return null;
    }

}
