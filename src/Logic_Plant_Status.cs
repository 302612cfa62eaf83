/*
 * Handles the plant's death. Items are dropped explicitly, the plant is made immobile and its fan
 * area fades out, and any eaten target is spat out. Only after that spit-up finishes does the
 * plant mark itself withered, play the wither animation and gain a Reflector. IsWithered is what
 * makes the effect logic stop the idle effects.
 */
using UnityEngine;

public class Logic_Plant_Status : Logic_Monster_Status
{
    //
    // Member vars
    //

    public new Plant Owner
    {
        get { return ( Plant )base.Owner; }
    }

    /// <summary>
    /// Holds the eaten target until it is spat out; Die checks it to decide whether to spit up.
    /// </summary>
    public CharacterBase EatingTarget { get; set; }

    public bool IsWithered { get; private set; }

    //
    // Implementation of Logic_Character_Status
    //

    protected override bool AutoDropItems
    {
        get { return false; }
    }

    protected override bool DisableColliderIfCharacterDead
    {
        get { return false; }
    }

    protected override void Die()
    {
        base.Die();

        // アイテムはヌシの死亡時に得られる。
        DropItems( false );

        // 暗転中はヌシが動いてはいけない
        Owner.SpeedCounter.Immobile = true;
        Owner.FanArea.FadeOut( false );

        //死亡時のヌシが食べ物を食べているかどうか
        YieldInstruction spitupInstruction = null;
        // With no eaten target, the instruction stays null, and that null is what
        // InvokeAfterCoroutine receives.
        if ( Owner.Status.EatingTarget )
        {
            spitupInstruction = Owner.SpitUpTarget();
        }

        //ヌシが暗転し終わったら・吐き出すアニメーション終了後に
        //Witherアニメーション開始
        UnityUtils.InvokeAfterCoroutine( this, spitupInstruction, () =>
        {
            // Wither になりました状態を表す
            IsWithered = true;
            Owner.Animation.Wither();
            Owner.gameObject.AddComponent<Reflector>();
        } );
    }
}
