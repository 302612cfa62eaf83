/*
 * Holds battle data in one object that survives scene loads, so values set before a scene change
 * can be read after it. Most members are plain get/set properties over private fields. CoopMode is
 * derived from the battle type, and the assist-character list is exposed by reference.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルの情報受け渡し
/// </summary>
public class DataTransferManager : Singleton<DataTransferManager> {
    // シーン間で情報を渡すため
    private UserBattleModel m_BattleData;
    private string m_BattleToken;
    private ParameterIndex m_ParameterIndex;
    public enum BATTLE_TYPE {
        NORMAL,
        MULTI
    }
    [SerializeField]
    private BATTLE_TYPE m_battleType;
    private QuestInfo m_QuestInfo;
    [SerializeField]
    private UserLobby m_LobbyModel;
    private List<PlayerParameter> m_AssistCharacters = new List<PlayerParameter>();

    protected override void Initialize() {
        // Keeping this object across scene loads is what lets the stored values outlive the scene
        // that set them.
        DontDestroyOnLoad(gameObject);
    }

    public UserBattleModel BattleData {
        get { return m_BattleData; }
        set { m_BattleData = value; }
    }
    public string BattleToken {
        get { return m_BattleToken; }
        set { m_BattleToken = value; }
    }
    public ParameterIndex ParameterIndex {
        get { return m_ParameterIndex; }
        set { m_ParameterIndex = value; }
    }
    public QuestInfo QuestInfo {
        get { return m_QuestInfo; }
        set { m_QuestInfo = value; }
    }
    public BATTLE_TYPE BattleType {
        get { return m_battleType; }
        set { m_battleType = value; }
    }
    public bool CoopMode {
        // True only for BATTLE_TYPE.MULTI; NORMAL gives false.
        get { return m_battleType == BATTLE_TYPE.MULTI; }
    }

    public UserLobby LobbyModel {
        get { return m_LobbyModel; }
        set { m_LobbyModel = value; }
    }

    /// <summary>
    /// Characters that join the party from outside the deck; they are not among the players
    /// StageObjectManager.CreatePlayers creates.
    /// </summary>
    public List<PlayerParameter> AssistCharacters {
        // No setter: the list is created once and callers add to or clear this same instance.
        get { return m_AssistCharacters; }
    }

    public bool IsFirstBattle { get; set; } // チュートリアルの初回モンスターイベントフラグ
}
