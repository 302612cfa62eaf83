/*
 * Scrolls content held by a generated child transform named ScrollViewContent, which Add fills and
 * which is the only thing moved. Callers feed drag deltas into Scroll, which acts only when a
 * GUI-camera raycast hits this view or its children. Scroll moves the content along the chosen
 * axis and records scaled deltas in a sliding sample list. LateUpdate reads the touch or mouse
 * phase each frame and pads the samples with a zero. While input is stationary or a page move is
 * pending, it either eases to a target page (Paging) or coasts by the mean delta and springs back
 * inside the content bounds (Normal, Bounce_Paging). The component turns itself on while moving
 * and off when motion falls below a threshold, and Update mutes button sounds through the helper
 * while IsScrolling holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum EX2D_ScrollView_ScrollType
{
	Normal,			//通常
	Paging,			//ページング
	Bounce_Paging,
	Bounce_Paging_Listener,
}

public enum EX2D_ScrollView_Direction
{
	Horizontal,
	Vertical
}

/// <summary>
/// ページスクロールした時に呼ばれる
/// </summary>
/// <param name="aPageIndex"> ページ </param>
public delegate void EX2D_ScrollView_PageScrolled(EX2D_ScrollView aScrollView, int aPageIndex);

		
/// <summary>
/// The raycast in Scroll only accepts hits on this transform or its children, so the BoxCollider is
/// what makes the view touchable.
/// </summary>
[RequireComponent(typeof(EX2D_ScrollView_Helper))]
[RequireComponent(typeof(BoxCollider))]
public class EX2D_ScrollView : MonoBehaviour
{
    public EX2D_ScrollView_Direction direction;

    //スクロールタイプ
    public EX2D_ScrollView_ScrollType ScrollType = EX2D_ScrollView_ScrollType.Normal;

    //バウンシング
    public float BounceSpeed = 5.0f;

    //動いているか判定する感度
    public float SleepMagnitude = 0.05f;
    //サンプリングの回数
    public int SamplingCount = 30;
    //動いていると判定する速さ
    private float mVelocityTouchEnabled = 10;

    //ページの現在インデックス
    public int CurrentPage;
    //最大ページ数
    public int MaxPage;
    //ページ移動を目指している
    public int mTargetPage = -1;

    /// <summary>
    /// Visible size in local units. One page is its x when horizontal and its y when vertical.
    /// </summary>
    private Vector2 _scrollViewSize;
    /// <summary>
    /// Full content size. Normal scrolling keeps x within [-(content.x - view.x), 0] and y within
    /// [0, content.y].
    /// </summary>
    private Vector2 m_ScrollContentSize;
    /// <summary>
    /// Raised from CheckIsTransformUpdated when ScrollViewSize or the world position differs from
    /// the previous check.
    /// </summary>
    public event Action<EX2D_ScrollView> ScrollViewTransformModified;
    //スクロールしたときに呼ばれるコールバック
    public EX2D_ScrollView_PageScrolled CallBackPageScrolled;

    private EX2D_ScrollView_Helper m_helper;
    
	private GameObject mEmptyGameObject;
	private Transform mLocatorTransform;

	public Vector3 mTouchStartPosition;
	/// <summary>
	/// Holds at most SamplingCount recent deltas. Scroll adds drag deltas times BounceSpeed and
	/// LateUpdate adds a zero every frame, so the mean decays after release and produces the
	/// coasting.
	/// </summary>
	private List<Vector3> mDeltaPositionList;

	/// <summary>
	/// True while a MoveToPage move is under way. It keeps LateUpdate easing even while a finger is
	/// down, and it blocks the snap-on-release.
	/// </summary>
	public bool mIsMovePage = false;

	/// <summary>
	/// Supplies the camera and layer mask for the hit test in Scroll, so it must be set before
	/// Scroll is called.
	/// </summary>
	public EX2D_GUIController Panel;
    public float ScrollViewContentZ = 0f;
    public float ScrollViewContentScale = 1.0f;

    /// <summary>
    /// Phase from the previous LateUpdate. IsScrolling and the rule that keeps a paused drag Moved
    /// both read it.
    /// </summary>
    private TouchPhase m_LastPhase = TouchPhase.Ended;

    #region イベントリスナー

    private Action m_CallbackPrevPage;
    private Action m_CallbackNextPage;

    /// <summary>
    /// Content position when the last press began and in the latest frame. IsScrolling compares the
    /// two to tell a drag from a tap.
    /// </summary>
    private Vector3 m_PosSt;
    private Vector3 m_PosEd;

    #endregion

    public Vector2 ScrollViewSize {
        get { return _scrollViewSize; }
        set {
            // LateUpdate does not run while the component is disabled, so the setter runs the
            // change check itself to still raise ScrollViewTransformModified.
            _scrollViewSize = value;
            if (!this.enabled)
                CheckIsTransformUpdated();
        }
    }
    public Vector2 ScrollContentSize { get { return m_ScrollContentSize; } set { m_ScrollContentSize = value; } }
    /// <summary>
    /// Scales the threshold by Screen.height/800 for vertical views or Screen.width/480 for
    /// horizontal ones. For example, a vertical view on a 1920-high screen turns 0.05 into 0.05 *
    /// 2.4 = 0.12.
    /// </summary>
    public float SleepMagni { get { return SleepMagnitude * (direction == EX2D_ScrollView_Direction.Vertical ? Screen.height / 800.0f : Screen.width / 480.0f); } }
	/// <summary>
	/// Same scaling for the speed above which IsScrolling reports movement. The setter stores the
	/// unscaled value.
	/// </summary>
	public float VelocityTouchEnabled { get { return mVelocityTouchEnabled * (direction == EX2D_ScrollView_Direction.Vertical ? Screen.height / 800.0f : Screen.width / 480.0f); } set { mVelocityTouchEnabled = value; } }

    public EX2D_ScrollView_Helper Helper
    {
        get
        {
            // Fetched lazily. RequireComponent guarantees the component is on the object.
            if (m_helper == null)
                m_helper = GetComponent<EX2D_ScrollView_Helper>();
            return m_helper;
        }
    }

    public Transform LocatorTransform { get { return mLocatorTransform; } }
	
	
	public void OnDrawGizmos()
	{
	    Gizmos.color = Color.red;
		// Draws the view bounds in the editor as a red box sized by ScrollViewSize times the world
		// scale.
		Gizmos.DrawWireCube(this.transform.position, (Vector3)Vector2.Scale(ScrollViewSize, this.transform.lossyScale));

        if (Application.isPlaying) return;
	}

    /// <summary>
    /// Walks up the parents and binds Panel to the nearest EX2D_GUIController ancestor. It stops
    /// without binding when it reaches the root.
    /// </summary>
    private void findParentAndBind(Transform transform) {
        if (transform.parent == null) return;
        if (transform.parent.GetComponent<EX2D_GUIController>() != null) {
            Panel = transform.parent.GetComponent<EX2D_GUIController>();
        } else {
            findParentAndBind(transform.parent);
        }
    }

    public void Start()
	{
        // Scroll and LateUpdate use this list without a null check, so both depend on Start having
        // run.
        mDeltaPositionList = new List<Vector3>( SamplingCount );
	
	    AddLocatorTransform();
	}

	public void ResetScrollPos()
	{
        // Jumps the content to the local origin and drops the samples so no coasting follows, then
        // notifies the helper.
        if (mLocatorTransform != null)
        {
            mLocatorTransform.transform.localPosition = Vector3.zero;
            if (mDeltaPositionList != null && mDeltaPositionList.Count > 0) mDeltaPositionList.Clear();
        }

        Helper.OnScrollPosReseted();
	}

	private void AddLocatorTransform()
	{
		// Creates the holder only once, under this view, at ScrollViewContentZ depth and with
		// ScrollViewContentScale on x and y. Later calls do nothing.
		if (mLocatorTransform == null)
		{
			GameObject obj = new GameObject();
			mLocatorTransform = obj.transform;
            new List<MonoBehaviour>(mLocatorTransform.GetComponentsInChildren<MonoBehaviour>()).ForEach((MonoBehaviour aMonoBehaviour) => { Destroy(aMonoBehaviour); });
			mLocatorTransform.name = "ScrollViewContent";
			mLocatorTransform.transform.parent = this.transform;
            mLocatorTransform.transform.localPosition = new Vector3(0, 0, ScrollViewContentZ);
            mLocatorTransform.transform.localScale = new Vector3(ScrollViewContentScale, ScrollViewContentScale, 1);
		}
	}

    /// <summary>
    /// Tweens only the coordinate for the view's axis to position, keeping the other one, with
    /// easeOutExpo. A null callback is replaced by an empty action.
    /// </summary>
    public void SetScrollPositionWithTween(float position, float duration
                                           , Action onTweenFinished)       
    {
        var x = LocatorTransform.localPosition.x;
        var y = LocatorTransform.localPosition.y;

        if (direction == EX2D_ScrollView_Direction.Vertical)
        {
            y = position;
        }
        else
        {
            x = position;
        }

        if (onTweenFinished == null)
        {
            onTweenFinished = () => { };
        }

        iTween.MoveTo(LocatorTransform.gameObject,
                      iTween.Hash("x", x, 
                                  "y", y,
                                  "time", duration,
                                  "islocal", true,
                                  "easetype", iTween.EaseType.easeOutExpo,
                                  "looptype", iTween.LoopType.none,
                                  "oncomplete", onTweenFinished));
    }    

	/// <summary>
	/// ScrollViewを追加します。
	/// </summary>
	public void Add(GameObject aGO)
	{
		// Makes sure the holder exists, since Add may run before Start.
		AddLocatorTransform();

		aGO.transform.parent = mLocatorTransform;
		// Setting parent keeps world scale, so the scale is reset to one to stop the holder's
		// scale being folded into the child.
		aGO.transform.localScale = Vector3.one;
	}

	public void SetScrollOffset(Vector2 aScrollOffset)
	{
	}

    /// <summary>
    /// Content local y divided by content height, for example 250 of 1000 gives 0.25. A zero height
    /// gives Infinity or NaN.
    /// </summary>
    public float GetScrollPosition() {
        return mLocatorTransform.transform.localPosition.y / ScrollContentSize.y;
    }

	/// <summary>
	/// ページインデックスを指定して移動させます。
	/// </summary>
	/// <param name="iPageIndex">移動先のページインデックスを指定します</param>
	public void SetPageIndex(int iPageIndex)
	{
		//Scroll位置の獲得
		Vector3 nowPosition = mLocatorTransform.transform.localPosition;
		// Jumps without animation and without clamping the index. Horizontal pages move content
		// left, so page 2 in a 480-wide view puts x at -960. Vertical pages move it up, so page 2
		// in an 800-high view puts y at 1600.
		Vector3 changePosition = nowPosition;

		if(direction == EX2D_ScrollView_Direction.Horizontal)
		{
			//ベクトルを代入
			changePosition.x = iPageIndex * ScrollViewSize.x * -1;
		}else{
			changePosition.y = iPageIndex * ScrollViewSize.y;
		}
		
		mTargetPage = iPageIndex;
		mLocatorTransform.transform.localPosition = changePosition;
        CurrentPage = iPageIndex;
        if (CallBackPageScrolled != null)
            CallBackPageScrolled(this, CurrentPage);
	}

	/// <summary>
	/// ページの移動を始めます。
	/// </summary>
	/// <param name="iPageIndex">移動先のページインデックスを指定します</param>
	public void MoveToPage(int iPageIndex)
	{
        // Only records the target and wakes the component, and LateUpdate does the easing in
        // Paging mode. The callback fires now with the requested page, before CurrentPage changes,
        // and the index is not clamped here.
        mTargetPage = iPageIndex;
        enabled = true;
        mIsMovePage = true;
		if(CallBackPageScrolled != null)
		{
            CallBackPageScrolled.Invoke(this, iPageIndex);
		}
	}

    /// <summary>
    /// 次のページ
    /// </summary>
    public void NextPage()
    {
        // Counts from a pending target if there is one, so repeated taps add up. A target of 2
        // gives 3 even while CurrentPage is still 1. The result is clamped to [0, MaxPage - 1].
        int page = 0;
        if (mTargetPage > -1) {
            page = mTargetPage + 1;
        } else {
            page = CurrentPage + 1;
        }
        page = Mathf.Clamp(page, 0, MaxPage - 1);
        MoveToPage(page);
    }

    /// <summary>
    /// 前のページ
    /// </summary>
    public void PrevPage()
    {
        // Same rule as NextPage, going back one page.
        int page = 0;
        if (mTargetPage > -1)
        {
            page = mTargetPage - 1;
        }
        else
        {
            page = CurrentPage - 1;
        }
        page = Mathf.Clamp(page, 0, MaxPage - 1);
        MoveToPage(page);
    }

    /// <summary>
    /// スクロールする時に呼ぶ
    /// </summary>
    /// <param name="deltaPosition"></param>
    public void Scroll(Vector3 inputPosition, Vector3 deltaPosition)
    {
		if(!this.enabled && deltaPosition.magnitude > SleepMagni)	//動き出した瞬間
		{
			mTouchStartPosition = Input.mousePosition;
		}
		
		if(mTouchStartPosition != Vector3.zero)
		{
			mTouchStartPosition = Vector3.zero;
		}
		
		//コリジョン外を触っていたら何もしない
	    Ray r = Panel.GUICamera.ScreenPointToRay( inputPosition );
	    RaycastHit hit;
	    // Ignores the delta unless the first hit within 3000 units on the GUI layers is this view
	    // or a child of it. Drags over other widgets or empty space therefore do not scroll it.
	    if ( Physics.Raycast( r, out hit, 3000.0f, Panel.GUILayerMask.value ) )
        {
	        if (hit.collider.transform != this.transform && !hit.collider.transform.IsChildOf(this.transform))
            {
	            return;
	        }
	    }
	    else
        {
	        return;
	    }

        // Waking the component lets LateUpdate run the coasting and bounds logic.
        this.enabled = true;

		// The raw delta is stored before axis filtering, and LateUpdate filters the mean instead.
		mDeltaPositionList.Add(deltaPosition * BounceSpeed);
		if(mDeltaPositionList.Count > SamplingCount)
		{
			mDeltaPositionList.RemoveAt(0);
		}
		
		//ベクトルの取得
		if(direction == EX2D_ScrollView_Direction.Horizontal)
		{
			//ベクトルを代入
			deltaPosition.y = 0;
		}
		else
		{
			// Only the view's axis moves. Translate works in the content's own space.
			deltaPosition.x = 0;
		}
		
		//ベクトルを加算して移動
		mLocatorTransform.transform.Translate(deltaPosition);
    }

    /// <summary>
	/// スクロールしているかをチェックする
	/// </summary>
	/// <returns>scrolling</returns>
	public bool IsScrolling()
	{
        // Before Start there are no samples, so this reports not scrolling.
        if (mDeltaPositionList == null) return false;

		// センチ単位で動きが検知されたらスクロール中とする。
		if(m_LastPhase == TouchPhase.Moved)
		{
			// During a drag, content that has moved more than the threshold since the press
			// counts, for example 15 units against 10.
			if((m_PosEd - m_PosSt).magnitude > VelocityTouchEnabled)
			{
				return true;
			}
		}

		//移動中の判定
		if(mDeltaPositionList.Count > 0)
		{
			//速さの計算
			var moveSpeed_Average = mDeltaPositionList.Average(c => c.magnitude);
			// For example, 30 samples with three of 120 and the rest zero have a mean of 12, which
			// is above a threshold of 10.
			if (moveSpeed_Average > VelocityTouchEnabled)
			{
				return true;
			}
		}

		return false;
	}

    public void CheckIsTransformUpdated()
    {
        // Compares with the values cached at the last check and then caches the new ones. The
        // first check compares against zero vectors.
        var isSizeUpdated = ScrollViewSize != previousSize;
        var isPositionUpdated = transform.position != previousPosition;
        if (isSizeUpdated || isPositionUpdated)
        {
            if (ScrollViewTransformModified != null)
            {
                ScrollViewTransformModified(this);
            }
        }
        previousSize = ScrollViewSize;
        previousPosition = transform.position;
    }

    private Vector2 previousSize;
    private Vector3 previousPosition;
    /// <summary>
    /// Edge detector so Update switches sounds once per change rather than every frame.
    /// </summary>
    private bool wasScrollingInPreviousFrame;

    private void OnEnable()
    {
        // Checks again on wake, since a position change while disabled raised nothing. It also
        // resets the edge detector so an ongoing scroll mutes sounds again.
        CheckIsTransformUpdated();
        wasScrollingInPreviousFrame = false;
    }

    private void SetAllButtonsSoundEnable(bool enable)
    {
        Helper.SetButtonsSoundEnable(enable);
    }

    void Update()
    {
        // Mutes button sounds on the frame scrolling starts and restores them on the frame it
        // stops.
        var scrolling = IsScrolling();
        if (!wasScrollingInPreviousFrame && scrolling)
        {
            SetAllButtonsSoundEnable(false);
        }
        else if (wasScrollingInPreviousFrame && !scrolling)
        {
            SetAllButtonsSoundEnable(true);
        }
        wasScrollingInPreviousFrame = scrolling;
    }

    public void LateUpdate()
    {
        // Runs first so listeners see size or position changes even on frames the content does not
        // move.
        CheckIsTransformUpdated();

        // Stationary is kept only when there is no touch and no mouse press, release or hold, so
        // coasting runs after lift-off.
        var phase = TouchPhase.Stationary;
        if (Input.touchCount > 0) {
            phase = Input.GetTouch(0).phase;
            // A touch that pauses mid-drag stays Moved, so holding still does not start coasting.
            if (phase == TouchPhase.Stationary && m_LastPhase == TouchPhase.Moved) {
                phase = TouchPhase.Moved;
            }
        } else if (Input.GetMouseButtonDown(0)) {
            phase = TouchPhase.Began;
        } else if (Input.GetMouseButtonUp(0)) {
            phase = TouchPhase.Ended;
            // A mouse release also restores button sounds at once.
            SetAllButtonsSoundEnable(true);
        } else if (Input.GetMouseButton(0)) {
            phase = TouchPhase.Moved;
        }

        // Padding with a zero makes the mean decay. With 30 slots, one sample of 300 and 29 zeros
        // average 10, and the sample drops out after 30 frames.
        mDeltaPositionList.Add(Vector3.zero);

        if (mDeltaPositionList.Count > SamplingCount) {
            mDeltaPositionList.RemoveAt(0);
        }

        // On release in Paging mode with no MoveToPage pending, the offset is rounded to the
        // nearest page. Horizontally, x -700 in a 480 view gives round(-1.46) = -1, which is
        // negated to page 1.
        if (phase == TouchPhase.Ended && !mIsMovePage && ScrollType == EX2D_ScrollView_ScrollType.Paging) {
            Vector3 vec = mLocatorTransform.transform.localPosition;
            int page;

            if (direction == EX2D_ScrollView_Direction.Horizontal) {
                page = Mathf.RoundToInt(vec.x / ScrollViewSize.x);
                mTargetPage = page * -1;
            } else {
                page = Mathf.RoundToInt(vec.y / ScrollViewSize.y);
                mTargetPage = page;
            }

            // The page is clamped and reported now, before the easing below reaches it.
            mTargetPage = Mathf.Clamp(mTargetPage, 0, MaxPage - 1);
            CurrentPage = mTargetPage;
            if (CallBackPageScrolled != null)
                CallBackPageScrolled(this, CurrentPage);
        }

        // Free motion runs only while nothing is held or a page move is pending. During a drag,
        // Scroll moves the content directly.
        if (phase == TouchPhase.Stationary || mIsMovePage) {
            var average = Vector3.zero;

            foreach (var delta in mDeltaPositionList) {
                average += delta;
            }
            average = average / mDeltaPositionList.Count;

            //ベクトルの取得
            if (direction == EX2D_ScrollView_Direction.Horizontal) {
                //ベクトルを代入
                average.y = 0.0f;
            } else {
                average.x = 0.0f;
            }

            if (ScrollType == EX2D_ScrollView_ScrollType.Paging) {
                // Closes a BounceSpeed * deltaTime share of the remaining gap each frame, about 8%
                // per frame at 60 fps with speed 5.
                if (mTargetPage != -1) {
                    //そのページまで進める
                    var cur = mLocatorTransform.transform.localPosition;
                    var target = cur;
                    if (direction == EX2D_ScrollView_Direction.Horizontal) {
                        target.x = mTargetPage * ScrollViewSize.x * -1;
                    } else {
                        target.y = mTargetPage * ScrollViewSize.y;
                    }

                    var diff = Vector3.Lerp(cur, target, Time.deltaTime * BounceSpeed);
                    mLocatorTransform.transform.localPosition = diff;
                    // Stops when a frame's step is under SleepMagni times the length of
                    // Vector3.one (about 1.73). It then commits the page and puts the view to
                    // sleep.
                    if ((diff - cur).magnitude < (Vector3.one.magnitude * SleepMagni)) {
                        //終了
                        CurrentPage = mTargetPage;
                        mTargetPage = -1;
                        mIsMovePage = false;
                        this.enabled = false;
                    }
                } else {
                    //ベクトルを加算して移動
                    mLocatorTransform.Translate(average);
                }
            } else if (ScrollType == EX2D_ScrollView_ScrollType.Normal ||
                       ScrollType == EX2D_ScrollView_ScrollType.Bounce_Paging) {


                // Outside the bounds the target is the nearest edge. Inside, it is the current
                // position plus the mean delta. Easing toward it makes overscroll spring back.
                var cur = mLocatorTransform.transform.localPosition;
                var target = cur;
                if (direction == EX2D_ScrollView_Direction.Horizontal) {
                    // For example, content 1200 wide in a 480 view gives a left limit of -720.
                    var x = (ScrollContentSize.x - ScrollViewSize.x) * -1;
                    if (mLocatorTransform.transform.localPosition.x < x) {
                        target.x = x;
                    } else if (mLocatorTransform.transform.localPosition.x > 0.0f) {
                        target.x = 0;
                    } else {
                        target += average;
                    }

                } else {
                    // Positive means the content is pushed past its height. With height 1000 and y
                    // 1040 the overshoot is 40, which beats the default PagingLimit of 30, so the
                    // next-page callback fires on every frame it stays there.
                    var paging_limit = mLocatorTransform.transform.localPosition.y - ScrollContentSize.y;
                    if (paging_limit > 0) {
                        target.y = ScrollContentSize.y;
                        if (CallbackNextPaging != null) {
                            if (PagingLimit < Mathf.Abs(paging_limit)) {
                                CallbackNextPaging.Invoke();
                            }
                        }
                    } else if (mLocatorTransform.transform.localPosition.y < 0.0f) {
                        if (CallbackPrevPaging != null) {
                            // The previous callback fires while the overshoot above the top
                            // exceeds PagingLimit, like the next-page case.
                            if (PagingLimit < Mathf.Abs(mLocatorTransform.transform.localPosition.y)) {
                                CallbackPrevPaging.Invoke();
                            }
                        }
                        target.y = 0;
                    } else {
                        target += average;
                    }
                }

                var diff = Vector3.Lerp(cur, target, Time.deltaTime * BounceSpeed);

                // Sleeps once a frame's step is under SleepMagni, clearing press positions and
                // samples so the next wake starts with no stale motion.
                if ((diff - cur).magnitude < SleepMagni) {
                    this.enabled = false;
                    mIsMovePage = false;

                    m_PosSt = Vector3.zero;
                    m_PosEd = Vector3.zero;
                    mDeltaPositionList.Clear();
                }
                // The eased position is still applied on the sleeping frame, so the last small
                // step lands.
                mLocatorTransform.transform.localPosition = diff;
                }
            }

        // A new press drops the old momentum and records the start for the drag-distance test in
        // IsScrolling.
        if (phase == TouchPhase.Began) {
            mDeltaPositionList.Clear();
            m_PosSt = mLocatorTransform.transform.localPosition;
            m_PosEd = m_PosSt;
        } else {
            m_PosEd = mLocatorTransform.transform.localPosition;
        }

        m_LastPhase = phase;
    }

    #region イベントリスナー

    /// <summary>
    /// Called from LateUpdate while vertical content sits below zero or past its height by more
    /// than PagingLimit. If unset, nothing is called.
    /// </summary>
    public Action CallbackPrevPaging { set { m_CallbackPrevPage = value; } get { return m_CallbackPrevPage; } }
    public Action CallbackNextPaging { set { m_CallbackNextPage = value; } get { return m_CallbackNextPage; } }

    [SerializeField]
    private float m_PagingLimit = 30f;
    /// <summary>
    /// Local-unit distance that vertical overscroll must exceed before a paging callback fires.
    /// </summary>
    public float PagingLimit
    {
        set { m_PagingLimit = value; }
        get { return m_PagingLimit; }
    }

    #endregion
}
