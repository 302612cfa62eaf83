/*
 * The mushroom's version of the shared jump attack: it reports its attack number and a 5-tile
 * threshold for a second jump. Its jump and drop hooks toggle the Attack animator bool and play
 * the jump and drop effects. On landing it also plays a battle sound.
 */
using UnityEngine;

public class MushroomJumpAttackState :
    State_Character_JumpAttack
{
    public new Mushroom Owner
    {
        get { return ( Mushroom )base.Owner; }
    }

    protected override int AttackNumber
    {
        get { return Mushroom.ATTACK_NUMBERS.JUMP_ATTACK; }
    }

    protected override float SecondJumpMinRange
    {
        // 1回目のジャンプ後からプレイヤーへのフレーム数が
        // この距離（タイル数）以上だった場合は、
        // もう１回ジャンプする。
        get { return 5.0f; }
    }

    protected override void OnJump( int nth )
    {
        Owner.CacheAnimator.SetBool(
            AnimatorHashes.GetHash( "Attack" ), true );

        Owner.Effect.Jump();
    }

    protected override void OnDrop( int nth )
    {
        Owner.CacheAnimator.SetBool(
            AnimatorHashes.GetHash( "Attack" ), false );

        Owner.Effect.Drop();
        // Landing reuses the player's hammer attack sound from the shared sound parameters.
        Singleton< Sounds >.I.PlayBattleSE(
            Singleton< Sounds >.I.SEParameter.Player_AttackHummer );
    }
}
