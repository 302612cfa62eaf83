using System.Linq;
using UnityEngine;

/// <summary>
/// 武器攻撃開始命令
/// </summary>
public class PlayerStartAttackOperation : Operation
{
    /// <summary>
    /// Null when the run stopped without hitting anyone.
    /// </summary>
    public StageObjectBase MainTarget;

    public Vector3 HitNormal;

    public override void Execute(Operator opr)
    {
        var state = opr.GetComponents<WeaponAttackState>().FirstOrDefault(s => s.enabled);
        if (state != null)
        {
            state.StartAttack(MainTarget, HitNormal);
        }
    }
}
