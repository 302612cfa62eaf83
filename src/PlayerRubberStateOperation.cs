using UnityEngine;

/// <summary>
/// ゴム紐の状態変更命令
/// </summary>
public class PlayerRubberStateOperation : Operation
{
    public RUBBER_STATE RubberState;

    /// <summary>
    /// Null keeps the sling's shot direction; CANCEL carries none.
    /// </summary>
    public Vector3? Direction;

    public float? Power;

    public bool Force;

    public override void Execute(Operator opr)
    {
        var owner = ((CharacterOperator)opr).Owner;
        owner.ComponentCache.GetComponent<Sling>(true).ChangeRubberState(RubberState, Direction, Power, Force);
    }

    public override string ToString()
    {
        return string.Format("{0} ({1})", base.ToString(), RubberState);
    }
}
