/*
 * Hands a rebound's direction, speed and distance to the first enabled WeaponAttackState on the
 * operator's object; when none is enabled, nothing happens.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 走行中の跳ね返り命令
/// </summary>
public class PlayerStartRunningReboundOperation : Operation
{
    public Vector3 NewDirection;

    public float NewSpeed;

    public float Distance;

    public override void Execute(Operator opr)
    {
        var state = opr.GetComponents<WeaponAttackState>().FirstOrDefault(s => s.enabled);
        if (state != null)
        {
            state.StartRunningRebound(NewDirection, NewSpeed, Distance);
        }
    }
}
