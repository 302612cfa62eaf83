/*
 * Keeps a registry of the stage's objects keyed by integer id and hands out new ids from a counter
 * that only grows. The filtered views (characters, players, reserve or active ones, gimmicks,
 * groups) are lazy LINQ queries over that registry, so they reflect its state whenever they are
 * enumerated. CreatePlayers fills the registry from BattleManager's player parameter list, and
 * MakeGroups ties non-player characters that share a GroupId into speed-counter groups. The
 * animator switches act on every registered object at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

///
/// すべてのステージオブジェクトを管理する。
///
public class StageObjectManager : MonoBehaviour
{
    static readonly Logger _logger = Logging.GetLogger("root.stage-object-manager");

    public static StageObjectManager I { get { return Singleton<BattleManager>.I.StageObjectManager; } }
    int _nextStageObjectId = 0;
    /// <summary>
    /// StageObjects passes these values through UnityUtils.Existing, while RawStageObjects exposes
    /// the dictionary as is.
    /// </summary>
    Dictionary<int, StageObjectBase> _rawStageObjects = new Dictionary<int, StageObjectBase>();
    HashSet<StageObjectBase> _stageObjectsToDestroyEndOfPhase = new HashSet<StageObjectBase>();
    public Dictionary<int, StageObjectBase> RawStageObjects { 
        get { return _rawStageObjects; }
    }
    public IEnumerable<StageObjectBase> StageObjects {
        get { return UnityUtils.Existing(_rawStageObjects.Values); }
    }
    public IEnumerable<CharacterBase> Characters {
        get { return StageObjects.OfType<CharacterBase>(); }
    }
    public IEnumerable<Player> Players {
        get { return StageObjects.OfType<Player>(); }
    }
    public IEnumerable<Player> NonReservePlayers {
        // Active versus reserve is decided only by activeInHierarchy, so deactivating a player's
        // GameObject moves it into ReservePlayers.
        get { return Players.Where(p=>p.gameObject.activeInHierarchy); }
    }
    public IEnumerable<Player> ReservePlayers {
        get { return Players.Where(p => !p.gameObject.activeInHierarchy); }
    }
    public IEnumerable<CharacterBase> NonPlayers {
        get { return Characters.Where(c=>!(c is Player)); }
    }
    public IEnumerable<CharacterBase> NonReserveCharacters {
        get { return Characters.Where(c => c.gameObject.activeInHierarchy); }
    }
    public IEnumerable<StageGimmickBase> Gimmicks {
        get { return StageObjects.OfType<StageGimmickBase>(); }
    }
    public IEnumerable<SpeedCounter.Group> Groups {
        // Several non-players can return the same group, and Distinct lists each group only once.
        get { return NonPlayers.Select(p => p.SpeedCounter.GetGroup()).Distinct(); }
    }

    /// バトルフェイズの終了時に消えるステージオブジェクトのリスト
    public HashSet<StageObjectBase> StageObjectsToDestroyEndOfPhase { 
        get { return _stageObjectsToDestroyEndOfPhase; }
    }

    public int GenerateStageObjectId()
    {
        // Post-increment hands out the current value and then advances it: the first call returns
        // 0 and the next returns 1.
        return _nextStageObjectId++;
    }

    /// ステージオブジェクトを追加する。
    public void AddStageObject(StageObjectBase stageObject)
    {
        stageObject.Id = GenerateStageObjectId();
        // Dictionary.Add throws ArgumentException if the id is already registered.
        _rawStageObjects.Add(stageObject.Id, stageObject);
    }
    
    /// ステージオブジェクトを追加する。
    public void AddStageObject(StageObjectBase stageObject, int id)
    {
        // The check runs before Id is assigned, so a rejected object keeps its previous Id.
        if (_rawStageObjects.ContainsKey(id)) throw new System.InvalidOperationException();
        stageObject.Id = id;
        _rawStageObjects.Add(id, stageObject);
        // Later generated ids continue from id + 1 unless the counter is already higher. After
        // adding id 40, the next generated id is at least 41.
        _nextStageObjectId = System.Math.Max(_nextStageObjectId, id + 1);
        _logger.LogDebug("The new stage object `{0}' added.", stageObject);
    }

    /// ステージオブジェクトを削除する。
    public void RemoveStageObject(StageObjectBase stageObject)
    {
        RemoveStageObject(stageObject.Id);
    }
    
    /// ステージオブジェクトを削除する。
    public void RemoveStageObject(int id)
    {
        // Removing an unknown id does nothing, and the counter is never rewound, so removed ids
        // are not handed out again.
        _rawStageObjects.Remove(id);
    }

    /// IDからステージオブジェクトを取得する。
    public StageObjectBase GetStageObject(int id)
    {
        return _rawStageObjects.GetValueOrDefault(id);
    }

    /// IDからキャラクターを取得する。
    public CharacterBase GetCharacter(int id)
    {
        // The "as" cast yields null both for an unknown id and for an object of another type.
        return GetStageObject(id) as CharacterBase;
    }

    /// IDからプレイヤーを取得する。
    public Player GetPlayer(int id)
    {
        return GetStageObject(id) as Player;
    }

    /// IDからギミックを取得する。
    public StageGimmickBase GetGimmick(int id)
    {
        return GetStageObject(id) as StageGimmickBase;
    }

    /// プレイヤーを生成する。
    /// One player per filled slot of BattleManager.PlayerParamList, with the slot number as its id;
    /// players after the second wait in reserve (inactive).
    public void CreatePlayers()
    {
        var paramList = Singleton<BattleManager>.I.PlayerParamList;
        for (int id = 0; id < paramList.Count; id++) {
            var param = paramList[id];
            if (param == null)
                continue;
            var player = ((GameObject)Instantiate(param.GetPrefab())).GetComponent<Player>();
            // The player is registered before Init, so its Id is already the slot number while
            // Init runs.
            AddStageObject(player, id);
            player.Init(param, PLAYER_TYPE.FRIEND);
            // Slots numbered above PlayerConstants.PLAYER_ID_2nd start deactivated and therefore
            // count as reserve players.
            if (id > PlayerConstants.PLAYER_ID_2nd)
                player.gameObject.SetActive(false);
        }
    }

    /// グループを作成する。
    public void MakeGroups()
    {
        // グループを作成する
        foreach(var grp in NonPlayers.GroupBy(c => c.GroupId)) {
            // A GroupId held by only one non-player produces no group.
            if(grp.Count() >= 2) {
                var g = new SpeedCounter.Group(grp.Key);
                foreach(var m in grp)
                    g.AddMember(m.SpeedCounter);
            }
        }
    }

    /// ステージオブジェクトに含まれるすべてのアニメータを有効にする。
    public void EnableAllAnimators()
    {
        // GetComponentsInChildren without includeInactive skips inactive objects, so animators on
        // reserve players and other inactive children are not switched.
        foreach(var animator in StageObjects.SelectMany(stageObj=> stageObj.GetComponentsInChildren<Animator>(), (stageObj, animator)=>animator)) {
            animator.enabled = true;
        }
    }

    /// ステージオブジェクトに含まれるすべてのアニメータを無効にする。
    public void DisableAllAnimators()
    {
        foreach(var animator in StageObjects.SelectMany(stageObj => stageObj.GetComponentsInChildren<Animator>(), (stageObj, animator) => animator)) {
            animator.enabled = false;
        }
    }
}
