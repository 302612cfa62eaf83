/// <summary>
/// Skill-attack base typed to Monster, where CheckCoopMode simply calls the overridable MainLogic
/// hook.
/// </summary>
public class State_Monster_SkillAttack : State<CharacterBase>
{
    public new Monster Owner
    {
        get { return (Monster)base.Owner; }
    }

    public void CheckCoopMode()
    {
        MainLogic();
    }

    public virtual void MainLogic() { }
}
