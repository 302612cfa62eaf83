using UnityEngine;

/// <summary>
/// Punch_Positionの制御プログラム
/// </summary>
public class PunchPositionTween : PunchTweenWrapperBase
{
    // ----------------------------------------
    // constant member

    // ----------------------------------------
    // class member

    // ----------------------------------------
    // member

    // ----------------------------------------
    // property

    // ----------------------------------------
    // function

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void InitImpl()
    {
        // Only position is restored after the punch, so it returns to its resting place.
        this.resetPosition = true;
        this.resetScale    = false;
        this.resetRotation = false;
    }


    /// <summary>
    /// デモ用再生メソッド
    /// </summary>
    protected override void PlayImpl()
    {
        // Punches position using the settings built by the base class.
        iTween.PunchPosition( this.gameObject, this.ResultHash );

    }

}
