/*
 * Gives the undead knight two deaths. The first lethal Die call only marks it for resurrection,
 * stops it from moving and reveals its core. The next Die call, made while the counter is set,
 * runs the normal death and breaks the core. The overrides below stop the base class from
 * disabling colliders and dropping items, so the final death disables the main collider and drops
 * items itself.
 */
using UnityEngine;

/// <summary>
/// UndeadKnightステータス
/// </summary>
public class Logic_UndeadKnight_Status : Logic_Monster_Status
{
	public UndeadKnight Owner { get { return (UndeadKnight)base.Owner; } }

    /// <summary>
    /// キャラが死んだとき、モデルのコライダーを無効にするかどうか
    /// </summary>
	protected override bool DisableColliderIfCharacterDead
	{
		get
		{
			return false;
		}
	}

    /// <summary>
    /// キャラが死んだとき、スキルコライダーのコライダーを無効にするかどうか
    /// </summary>
    protected override bool DisableSkillColliderIfCharacterDead
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// キャラが死んだとき、アイテムをばら撒くか
    /// </summary>
    protected override bool AutoDropItems
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// 死ぬ
    /// </summary>
    protected override void Die()
    {
        // Example: the first call sees null and sets the counter to 1. A later call sees 1, clears
        // it and performs the real death.
        if(Owner.ResurrectionTrigger.RemainingTurnsToResurrect != null)
        {
            Owner.ResurrectionTrigger.RemainingTurnsToResurrect = null;

            base.Die();

            // コアを破壊
            Owner.CacheCollider.enabled = false;
            // The core's lasting effect is swapped for the core-break effect, which was prepared
            // but not started in Logic_UndeadKnight_Effect.Init.
            Owner.Effect.CoreEffect.End();
            Owner.Effect.CoreBreakEffect.Begin();

            Owner.StopRigidbody();
            Owner.FreezeRigidbody();

            DropItems(false);
            
            // 1秒後に非表示
            UnityUtils.InvokeAfterSeconds(this, 1,() => {
                gameObject.SetActive(false);
            });
        }
        // 最初の死亡
        else
        {
            Owner.ResurrectionTrigger.RemainingTurnsToResurrect = 1;
            Owner.SpeedCounter.Immobile = true;
            Owner.Core.Reveal();
        }
    }
}
