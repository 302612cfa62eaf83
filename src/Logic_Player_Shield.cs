/*
 * Player version of the character shield. It has a single hit point and no HP ring, and its stats
 * keep only defense. It mirrors fold, unfold and hit events onto the owner's sphere shield effect.
 * In each override the base logic runs first, and the effect call follows.
 */
using UnityEngine;

[RestorableClass]
public class Logic_Player_Shield : Logic_Character_Shield
{
    public Logic_Player_Shield() : base() { }

    public new Player Owner
    {
        get { return (Player)base.Owner; }
    }

    protected override float HPRingScale
    {
        get { return 2.5f; }
    }

    protected override bool UseHPRing
    {
        get { return false; }
    }

    public override void Init(CharacterParameter parameter)
    {
        base.Init(parameter);
        // Set after base.Init, so this value overrides whatever maximum the base initialisation
        // assigned.
        MaxHP = 1;
    }

    protected override void UnfoldImpl()
    {
        base.UnfoldImpl();
        Owner.Effect.BeginSphereShield();
    }

    protected override void FoldImpl()
    {
        base.FoldImpl();
        Owner.Effect.EndSphereShield();
    }

    public override BattleCharacterStats GetStats()
    {
        // Starts from the default stats and overrides only Defense, so the shield takes no
        // character-specific values.
        var stats = BattleCharacterStats.Default;
        // ディフェンスだけ残す
        stats.Defense = 1.0f;
        return stats;
    }

	public override void OnCharacterAttacked(CharacterBase attacker, int attackNumber)
	{
		base.OnCharacterAttacked(attacker, attackNumber);
		Owner.Effect.DamageSphereShield();
	}
}
