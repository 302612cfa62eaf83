/*
 * Serializable weapon data: rarity, name, attack power, skill list, effect level and a model
 * version. The weapon type is not stored; GetWeaponTypeByName derives it from the name.
 * GetSlingSkills picks out the skills whose class derives from SlingSkillBase, and HaveSling reads
 * that result.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

[Serializable]
public class WeaponParameter
{
    //--------field--------
    [SerializeField]RARITY_TYPE m_rarity;
    [SerializeField]string m_Name;
    [SerializeField]float m_AttackPower=1.0f;
    [SerializeField]List<SkillModel> m_Skills=new List<SkillModel>();
    [SerializeField]int m_EffectLevel;    
    /// <summary>
    /// Private and not marked SerializeField, so Unity serialization does not keep it, unlike the
    /// fields above.
    /// </summary>
    private int modelVersion = 0;
    //-----property----
    /// <summary>
    /// スキル情報のリスト
    /// </summary>
    public List<SkillModel> Skills {
        get {
            return m_Skills;
        }
        
        set 
        {
            // A null value becomes an empty list, so the property holds a list after any set.
            if(value==null)
            {
                m_Skills = new List<SkillModel>();
                return;
            }
            
            m_Skills = value;
        }
    }

    /// <summary>
    /// Rarity/ RARITY_TYPE 武器のレアリティ
    /// </summary>
    public RARITY_TYPE Rarity { 
        get { return m_rarity; } 
        set { m_rarity = value; } 
    }

    /// <summary>
    /// Name/ string 武器の名前(リソースの頭文字と連動)
    /// </summary>
    public string Name { 
        get { return m_Name; } 
        set { m_Name = value; } 
    }

    /// <summary>
    /// AttackPower/ float 武器の攻撃力
    /// </summary>
    public float AttackPower { 
        get { return m_AttackPower; } 
        set { m_AttackPower = value; } 
    }

    /// <summary>
    /// EffectLevel/ int エフェクトレベル
    /// </summary>
    public int EffectLevel { 
        get { return m_EffectLevel; } 
        set { m_EffectLevel = value; } 
    }

    /// <summary>
    /// 弦のスキルを持っているかどうか。
    /// </summary>
    public bool HaveSling {
        get { return GetSlingSkills().Count > 0; }
        set {}
    }

    public int ModelVersion {
        get {
            return modelVersion;
        }
        set {
            modelVersion = value;
        }
    }

    //--------methods------
    /// <summary>
    /// 武器のタイプ
    /// </summary>
    public enum TYPE : int {
        NONE = -1,
        
        BLADE = 0,      //大剣
        HAMMER = 1,     //ハンマー
        LANCE = 2,      //槍
        ROD = 3,       //ロッド
        GLOVE = 4,      //ナックル
        
        // 進化演出のモデル名(SwordModel, AxeModel, BowModel)の種類。武器名からは決まらない
        SWORD,
        AXE,
        BOW,
        
        MAX_NUM
    }

    /// <summary>
    /// 武器名から型を取得する。
    /// 
    /// 　w_bt01_0001：大剣　　（b : brade）
    /// 　w_rod01_0001：ロッド （r : rod）
    /// 　w_glo01_0001：拳　　 （g : grove）
    /// 　w_han01_0001：ハンマー（h : hummer）
    /// 　w_lan01_0001：槍    （l : lance）
    /// </summary>
    public static TYPE GetWeaponTypeByName(string name) {
        // Any name that matches none of the patterns, including names shorter than two characters,
        // gives GLOVE.
        if(name.Length < 2) return TYPE.GLOVE;
        var type = TYPE.GLOVE;

        // Contains matches anywhere in the name, and the checks run in this order; e.g.
        // "w_lan01_0001" fails "w_b" and matches "w_l", giving LANCE. NONE, SWORD, AXE and BOW are
        // never returned.
        if(name.Contains("w_b")){
            type = TYPE.BLADE;
        } else if(name.Contains("w_l")){
            type = TYPE.LANCE;
        } else if(name.Contains("w_h")){
            type = TYPE.HAMMER;
        } else if(name.Contains("w_g")){
            type = TYPE.GLOVE;
        } else if(name.Contains("w_r")){
            type = TYPE.ROD;
        }
        
        return type;
    }
    
    /// <summary>
    /// 武器タイプを返す
    /// </summary>
    public TYPE GetWeaponType() {
        return GetWeaponTypeByName(this.m_Name);
    }
    
    /// <summary>
    /// 弦のスキルを得る
    /// </summary>
    public Dictionary<System.Type, SkillModel> GetSlingSkills() {
        if(this.Skills == null) return new Dictionary<System.Type, SkillModel>();
        return 
            this.Skills
                .Select(skill=>new{skill, type = TypeHelper.GetType(skill.classname, false)})
                .Where(a=>a.type!=null)
                .Where(a=>a.type.IsSubclassOf(typeof(SlingSkillBase)))
                .GroupBy(a=>a.type, a=>a.skill)
                .ToDictionary(g=>g.Key, g=>g.First());
    }
    
}
