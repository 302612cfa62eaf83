/*
 * Drives the co-op link for one client. Incoming socket packets are deserialized into their
 * Coop_Model classes and queued, then drained each frame in Update. Each packet goes to the
 * PacketReceiver of this manager (destination 1000) or of the stage object with that id, and a
 * SendMessage call follows when the packet names an rpc. The manager also holds who this client is
 * (host or guest, the user ids, the character selections and the retire flags), and answers from
 * that which characters and turns belong to which side. ChangeAIMode turns the session offline and
 * hands the other side's players to AI; on a guest it also hands over the enemies.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CoopManager : Singleton<CoopManager>
{
  private AllSlingSkillManager _allSlingSkillManager;
  private float m_SynchronizedAt;
  private Coop_Model_ChangePlayer m_PlayerChangeModel;
  /// <summary>
  /// Co-op phase state machine for INIT, PLAYER_SELECT and BATTLE; Change, GetState and Current all
  /// go through it.
  /// </summary>
  private StateManager<COOP_STATE, CoopManager> m_CoopState;
  [SerializeField]
  private bool m_IsCoop;
  [SerializeField]
  private bool m_IsAI;
  [SerializeField]
  private string m_fromId;
  [SerializeField]
  private string m_toId;
  /// <summary>
  /// Decides host versus guest: IsHost, IsGuest, CheckOtherPlayer and OwnerUserId all branch on it.
  /// </summary>
  private bool m_IsPlayer1;
  private bool m_mySelected;
  private bool m_PartnerSelected;
  private List<int> m_MySelectedIndexes;
  private List<int> m_PartnerSelectedIndexes;
  [SerializeField]
  private PacketReceiver m_PacketReceiver;
  private bool m_IsMyRetired;
  private bool m_IsPartnerRetired;

  public AllSlingSkillManager AllSlingSkillManager { get { return _allSlingSkillManager; } }
  protected override void Initialize()
  {
    _allSlingSkillManager = GetComponent<AllSlingSkillManager>();
    // Outside coop mode setup stops here and m_CoopState stays null, so the state methods below
    // need coop mode.
    if (!Singleton<DataTransferManager>.I.CoopMode)
    {
      return;
    }
    m_CoopState = new StateManager<COOP_STATE, CoopManager>();
    m_CoopState.AddState(COOP_STATE.INIT, typeof(State_Coop_Init), this);
    m_CoopState.AddState(COOP_STATE.PLAYER_SELECT, typeof(State_Coop_SelectCharacter), this);
    m_CoopState.AddState(COOP_STATE.BATTLE, typeof(State_Coop_Battle), this);
  }
  /// <summary>
  /// Each call adds one more handler to the receive event, so every extra call queues each packet
  /// once more.
  /// </summary>
  public void RegisterPacketRecieveAction()
  {
    Singleton<ValnetixWebSocket>.I.ReceivePacketAction += (type, id, s) =>
        {
          // Events with id -1 and heartbeat packets are dropped before any deserialization.
          if (id == -1) { return; }
          if (type == PACKET_TYPE.HEARTBEAT) { return; }
          // GetModelType picks the concrete model class for the packet type, so later `as` casts
          // to that class succeed.
          Coop_Model_Base model = JSONSerializer.Deserialize<Coop_Model_Base>(s, type.GetModelType());
          EnqueuePacket(model);
        };
  }
  // 受け取りに使用するパケットをここに
  private Queue<Coop_Model_Base> m_Packets = new Queue<Coop_Model_Base>();
  /// <summary>
  /// Turn/sequence pairs, pruned by ClearOldTurnReceivedPacktSequence once their turn has passed.
  /// </summary>
  private List<TurnSequencePair> m_ReceivedPacketSequences = new List<TurnSequencePair>();
  public class TurnSequencePair
  {
    public TurnSequencePair(int _turn, int _sequence)
    {
      turn = _turn;
      sequence = _sequence;
    }

    public int turn;
    public int sequence;
  }
  private void EnqueuePacket(Coop_Model_Base packet)
  {
    m_Packets.Enqueue(packet);
  }
  /// <summary>
  /// Delivers one packet and reports whether it was consumed; false leaves it at the head of the
  /// queue.
  /// </summary>
  private bool ProcessPacket(Coop_Model_Base model)
  {
    Coop_Model_OperationPacket operation = model as Coop_Model_OperationPacket;

    var destinationId = model.dest_object_id;
    // Turn checks run only once the battle's turn number is not 0; a mismatch is logged, but the
    // packet is still delivered.
    if (Singleton<BattleManager>.I.TurnNo != 0)
    {
      if (model.turn_no == -1) Debug.LogError("Turn No is not initizlied!!! Packet info : " + model);
      if (model.turn_no != Singleton<BattleManager>.I.TurnNo)
      {
        Debug.LogError("model turnNo=" + model.turn_no
          + "\tBattleManager.I.TurnNo=" + Singleton<BattleManager>.I.TurnNo
          + "\tPacket Type=" + model.packet_type);
      }
      // An operation packet stamped later than the battle's turn time is held back. For example,
      // time 3.5 against TurnTime 2.0 returns false, and the packet is retried next frame.
      if (operation != null && operation.time > Singleton<BattleManager>.I.TurnTime) return false;
    }

    try
    {
      // 1000 is DEST_OBJECT_ID.COOP_MANAGER_ID: the packet goes to this manager's own receiver,
      // and any rpc runs by SendMessage on this GameObject.
      if (destinationId == 1000)
      {
        m_PacketReceiver.Set(model);
        if (!string.IsNullOrEmpty(model.rpc))
        {
          SendMessage(model.rpc);
        }
      }
      else
      {
        // Any other id is looked up as a stage object; when none exists the packet is dropped,
        // since the method still returns true.
        StageObjectBase so = StageObjectManager.I.GetStageObject(destinationId);
        if (so != null)
        {
          so.PacketReceiver.Set(model);
          if (!string.IsNullOrEmpty(model.rpc))
          {
            Debug.LogError("GameObject RPC Called! : " + model.rpc);
            so.gameObject.SendMessage(model.rpc);
          }
        }
      }
    }
    catch (System.Exception e)
    {
      Debug.LogError(e);
    }

    // Reaching here, even after an exception or a missing object, removes the packet from the
    // queue.
    return true;
  }

  /// <summary>
  /// Drains packets in arrival order and stops at the first one ProcessPacket refuses, so a
  /// held-back packet also holds every packet behind it.
  /// </summary>
  private void ProcessPacketQueue()
  {
    while (m_Packets.Count > 0)
    {
      var packet = m_Packets.Peek();
      if (ProcessPacket(packet))
      {
        m_Packets.Dequeue();
      }
      else
      {
        break;
      }
    }
  }

  public COOP_NETWORK_MODE CurrentNetworkMode
  {
    get
    {
      if (!Singleton<CoopManager>.I.IsCoop)
      {
        return COOP_NETWORK_MODE.OFFLINE;
      }

      {
        // When the active character is a Player, the all-sling skill state means both sides
        // exchange data; otherwise ownership follows whose turn it is. A non-Player or null active
        // character falls through to the host rule.
        var player = Singleton<BattleManager>.I.ActiveCharacter as Player;
        if (player)
        {
          if (player.State.Current == Logic_Character_State.STATE.ALL_SLING_SKILL)
          {
            return COOP_NETWORK_MODE.INTERCOMMUNICATION;
          }
          else
          {
            return IsMyTurn() ? COOP_NETWORK_MODE.OWNER : COOP_NETWORK_MODE.PARTNER;
          }
        }
      }
      return IsHost() ? COOP_NETWORK_MODE.OWNER : COOP_NETWORK_MODE.PARTNER;
    }
  }
  public void ClearOldTurnReceivedPacktSequence()
  {
    if (!IsCoop) { return; }
    // With TurnNo 5, pairs from turns 0-4 are removed and turn 5 stays; the receiver's stored
    // packets are pruned by the same rule.
    m_ReceivedPacketSequences.RemoveAll(c => c.turn < Singleton<BattleManager>.I.TurnNo);

    m_PacketReceiver.packets.RemoveAll(c => c.turn_no < Singleton<BattleManager>.I.TurnNo);
  }

  public void Change(COOP_STATE state)
  {
    m_CoopState.Change(state);
  }

  public State<CoopManager> GetState(COOP_STATE state)
  {
    return m_CoopState.GetState(state);
  }

  public COOP_STATE Current()
  {
    return m_CoopState.CurrentStateNo;
  }

  /// <summary>
  /// Both IsHost and IsGuest are false outside co-op, so the two are not opposites.
  /// </summary>
  public bool IsHost()
  {
    return m_IsCoop && m_IsPlayer1;
  }

  public bool IsGuest()
  {
    return m_IsCoop && !m_IsPlayer1;
  }

  /// <summary>
  /// True only for the partner's main character: id 1 when this client is player 1, id 0 otherwise.
  /// Sub ids 2 and 3 never match.
  /// </summary>
  public bool CheckOtherPlayer(int charaId)
  {
    return (charaId == (int)CHARACTER_INDEX.HOST_MAIN && !m_IsPlayer1) || (charaId == (int)CHARACTER_INDEX.GUEST_MAIN && m_IsPlayer1);
  }

  private void Update()
  {
    ProcessPacketQueue();
  }

  /// オンラインプレイ中かどうか
  public bool IsCoop { get { return m_IsCoop; } set { m_IsCoop = value; } }
  public bool IsAI { get { return m_IsAI; } set { m_IsAI = value; } }


  /// マッチング時および選択中に送られてきたユーザー名
  public string FromId { get { return m_fromId; } set { m_fromId = value; } }

  /// 選択済みユーザー名
  public string ToId { get { return m_toId; } set { m_toId = value; } }

  /// プレイヤー1かどうか
  public bool IsPlayer1 { get { return m_IsPlayer1; } set { m_IsPlayer1 = value; } }

  /// <summary>
  /// Player 1's own id is FromId; otherwise the owner is the partner held in ToId.
  /// </summary>
  public string OwnerUserId { get { return IsPlayer1 ? FromId : ToId; } }

  /// キャラ選択が終わっているかどうか
  public bool MySelected { get { return m_mySelected; } set { m_mySelected = value; } }
  public bool PartnerSelected { get { return m_PartnerSelected; } set { m_PartnerSelected = value; } }
  public List<int> MySelectedIndexes { get { return m_MySelectedIndexes; } set { m_MySelectedIndexes = value; } }
  public List<int> PartnerSelectedIndexes { get { return m_PartnerSelectedIndexes; } set { m_PartnerSelectedIndexes = value; } }
  public string getMySelectedIndexesString()
  {
    return implodeList(MySelectedIndexes);
  }

  public string getPartnerSelectedIndexesString()
  {
    return implodeList(PartnerSelectedIndexes);
  }

  /// <summary>
  /// Puts glue only between items: [3,0,2] gives "3,0,2" and an empty list gives an empty string.
  /// The counter suppresses glue after the last item.
  /// </summary>
  private string implodeList(List<int> list, string glue = ",")
  {
    string outStr = string.Empty;
    int i = 0;
    int listCount = list.Count();

    foreach (int item in list)
    {
      i++;
      outStr += item.ToString();

      if (i != listCount)
      {
        outStr += glue;
      }

    }

    return outStr;
  }

  /// <summary>
  /// Adds a PacketReceiver on first access when none is assigned. ProcessPacket and
  /// ClearOldTurnReceivedPacktSequence read the field directly, so it must be set before they run.
  /// </summary>
  public PacketReceiver PacketReceiver
  {
    get
    {
      if (m_PacketReceiver == null)
      {
        m_PacketReceiver = gameObject.AddComponent<PacketReceiver>();
      }
      return m_PacketReceiver;
    }
  }

  /// <summary>
  /// The host side owns the even ids 0 and 2, and the guest side owns the odd ids 1 and 3.
  /// </summary>
  public bool IsHostPlayer(int characterId)
  {
    return characterId == (int)CHARACTER_INDEX.HOST_MAIN || characterId == (int)CHARACTER_INDEX.HOST_SUB;
  }

  public bool IsGuestPlayer(int characterId)
  {
    return characterId == (int)CHARACTER_INDEX.GUEST_MAIN || characterId == (int)CHARACTER_INDEX.GUEST_SUB;
  }

  /// <summary>
  /// Uses the lobby's isOwner flag rather than m_IsPlayer1 and IsCoop, so it keeps answering after
  /// ChangeAIMode clears IsCoop.
  /// </summary>
  public bool IsControllablePlayer(int characterId)
  {
    return (Singleton<DataTransferManager>.I.LobbyModel.isOwner && IsHostPlayer(characterId)) ||
      (!Singleton<DataTransferManager>.I.LobbyModel.isOwner && IsGuestPlayer(characterId));
  }

  /// <summary>
  /// Returns the first alive, non-reserve character of this client's side, or null when not in
  /// co-op or when none matches.
  /// </summary>
  public CharacterBase GetControllablePlayer()
  {
    var chars = Singleton<BattleManager>.I.GetCharacters(
      GetCharactersPlayerType.NonReservePlayer, GetCharactersTeamType.Any, GetCharactersLifeState.Alive);
    if (IsHost())
    {
      return chars.FirstOrDefault(c => IsHostPlayer(c.Id));
    }
    else if (IsGuest())
    {
      return chars.FirstOrDefault(c => IsGuestPlayer(c.Id));
    }

    return null;
  }

  public enum CHARACTER_INDEX
  {
    HOST_MAIN = 0,
    GUEST_MAIN = 1,
    HOST_SUB = 2,
    GUEST_SUB = 3,

    MAX_NUM = 4,
  }

  public enum TURN_OWNER
  {
    HOST,
    GUEST,
    OTHER
  }

  public TURN_OWNER GetTurnOwner()
  {
    if (!IsCoop)
    {
      return TURN_OWNER.OTHER;
    }
    // The literals follow CHARACTER_INDEX: 0 and 2 are host, 1 and 3 are guest, and any other
    // active id is OTHER.
    switch (Singleton<BattleManager>.I.ActivePlayerId)
    {
      case 0:
      case 2:
        return TURN_OWNER.HOST;
      case 1:
      case 3:
        return TURN_OWNER.GUEST;
      default:
        return TURN_OWNER.OTHER;
    }
  }

  /// <summary>
  /// Always false outside co-op, since GetTurnOwner then returns OTHER.
  /// </summary>
  public bool IsMyTurn()
  {
    if (IsHost() && GetTurnOwner() == TURN_OWNER.HOST)
    {
      return true;
    }
    else if (!IsHost() && GetTurnOwner() == TURN_OWNER.GUEST)
    {
      return true;
    }

    return false;
  }

  /** @returns HOST側が操作できるPlayerの列 */
  public IEnumerable<Player> GetHostPlayers()
  {
    return StageObjectManager.I.Players.Where(chara => Singleton<CoopManager>.I.IsHostPlayer(chara.Id));
  }
  /** @returns GUEST側が操作できるPlayerの列 */
  public IEnumerable<Player> GetGuestPlayers()
  {
    return StageObjectManager.I.Players.Where(chara => Singleton<CoopManager>.I.IsGuestPlayer(chara.Id));
  }
  /** @returns 自分自身が操作できるPlayerの列 */
  public IEnumerable<Player> GetControllablePlayers()
  {
    return StageObjectManager.I.Players.Where(chara => Singleton<CoopManager>.I.IsControllablePlayer(chara.Id));
  }
  /** @returns 自分自身が操作できないPlayerの列 */
  public IEnumerable<Player> GetNonControllablePlayers()
  {
    return StageObjectManager.I.Players.Where(chara => !Singleton<CoopManager>.I.IsControllablePlayer(chara.Id));
  }

  /// 自分が戦闘から離脱したかどうか
  public bool IsMyRetired
  {
    get { return m_IsMyRetired; }
    set { m_IsMyRetired = value; }
  }

  /// 相方が戦闘から離脱したかどうか
  public bool IsPartnerRetired
  {
    get { return m_IsPartnerRetired; }
    set { m_IsPartnerRetired = value; }
  }


  public void ChangeAIMode()
  {
    // Co-op is cleared first so that UpdateNetworkMode and CurrentNetworkMode already see an
    // offline session.
    IsCoop = false;
    IsAI = true;
    ToId = null;

    Singleton<BattleManager>.I.UpdateNetworkMode();

    // The local side comes from the lobby owner flag; every player that is not this side's user
    // player gets AI.
    CoopUserEntryType entryType = Singleton<DataTransferManager>.I.LobbyModel.isOwner
            ? CoopUserEntryType.Host
            : CoopUserEntryType.Guest;
    // Disconnected players
    var disconnectedPlayers = StageObjectManager.I.Players.Where(p => !PlayerConstants.IsUserPlayerId(entryType, p.Id));

    Logging.GetLogger("root.coop-init")
      .LogDebug("Disconnected players: {0}", StageObjectUtils.JoinAsString(disconnectedPlayers));

    foreach (var p in disconnectedPlayers)
    {
      Logging.GetLogger("root.coopmanager-changeaimode")
        .LogDebug("The player `{0}' is now AI.", p);

      p.AddAI();

      // A player whose turn is already running in TURN_MAIN starts acting at once instead of
      // stalling.
      if (Singleton<BattleManager>.I.State.CurrentStateNo == BATTLE_STATE.TURN_MAIN &&
        Singleton<BattleManager>.I.CurrentCharacter == p)
      {
        p.PlayAI();
      }
    }

    // Turn-timeout skipping is removed from every player, and a running countdown is stopped.
    foreach (var player in StageObjectManager.I.Players)
    {
      var timeoutTurnSkip = player.GetComponent<TimeoutTurnSkip>();
      if (timeoutTurnSkip)
      {
        Destroy(timeoutTurnSkip);
      }
    }

    if (Singleton<CountDownUI>.I.IsPlaying) { Singleton<CountDownUI>.I.Stop(); }

    // Only a guest hands enemies to AI; an enemy whose turn it is starts at once unless the battle
    // has ended.
    if (entryType == CoopUserEntryType.Guest)
    {
      foreach (var c in StageObjectUtils.Enemies<CharacterBase>(StageObjectManager.I.Characters))
      {
        Logging.GetLogger("root.coopmanager-changeaimode")
          .LogDebug("The enemy `{0}' is now AI.", c);

        c.AddAI();

        if (Singleton<BattleManager>.I.CurrentCharacter == c &&
          Singleton<BattleManager>.I.State.CurrentStateNo != BATTLE_STATE.BATTLE_END)
        {
          c.PlayAI();
        }
      }
    }
    GUIManager.GetMenu<Menu_EmoteSelect>().Close("None");
  }
}
