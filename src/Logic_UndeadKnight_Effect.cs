/*
 * Manages the undead knight's effects. Init prepares three effect sessions without starting any of
 * them. Logic_UndeadKnight_Status ends CoreEffect and begins CoreBreakEffect when the knight
 * finally dies, and OnDisable ends CoreEffect if it exists. Two one-shot helpers are provided: one
 * plays the attack hit together with its text effect, the other plays the resurrection effect and
 * returns its YieldInstruction so a coroutine can yield on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// UndeadKnightのエフェクト
/// </summary>
public class Logic_UndeadKnight_Effect : Logic_Character_Effect
{
    /// <summary>
    /// 浮遊進行エフェクト
    /// </summary>
    public EffectSession RunningTrailEffect { get; private set; }

    /// <summary>
    /// 核エフェクト
    /// </summary>
    public EffectSession CoreEffect { get; private set; }

    /// <summary>
    /// CoreBreak
    /// </summary>
    public EffectSession CoreBreakEffect { get; private set; }
	
	protected override IEnumerable<string> UniqueEffects
	{
		get
		{
            yield return Parameter.Skelton_Hit;
            yield return Parameter.Skelton_Gost;
            yield return Parameter.Skelton_Run;
            yield return Parameter.UndeadKnight_Ressurect;
            yield return Parameter.UndeadKnight_Die;
            yield return Parameter.UndeadKnight_AttackMoji;
            yield return Parameter.UndeadKnight_CoreBreak;
        }
	}

    /// <summary>
    /// 攻撃エフェクト
    /// </summary>
    public void AttackEffect(Vector3 position)
    {
        ActivateEffectOneShot(Parameter.Skelton_Hit, position);
        // Both one-shots play at the same point, and UndeadKnightAttackState passes in the
        // target's position.
        ActivateEffectOneShot(Parameter.UndeadKnight_AttackMoji, position);
    }

    public override void Init(CharacterParameter characterParameter)
    {
        base.Init(characterParameter);

        // セッション系準備
        RunningTrailEffect = new EffectSession(this, Parameter.Skelton_Run);
        // Creating a session does not begin it, so nothing plays until other code calls Begin.
        CoreEffect = new EffectSession(this, Parameter.Skelton_Gost);
        CoreBreakEffect = new EffectSession(this, Parameter.UndeadKnight_CoreBreak);
    }

    /// <summary>
    /// 蘇りエフェクト
    /// </summary>
    public YieldInstruction RessurectEffect()
    {
        return ActivateEffectOneShot(Parameter.UndeadKnight_Ressurect);
    }

    private void OnDisable()
    {
        // The sessions exist only after Init has run, which is why CoreEffect is checked for null.
        if(CoreEffect != null)
        {
            CoreEffect.End();
        }
    }
}
