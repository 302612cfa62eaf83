/*
 * Drives a progress gauge. Static setters find the instance, first from Awake and otherwise
 * through GUIManager, and store the completed count, the target count and a separate gauge
 * fraction. After data loads, OnUpdateSub redraws every frame. It scales and scrolls the bar from
 * SeparatelyProgress, shows up to five slimes by completion percentage with a one-time spring
 * animation, and prints the bar percentage. Once the completed count equals the target, it closes
 * and fires CloseAction once.
 */
using UnityEngine;

/// <summary>
/// ゲージの制御プログラム
/// </summary>
public class Progress : EX2D_GUIController
{
	// ---------------------------------------------------
	// constant member 

	// ---------------------------------------------------
	// class member 
    public static System.Action CloseAction;
	/// <summary>
	/// Set in Awake. The static setters look the menu up when this is still null.
	/// </summary>
	public static Progress sInstance;

	// ---------------------------------------------------
	// member 

    /// <summary>
    /// 別です。ゲージの割合です
    /// </summary>
    public float       SeparatelyProgress;

    /// <summary>
    /// ゲージ
    /// </summary>
    public exSprite    GaugeBar;

    /// <summary>
    /// ゲージ背景
    /// </summary>
    public exSpriteBorder    Background;

    /// <summary>
    /// 表示スライム
    /// </summary>
    public GameObject  Slime1;

    /// <summary>
    /// 表示スライム
    /// </summary>
    public GameObject  Slime2;
    
    /// <summary>
    /// 表示スライム
    /// </summary>
    public GameObject  Slime3;

    /// <summary>
    /// 表示スライム
    /// </summary>
    public GameObject  Slime4;

    /// <summary>
    /// 表示スライム
    /// </summary>
    public GameObject  Slime5;

    /// <summary>
    /// 達成数
    /// </summary>
    public   int                   Complated;

    /// <summary>
    /// 目標値
    /// </summary>
    public   int                   TargetTotalCount;

	// ---------------------------------------------------
	// property 
	public float Speed = 1.0f;

    bool isSlime1Springed;
    bool isSlime2Springed;
    bool isSlime3Springed;
    bool isSlime4Springed;
    bool isSlime5Springed;

    [SerializeField]
    TextMesh m_PercentText;
    [SerializeField]
    TextMesh m_CompletedText;
    [SerializeField]
    TextMesh m_TargetTotalCountText;

    // ---------------------------------------------------
    // function 
    /// <summary>
    /// 初期化です
    /// </summary>
    public void Awake()
    {
        InitializeGaugeBar( );
		sInstance = this;
    }

    protected override void OnLoadedData( )
    {
        InitializeGaugeBar( );
        EnableUpdateSub = true;
		base.OnLoadedData();
    }

    void InitializeGaugeBar( )
    {
		if (this.GaugeBar != null)
		{
            this.GaugeBar.scale = new Vector2( 0.0f, 1.0f );
			this.GaugeBar.Commit( );
		}
    }
	

	/// <summary>
	/// 開くときのアニメーションを再生します
	/// </summary>
	protected override void PlayOpenAnimation(string animationName)
	{
		// After the base open animation starts, the panel is put back at its parent's origin.
		base.PlayOpenAnimation(animationName);
		transform.localPosition=Vector3.zero;
	}

	/// <summary>
	/// 閉じるときのアニメーションを再生します
	/// </summary>
	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		// Closing also runs the transition animation of the same name on this object.
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

