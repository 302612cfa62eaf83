/*
 * Stops the first enabled WeaponAttackState on the operator's object; when none is enabled,
 * nothing happens.
 */
using System.Linq;

/// <summary>
/// プレイヤー停止命令
/// </summary>
public class PlayerStopOperation : Operation
{
    public override void Execute(Operator opr)
    {
        var state = opr.GetComponents<WeaponAttackState>().FirstOrDefault(s => s.enabled);
        if (state != null)
        {
            state.Stop();
        }
    }
}
