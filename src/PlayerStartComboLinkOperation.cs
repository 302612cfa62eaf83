using System.Linq;
using UnityEngine;

/// <summary>
/// コンボ継承命令
/// </summary>
public class PlayerStartComboLinkOperation : Operation
{
    public Vector3 NewDirection;

    /// <summary>
    /// With NewSpeed or Distance at 0 the combo is taken over without a rebound.
    /// </summary>
    public float NewSpeed;

    public float Distance;

    public int HitCharaId;

    public override void Execute(Operator opr)
    {
        var state = opr.GetComponents<WeaponAttackState>().FirstOrDefault(s => s.enabled);
        if (state != null)
        {
            state.StartComboLink(NewDirection, NewSpeed, Distance, HitCharaId);
        }
    }
}