    /// <summary>
    /// 毎フレームの更新処理です
    /// </summary>
    protected override void OnUpdateSub( )
    {
        base.OnUpdateSub();

        // All slimes are hidden each frame and re-shown below by threshold, so a falling
        // percentage hides them again. The spring flags stay set, so an animation plays only the
        // first time its slime appears.
        Slime1.renderer.enabled = false;
        Slime2.renderer.enabled = false;
        Slime3.renderer.enabled = false;
        Slime4.renderer.enabled = false;
        Slime5.renderer.enabled = false;
        
        float scale = GaugeBar.scale.x;
        scale = SeparatelyProgress;

        scale = Mathf.Clamp01(scale);
        GaugeBar.scale = new Vector2(scale, 1.0f);

        Vector2 offset = GaugeBar.renderer.material.mainTextureOffset;
        // The texture offset moves 0.1 per frame, so the scroll speed follows the frame rate.
        offset.x -= 0.1f;
        GaugeBar.renderer.material.mainTextureOffset = offset;

        Vector2 scalling = GaugeBar.renderer.material.mainTextureScale;
        // Texture repeats follow the bar width, 15 for a full bar and 7.5 for half, so the pattern
        // density stays the same.
        scalling.x = (scale / 1) * 15;
        GaugeBar.renderer.material.mainTextureScale = scalling;

        GaugeBar.Commit( );

        // Example: 7 done out of 10 gives 70. Slimes 1 to 3 show (0 or more, over 35, over 55);
        // slime 4 needs over 75.
        int par = (int)( ( Complated / (float)(TargetTotalCount) ) * 100 );
        
        if( par >= 0 )
        {
            Slime1.renderer.enabled = true;
            if( isSlime1Springed == false )
            {
                isSlime1Springed=true;
                ((iTweenEvent) Slime1.GetComponent<iTweenEvent>()).Play( );
            }
        }
        
        if (par > 35)
        {
		Slime2.renderer.enabled = true;
            if( isSlime2Springed == false )
            {
                isSlime2Springed=true;
                ((iTweenEvent)Slime2.GetComponent<iTweenEvent>()).Play();
            }
        }
        if (par > 55)
        {
		Slime3.renderer.enabled = true;
            if( isSlime3Springed == false )
            {
                isSlime3Springed = true;
                ((iTweenEvent)Slime3.GetComponent<iTweenEvent>()).Play();
            }
        }
        if (par > 75)
        {
		Slime4.renderer.enabled = true;
            if( isSlime4Springed == false )
            {
                isSlime4Springed = true;
                ((iTweenEvent)Slime4.GetComponent<iTweenEvent>()).Play();
            }
        }
        if (par > 90)
        {
		Slime5.renderer.enabled = true;
            if( isSlime5Springed == false )
            {
                isSlime5Springed = true;
                ((iTweenEvent)Slime5.GetComponent<iTweenEvent>()).Play();
            }
        }
        // The text follows the bar fraction, not the counts. A SeparatelyProgress of 0.426 prints
        // "42%".
        par = Mathf.Clamp((int)(scale*100), 0, 100);
        m_PercentText.text = par.ToString()+"%";

        // CloseAction is cleared after the call, so it fires once even if this branch runs again.
        if( TargetTotalCount == Complated )
        {
			Close("None");
            if (CloseAction != null)
            {
                CloseAction();
                CloseAction = null;
            }
        }
    }

// ---------------------------------------------------
// property 
	public static void SetComplated(int complated)
	{
		if(sInstance==null)
		{
			sInstance = GUIManager.GetMenu<Progress>();
		}
		sInstance.m_SetComplated(complated);
	}

    public void m_SetComplated(int complated)
    {
        // A hidden gauge starts again from zero, so the first positive count plays the click.
        if (!gameObject.activeSelf) {
            this.Complated = 0;
        }

        // The click plays only on an increase; the punch tween plays on any change.
        if (this.Complated < complated) {
            Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Click, 1.0f, 1.0f);
        }
        m_CompletedText.text = complated.ToString();

        if (Complated != complated) {
            m_CompletedText.transform.GetComponent<PunchScaleTween>().Play();
        }
        this.Complated = complated;
    }



	public static void SetTargetTotalCount(int count)
	{
		if(sInstance==null)
		{
			sInstance = GUIManager.GetMenu<Progress>();
		}
		sInstance.m_SetTargetTotalCount(count);
	}

    public void m_SetTargetTotalCount(int count)
    {
        if (!gameObject.activeSelf) {
            this.TargetTotalCount = 0;
        }

        this.TargetTotalCount = count;

        // A target of 12 displays as "/12". The completed text is reset to "0", but the Complated
        // field is not.
        m_TargetTotalCountText.text = "/" + TargetTotalCount.ToString();
        m_CompletedText.text = "0";

    }


	public static void SetProgress(float separatelyProgress)
	{
		if(sInstance==null)
		{
			sInstance = GUIManager.GetMenu<Progress>();
		}
		sInstance.m_SetProgress(separatelyProgress);
	}

    private void m_SetProgress(float separatelyProgress)
    {
        if (!gameObject.activeSelf) {
            // A hidden gauge is collapsed at once, so it does not show its old width when reopened
            // before the next update.
            this.GaugeBar.scale = new Vector2(0.0f, 1.0f);
            this.GaugeBar.Commit();
        }
        SeparatelyProgress = separatelyProgress;
    }
}
