/*
 * Passes a knock-back after an attack, with its four fields unchanged, to the first enabled
 * WeaponAttackState on the operator's object; when none is enabled, the operation does nothing.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 攻撃後のノックバック命令
/// </summary>
public class PlayerStartKnockBackReboundOperation : Operation
{
    public Vector3 NewDirection;

    public float NewSpeed;

    public float Duration;

    public bool ReboundsBackward;

    public override void Execute(Operator opr)
    {
        var state = opr.GetComponents<WeaponAttackState>().FirstOrDefault(s => s.enabled);
        if (state != null)
        {
            state.StartKnockBackRebound(NewDirection, NewSpeed, Duration, ReboundsBackward);
        }
    }
}
