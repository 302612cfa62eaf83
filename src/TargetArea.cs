/*
 * Base class for the target zone visuals. It keeps a shown flag and the zone's colour and alpha,
 * with Show, ShowImmediately, Hide and the fades switching between the states. Subclasses supply
 * the renderer, the hit test and the ShowImpl reveal animation. Everything acts on a child named
 * "Transform", which is found lazily. Dump writes position, rotation, scale and colour as float
 * arrays under four keys. Restore reads them back, and OnRestored then re-runs the reveal or hides
 * the renderer to match the restored shown flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/**
 * 目標領域を表示するためのクラスです。
 */
[RestorableClass]
public abstract class TargetArea : MonoBehaviour, IRestorable, IRestorationHandler
{
	//========================================
	//  定数
	//========================================
    /** 座標値のキー */
    private const string POSITION_KEY = "position";

    /** 回転値のキー */
    private const string ROTATION_KEY = "rotation";

    /** ローカルスケール値のキー */
    private const string LOCAL_SCALE_KEY = "localScale";

    /** 色のキー */
    private const string COLOR_KEY = "color";

	//========================================
	//  プロパティ
	//========================================
    /** 目標領域レンダラー */
    public abstract Renderer TargetRenderer { get; }

    /** 領域を表示しているか */
	[RestoreField("shown")] protected bool _shown;

    /** Transformはキャッシュしておく */
    private Transform _targetTransform;

	/** 領域の表示が消える場合のフェードアウト時間 */
	[RestoreField("fade_tween_duration")] public float FadeTweenDuration = 0.2f;

	/* フェード中に領域の透明度が蓄積されていたとしたら失われてしまうので保存しておく */
	[RestoreField("last_alpha")] protected float _lastAlpha = 1.0f;

	//========================================
	//  IRestorableの実装
	//========================================
    /** 活性状態の再現 */
    public virtual void Restore(List<RestorationStruct> dict)
    {
        // Each key is looked up by its first match, and the object is cast to a float array, so
        // the keys Dump wrote must be present.
        TargetTransform.position = Vector3Utils.CreateFromArray((float[]) dict.Where(c => c.key == POSITION_KEY).FirstOrDefault().obj);
        TargetTransform.rotation = QuaternionUtils.CreateFromArray((float[]) dict.Where(c => c.key == ROTATION_KEY).FirstOrDefault().obj);
        TargetTransform.localScale = Vector3Utils.CreateFromArray((float[]) dict.Where(c => c.key == LOCAL_SCALE_KEY).FirstOrDefault().obj);

        // Assigning through Color also sets _lastAlpha from the restored alpha.
        Color = ColorUtils.CreateFromArray((float[]) dict.Where(c => c.key == COLOR_KEY).FirstOrDefault().obj);
    }

    /** 値の取得 */
    public virtual IDictionary Dump()
    {
        // The four keys here match the four that Restore reads back.
        var dict = new Hashtable();
        dict.Add(POSITION_KEY, Vector3Utils.ToArray(TargetTransform.position));
        dict.Add(ROTATION_KEY, QuaternionUtils.ToArray(TargetTransform.rotation));
        dict.Add(LOCAL_SCALE_KEY, Vector3Utils.ToArray(TargetTransform.localScale));
        dict.Add(COLOR_KEY, ColorUtils.ToArray(Color));

        return dict;
    }

    /** 復元されたとき */
    public void OnRestored()
    {
        // _shown is restored through its RestoreField before this runs, so the zone's visibility
        // follows the saved state.
        if (_shown)
        {
            ShowImpl();
        }
        else
        {
		    TargetRenderer.enabled = false;
		}
    }

	//========================================
	//  メソッド
	//========================================
	// public
	//--------------------------------------

    public abstract bool IntersectsWith(Sphere sphere);

	/** インスタンスを表示する、表示、非表示とは別の概念 */
	public bool Shown
	{
		get { return _shown; }
		set {
		    _shown = value;
		    // Any tween named "fade" is stopped on each assignment, so Show, ShowImmediately and
		    // Hide cancel a fade that is still running.
		    iTween.StopByName(TargetTransform.gameObject, "fade");
		}
	}

	/** 領域の色 */
	public Color Color
	{
		get { return TargetRenderer.material.color; }
		set {
			TargetRenderer.material.color = value;
			// Keeping the alpha here lets ShowImmediately and FadeIn bring back the last opacity
			// that was set through this property.
			_lastAlpha = value.a;
		}// 前回の透明度情報
	}

    protected Transform TargetTransform
    {
        get
        {
            // Unity's object bool test also treats a destroyed transform as missing, which
            // triggers a new search.
            if (!_targetTransform)
			{
                // Find looks for a direct child named "Transform". If there is none, this returns
                // null, and every caller then throws.
                _targetTransform = this.transform.Find("Transform");
	        }
            return _targetTransform;
        }
    }

	protected abstract void ShowImpl();

	/** 非表示状態から表示状態にする、表示状態なら何もしない */
	public void Show(bool is_forced_complate = false)
	{
	    // A repeated Show while shown does nothing, so the reveal animation does not restart.
	    if (Shown) return;

	    TargetRenderer.enabled = true;

	    // The subclasses shown here call ShowImmediately inside ShowImpl, which restores the alpha
	    // and sets Shown before this method sets it again.
	    ShowImpl();

	    // This assignment also stops any fade tween, so a fade-out started earlier cannot hide the
	    // zone after Show.
	    Shown = true;

		// 演出が終了するのを待つタイミングに合わせて更新されるので
		if (is_forced_complate) 
			iTween.Complete(_targetTransform.gameObject);
	}

	/** 非表示状態から表示状態にする、表示状態なら何もしない */
	public void ShowImmediately()
	{
		if (Shown) return;

		// No animation runs here; the renderer becomes visible at its last stored opacity.
		TargetRenderer.enabled = true;

		// 最後のアルファを再現する
		Color color = TargetRenderer.material.color;
		// _lastAlpha is used in place of the material's current alpha, because a fade-out may have
		// left that alpha at 0.
		color.a = _lastAlpha;
		TargetRenderer.material.color = color;

		Shown = true;
	}

	/** 非表示 */
	public void Hide()
	{
	    // Hide only acts when the zone is shown, and it switches visibility off in one step.
	    if (!Shown) return;

	    TargetRenderer.enabled = false;
		Shown = false;
	}

	/** フェードイン */
	public void FadeIn()
	{
		if (Shown) return;

		var color = Color;
		// The fade-in aims for the stored alpha rather than full opacity.
		color.a = _lastAlpha; // 直前の透明度に合わせる

		var args = new Hashtable();
		args["name"] = "fade";
		args[COLOR_KEY] = color;
		args["time"] = FadeTweenDuration;
		// Shown stays false until the tween completes, so a second FadeIn during the fade starts
		// another tween.
		args["oncomplete"] = new System.Action(() => {
			_shown = true;
		});
		iTween.ColorTo(TargetTransform.gameObject, args);
	}

	/** フェードアウト */
	public void FadeOut(bool autoDestroy=false)
	{

		// FadeOut only acts when the zone is shown. Shown then stays true until the tween
		// completes.
		if (!Shown) return;

		var color = Color;
		color.a = 0.0f;

		var args = new Hashtable();
		args["name"] = "fade";
		args[COLOR_KEY] = color;
		args["time"] = FadeTweenDuration;
		// Setting the field directly, not through Shown, keeps the tween from stopping itself by
		// name.
		args["oncomplete"] = new System.Action(() => {
			_shown = false;
		});
		iTween.ColorTo(TargetTransform.gameObject, args);
	}
}
