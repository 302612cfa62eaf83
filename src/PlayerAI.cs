using UnityEngine;

/// <summary>
/// プレイヤーのAI。操作する人がいないプレイヤーを、一番近い相手へ向けて撃つ。
/// </summary>
public class PlayerAI : MonoBehaviour, ICharacterAI
{
    // The player is already in ATTACK_HOLD when its turn's Play comes (Player.OnTurnMain).
    Player _owner;

    void Awake()
    {
        _owner = GetComponent<Player>();
    }

    public void Play()
    {
        // With no opponent left, the player ends its turn without shooting.
        var nearest_tgt = StageObjectUtils.NearestOpponent(_owner);
        if (nearest_tgt == null)
        {
            _owner.Operator.ExecuteOperations(
                new CharacterStateOperation(),
                new FinishTurnOperation());
            return;
        }

        // Aims along the first leg of the path to the target, with a full pull.
        var paths = StageObjectUtils.FindPath(_owner, nearest_tgt);
        var dir = paths.Length >= 2 ? (paths[1] - paths[0]).normalized : _owner.DirectionForTarget(nearest_tgt);
        _owner.Sling.ShootAutomatically(dir, 1.0f, 0.3f);
    }
}
