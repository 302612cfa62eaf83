/*
 * Eases Time.timeScale toward a target speed with iTween and, for any target other than 1, eases
 * it back to 1 afterwards; IsRunning stays true through both phases.
 */
using UnityEngine;
using System;

public class SlowmoController : Singleton<SlowmoController>
{
    #region Property

    /// <summary>
    /// スローモーション実行中フラグ
    /// </summary>
    public Boolean IsRunning { get; private set; }

    /// <summary>
    /// timeScaleが0の時は0，それ以外のときは(1/timeScale)を返す
    /// </summary>
    public float FixedTimeScale
	{
        get
		{  		
			// For example, a time scale of 0.5 gives 2.
			return Time.timeScale == 0 ? 0 : 1 / Time.timeScale;
		}
	}

	#endregion

	#region Method
	
	protected override void Initialize() {
	}

    /// <summary>
    /// スローモーション
    /// </summary>
    /// <param name="speed">スロー量。１を指定すると通常時間の速さになる</param>
    /// <param name="duration">スロー時間</param>
	public void Slow(float speed, float duration)
    {
        IsRunning = true;
		// 0にするとエラー
		if (speed == 0){
			speed = 0.001f;
		}
		// Stopping first lets a new call replace a running tween, which then starts from the
		// current scale.
		iTween.Stop (this.gameObject);
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"time"     		 	, duration,
			"from"	   			, Time.timeScale,
			"to"       			, speed,
			"easetype" 			, speed == 1 ? iTween.EaseType.easeInCirc : iTween.EaseType.easeOutCirc,
			"onupdate" 			, (Action<float>)((value) => {
				Time.timeScale = value;
				// Keeps the physics step in proportion to the time scale.
				Time.fixedDeltaTime = value * 0.02f;
	        }),
	        "oncomplete" 		, (Action)(() => {
				// もとに戻す
				if (speed != 1) {
					// Slow(0.2, 0.5) eases to 0.2, then calls itself with 1 to ease back; only the
					// second completion clears IsRunning.
					Slow (1f, duration);
				} else if (speed == 1) {
	                IsRunning = false;
	            }
	        })
		));
    }
    #endregion
}
