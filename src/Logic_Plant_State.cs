/// <summary>
/// Builds the plant's state machine with wait, skill attack, damage and die states, using the
/// plant-specific skill attack state, and starts it in WAIT.
/// </summary>
public class Logic_Plant_State : Logic_Character_State
{
    //
    // Member vars
    //

    public new Plant Owner
    {
        get { return ( Plant )base.Owner; }
    }

    //
    // Implementation of Logic_Character_State
    //

    public override void Init( CharacterParameter chara )
    {
        m_StateManager = new StateManager< Logic_Character_State.STATE, CharacterBase>();
        m_StateManager.AddState( Logic_Character_State.STATE.WAIT, typeof( State_Character_Wait ), Owner );
        m_StateManager.AddState( Logic_Character_State.STATE.SKILL_ATTACK, typeof( State_Plant_SkillAttack ), Owner );
        m_StateManager.AddState( Logic_Character_State.STATE.DAMAGE, typeof( State_Character_Damage ), Owner );
        m_StateManager.AddState( Logic_Character_State.STATE.DIE, typeof( State_Character_Die ), Owner );
        m_StateManager.Change( Logic_Character_State.STATE.WAIT );
    }

    public override bool IsStationary
    {
        get
        {
            // A dead plant still holding an EatingTarget reports itself as not stationary, which
            // covers the spit-up that Die starts; in every other case the base answer applies.
            if ( Current == STATE.DIE &&
                Owner.Status.EatingTarget != null )
            {
                return false;
            }
            return base.IsStationary;
        }
    }
}
