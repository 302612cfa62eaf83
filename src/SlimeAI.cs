/*
 * Chooses a slime's turn. With no opponent, it ends the turn at once. Otherwise it finds a path to
 * the nearest opponent and orders a charge to the next point on that path. The chain then runs
 * from SlimeChargeState into SlimeAttackState.
 */
using UnityEngine;

/// <summary>
/// スライムAI
/// </summary>
public class SlimeAI : MonoBehaviour, ICharacterAI
{
	private Slime _owner;

	public void Play()
	{
        // 一番近いプレイヤー
        CharacterBase nearestTarget = StageObjectUtils.NearestOpponent(_owner);
        if(nearestTarget == null)
        {
            // 終了を報告
            _owner.Operator.ExecuteOperations(
                new Operation[]{
                    new CharacterStateOperation(),
                    new FinishTurnOperation()
                }
            );
            return;
        }

        // FindPath must return at least two points, because index 1 is read below.
        var path = StageObjectUtils.FindPath(_owner, nearestTarget);

        // 経路の次のポイントへチャージする
        _owner.Operator.ExecuteOperations(
            new Operation[]{
                new SlimeChargeOperation()
                { 
                    TargetPoint = path[1] // path[0]には自分の現在地が入っている
                },
            }
        );
	}
	
	private void Awake()
	{
		_owner = UnityUtils.GetComponent<Slime>(this, true);
	}
}
