using UnityEngine;

/// <summary>
/// Punch_Scalingの制御プログラム
/// </summary>
public class PunchScaleTween : PunchTweenWrapperBase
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
    protected override void InitImpl( )
    {
        // Only scale is restored, so repeated punches on a counter do not keep growing it.
        this.resetPosition = false;
        this.resetScale    = true;
        this.resetRotation = false;
    }


    /// <summary>
    /// デモ用再生メソッド
    /// </summary>
    protected override void PlayImpl( )
    {
        // Punches scale using the settings built by the base class.
        iTween.PunchScale( this.gameObject, this.ResultHash );
    }
}
