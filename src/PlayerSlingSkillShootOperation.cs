using UnityEngine;

/// <summary>
/// スリングスキル発射命令
/// </summary>
public class PlayerSlingSkillShootOperation : Operation
{
    /// <summary>
    /// The bounce curve of the shot; with BounceCount 0 the skill shoots along its own curve.
    /// </summary>
    public Vector3 StartPoint;

    public Vector3 EndPoint;

    public float Height;

    public int BounceCount;

    public float Bounciness;

    public int RandomSeed;

    public override void Execute(Operator opr)
    {
        var owner = ((CharacterOperator)opr).Owner;
        var skill = owner.ComponentCache.GetComponent<SlingSkillBase>(false);
        if (skill == null)
        {
            return;
        }
        if (BounceCount > 0)
        {
            skill.Shoot(new BounceCurve(StartPoint, EndPoint, Height, BounceCount, Bounciness), RandomSeed);
        }
        else
        {
            skill.Shoot(skill.Curve, null);
        }
    }
}
