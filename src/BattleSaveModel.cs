/*
 * Plain data holders for a battle save and its retry: BattleSaveModel groups per-character status
 * lists, a tutorial flag, a phase id, a stored token, quest identity and reward counts. QuestInfo,
 * PlayerStatus and QuestRewardStatus are the pieces it references. SceneSettingModel holds where
 * the scene goes next, talk data, a reward and the previous quest. Every property is a plain
 * get/set pair with no checks, and reference values such as lists are stored as given rather than
 * copied. There is no required call order, and any field may still be at its default or null when
 * read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BattleSaveModel
{
    /// <summary>
    /// Per-character status entries; the setter stores the caller's list reference, so later edits
    /// to that list show through PlayerStatus.
    /// </summary>
    private List<PlayerStatus> m_PlayerStatus;
    [SerializeField]
    private int	m_tutorialFlag;
    /// <summary>
    /// Plain int with no range check; zero until something assigns it.
    /// </summary>
    [SerializeField]
    private int	m_phaseId;
    [SerializeField]
    private string m_Token;
    [SerializeField]
    private QuestInfo m_QuestInfo;
    [SerializeField]
    private QuestRewardStatus m_RewardInfo;

    public List<PlayerStatus> PlayerStatus {
        get
        {
            return m_PlayerStatus;
        }
        set
        {
            m_PlayerStatus = value;
        }

    }
    public int TutorialFlag {
        get
        {
            return m_tutorialFlag;
        }
        set
        {
            m_tutorialFlag = value;
        }

    }
    public int PhaseId {
        get
        {
            return m_phaseId;
        }
        set
        {
            m_phaseId = value;
        }
    }

    // 再戦に必要なトークンをストックする
    public string Token {
        get
        {
            return m_Token;
        }
        set
        {
            m_Token = value;
        }
    }

    public QuestInfo QuestInfo {
        get
        {
            return m_QuestInfo;
        }
        set
        {
            m_QuestInfo = value;
        }
    }

    public QuestRewardStatus RewardInfo {
        get
        {
            return m_RewardInfo;
        }
        set
        {
            m_RewardInfo = value;
        }
    }
}

[Serializable]
public class QuestInfo
{
    private string m_QuestId;
    private string m_PartnerId;
    public string QuestId
    {
        get
        {
            return m_QuestId;
        }
        set
        {
            m_QuestId = value;
        }
    }
    public string PartnerId
    {
        get
        {
            return m_PartnerId;
        }
        set
        {
            m_PartnerId = value;
        }
    }
}

[Serializable]
public class PlayerStatus
{
    [SerializeField]
    private int m_CharaId;
    [SerializeField]
    private List<RestorationStruct> m_Status;

    /// <summary>
    /// Keeps the passed list itself, not a copy; a null list is stored as is and shows up as a null
    /// Status.
    /// </summary>
    public PlayerStatus(int charaId, List<RestorationStruct> status)
    {
        m_CharaId = charaId;
        m_Status = status;
    }

    public int CharaId {
        get { return m_CharaId; }
        set { m_CharaId = value; }
    }

    public List<RestorationStruct> Status {
        get { return m_Status; }
        set { m_Status = value; }
    }

}

/// <summary>
/// Three independent counts with no lower or upper bound enforced here, so negative values pass
/// through unchanged.
/// </summary>
[Serializable]
public class QuestRewardStatus
{
    [SerializeField]
    private int m_EquipNum;
    [SerializeField]
    private int m_ItemNum;
    [SerializeField]
    private int m_CoinNum;

    public int EquipNum {
        get { return m_EquipNum; }
        set { m_EquipNum = value; }
    }

    public int ItemNum {
        get { return m_ItemNum; }
        set { m_ItemNum = value; }
    }

    public int CoinNum {
        get { return m_CoinNum; }
        set { m_CoinNum = value; }
    }
}

//リトライ用の処理
public class SceneSettingModel
{
    /// <summary>
    /// Enum field, so until set it holds whichever member equals 0.
    /// </summary>
    private SCENE_PANEL_NAME m_NextPanel;
    private int m_TalkNo;
    private int m_TalkAssetBundleVersion;
    /// <summary>
    /// A RewardModel instance; null until assigned, and nothing here builds one.
    /// </summary>
    private RewardModel m_Reward;
    /// <summary>
    /// Quest identifier kept as text; null until assigned.
    /// </summary>
    private string m_PreviousQuest;
    /// <summary>
    /// Enum field; defaults to its zero-valued member.
    /// </summary>
    private DISP_PANEL_TYPE m_DispPanel;

    // どこに飛ぶのか
    public SCENE_PANEL_NAME NextPanel {
        get
        {
            return m_NextPanel;
        }
        set
        {
            m_NextPanel = value;
        }
    }

    // TALK番号
    public int TalkNo {
        get
        {
            return m_TalkNo;
        }
        set
        {
            m_TalkNo = value;
        }
    }

    // TALKアセットバンドルバージョン
    public int TalkAssetBundleVersion {
        get
        {
            return m_TalkAssetBundleVersion;
        }
        set
        {
            m_TalkAssetBundleVersion = value;
        }
    }

    public RewardModel Reward {
        get
        {
            return m_Reward;
        }
        set
        {
            m_Reward = value;
        }
    }

    public string PreviousQuest {
        get
        {
            return m_PreviousQuest;
        }
        set
        {
            m_PreviousQuest = value;
        }
    }

    public DISP_PANEL_TYPE DispPanel {
        get
        {
            return m_DispPanel;
        }
        set
        {
            m_DispPanel = value;
        }
    }
}
