/// <summary>
/// Adds the bull's charge to the character operator. Operations the base handles are done there
/// first. A BullSkillAttackOperation becomes a SKILL_ATTACK state change, and any other operation
/// returns false as unhandled.
/// </summary>
public class BullOperator : CharacterOperator
{
    public new Bull Owner
    {
        get { return (Bull)base.Owner; }
    }

    protected override bool ExecuteOperation(Operation operation)
    {
        if ( base.ExecuteOperation(operation) )
        {
            return true;
        }

        if (operation is BullSkillAttackOperation)
        {
            SkillAttack((BullSkillAttackOperation)operation);
        }
        else
        {
            return false;
        }
        return true;
    }

    private void SkillAttack(BullSkillAttackOperation operation)
    {
        State_Bull_SkillAttack bullSkillAttackState = Owner.GetComponent<State_Bull_SkillAttack>();
        // The target goes to the state component before the state change, so it is already set
        // when SKILL_ATTACK starts.
        bullSkillAttackState.SetTargetPoint(operation.TargetPoint);

        Owner.State.Change(Logic_Character_State.STATE.SKILL_ATTACK);
    }
}
