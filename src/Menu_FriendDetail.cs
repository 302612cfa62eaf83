/*
 * Shows a detail panel for one friend, with name, last login, appeal text, level and stats, a
 * rotatable 3D character model and follow-related buttons. Callers pass the friend and follow
 * flags to SetFriendInfo and the button actions to SetDelegates before opening. LoadAPIData sets
 * the stat icons, and OnLoadedData draws everything from the cached values. The buttons only
 * forward the cached friend to those delegates. Closing plays the tweens back to their initial
 * state, then Closing calls the close delegate, drops all delegates and closes the panel.
 */
using UnityEngine;

public class Menu_FriendDetail : EX2D_GUIController
{
    /// <summary>
    /// Actions supplied by SetDelegates; each may be null and is cleared by Closing, so they must
    /// be set again for each opening.
    /// </summary>
    private System.Action<FriendModel> ButtonSendMessagePressed = null;
    private System.Action<FriendModel> ButtonFollowPressed = null;
    private System.Action<FriendModel> ButtonUnfollowPressed = null;
    private System.Action DetailMenuClosed = null;

    // 各キャラクターアイコン.
    private EquipmentStatusIconText levelIconText
    {
        // Each of these properties resolves its instance through the matching PrefabLocator on
        // every access.
        get
        {
            return _levelIconTextLocator.GetInstance<EquipmentStatusIconText>();
        }
    }
    private EquipmentStatusIconText atkIconText
    {
        get
        {
            return _atkIconTextLocator.GetInstance<EquipmentStatusIconText>();
        }
    }
    private EquipmentStatusIconText hpIconText
    {
        get
        {
            return _hpIconTextLocator.GetInstance<EquipmentStatusIconText>();
        }
    }
    private EquipmentStatusIconText defIconText
    {
        get
        {
            return _defIconTextLocator.GetInstance<EquipmentStatusIconText>();
        }
    }
    private EquipmentDetailModel friendDetailModel
    {
        get
        {
            return _friendDetailModelLocator.GetInstance<EquipmentDetailModel>();
        }
    }

    [SerializeField] PrefabLocator _levelIconTextLocator;
    [SerializeField] PrefabLocator _atkIconTextLocator;
    [SerializeField] PrefabLocator _hpIconTextLocator;
    [SerializeField] PrefabLocator _defIconTextLocator;

    [SerializeField] PrefabLocator _friendDetailModelLocator;

    [SerializeField] TextMesh textCharacterName; // キャラクター名
    [SerializeField] TextMesh textLastLoginTime; // 最終ログイン時間
    [SerializeField] TextMesh textAppealMessage; // アピールメッセージ

    [SerializeField] exSprite iconMutual; // 相互フォローアイコン.
    [SerializeField] EX2D_Button buttonSendMessage; // メッセージ送信ボタン
    [SerializeField] EX2D_Button buttonFollow; // フォローボタン
    [SerializeField] EX2D_Button buttonUnfollow; // フォロー解除ボタン
    [SerializeField] EX2D_Button buttonClose; // 閉じるボタン

    // アニメーション関連.
    [SerializeField] ToggleColorTweener bgMaskTween;
    [SerializeField] ToggleTransformTweener buttonCloseTween;
    [SerializeField] ToggleTransformTweener windowTween;
    [SerializeField] ToggleTransformTweener friendModelTween;

    // キャッシュ用
    FriendModel cachedFriendModel = null;
    /// <summary>
    /// Written only by SetFriendInfo and read by ShowViews; isFollowing means the user follows this
    /// friend and isFollowed that the friend follows the user.
    /// </summary>
    bool cachedIsFollowing = false;
    bool cachedIsFollowed = false;

    /// <summary>
    /// True while the closing tweens run; the follow, unfollow and message handlers and the back
    /// key do nothing then.
    /// </summary>
    bool isClosing = false;
    TextMeshScroller textScroll = null;

    /// <summary>
    /// When true, ShowViews hides both follow buttons after laying them out, leaving only the
    /// message button and the mutual icon.
    /// </summary>
    private bool m_IsHideFollow = false;

    public bool IsHideFollow
    {
        get
        {
            return m_IsHideFollow;
        }
        set
        {
            m_IsHideFollow = value;
        }
    }

    /// <summary>
    /// Buttons are wired once here to private handlers, which reach the caller's actions through
    /// the delegate fields.
    /// </summary>
    void Awake()
    {
        buttonClose.SetOnPressedDelegate(OnButtonClosePressed);
        buttonFollow.SetOnPressedDelegate(OnButtonFollowPressed);
        buttonUnfollow.SetOnPressedDelegate(OnButtonUnfollowPressed);
        buttonSendMessage.SetOnPressedDelegate(OnButtonSendMessagePressed);
    }

    private void Initialize()
    {
        levelIconText.SetIconIndex(StatusIconIndex.LEVEL);
        atkIconText.SetIconIndex(StatusIconIndex.ATK);
        hpIconText.SetIconIndex(StatusIconIndex.HP);
        defIconText.SetIconIndex(StatusIconIndex.DEF);
    }

    /// <summary>
    /// Fills every view from the cached friend, so SetFriendInfo must have run first. If the user
    /// follows the friend and is followed back, it shows the mutual icon, the message button on the
    /// left and unfollow on the right. Following only shows unfollow centred; otherwise follow is
    /// centred.
    /// </summary>
    private void ShowViews()
    {
        textCharacterName.text = cachedFriendModel.name;
        textLastLoginTime.text = TimeUtil.GetElapsedTimeText(cachedFriendModel.lastLoginAt);
        textAppealMessage.text = cachedFriendModel.appeal;

        levelIconText.SetText(cachedFriendModel.lv.ToString());
        atkIconText.SetText(cachedFriendModel.chara.GetAtkIncludingPassiveSkill().ToString());
        hpIconText.SetText(cachedFriendModel.chara.GetHpIncludingPassiveSkill().ToString());
        defIconText.SetText(cachedFriendModel.chara.GetDefIncludingPassiveSkill().ToString());

        friendDetailModel.SetModelInfo(cachedFriendModel.chara, null, null, null, cachedFriendModel.chara.weapon.ToWeaponParameter().GetWeaponType());
        // The model stays hidden until its head equipment has loaded; then a MaskedObject is added
        // if missing and the model is shown.
        friendDetailModel.uiPlayer.gameObject.SetActive(false);
        friendDetailModel.StartLoad(
          EQUIPMENT_TYPE.HEAD,
          LayerMaskDef.GUIOverClip,
          delegate(GameObject obj) {
              if (obj.GetComponent<MaskedObject>() == null) {
                  obj.AddComponent<MaskedObject>();
              }

              friendDetailModel.uiPlayer.gameObject.SetActive(true);
          }
        );

        bool isMutual = cachedIsFollowing && cachedIsFollowed;

        // フォロー状態に応じて表示変える
        iconMutual.gameObject.SetActive(isMutual);
        buttonSendMessage.gameObject.SetActive(isMutual);
        buttonFollow.gameObject.SetActive(!cachedIsFollowing);
        buttonUnfollow.gameObject.SetActive(cachedIsFollowing);

        // 相互フォローだったらメッセージボタンが左にずれる.
        if (isMutual)
        {
            buttonSendMessage.GetComponent<ToggleTransformTweener>().Set("Left");
            buttonFollow.GetComponent<ToggleTransformTweener>().Set("Right");
            buttonUnfollow.GetComponent<ToggleTransformTweener>().Set("Right");
        }
        else
        {
            buttonSendMessage.GetComponent<ToggleTransformTweener>().Set("Center");
            buttonFollow.GetComponent<ToggleTransformTweener>().Set("Center");
            buttonUnfollow.GetComponent<ToggleTransformTweener>().Set("Center");
        }

        if (IsHideFollow)
        {
            buttonFollow.gameObject.SetActive(false);
            buttonUnfollow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only caches the values; nothing is redrawn until OnLoadedData or UpdateViews calls
    /// ShowViews.
    /// </summary>
    public void SetFriendInfo(FriendModel friendModel, bool isFollowing, bool isFollowed)
    {
        cachedFriendModel = friendModel;
        cachedIsFollowing = isFollowing;
        cachedIsFollowed = isFollowed;
    }

    /// <summary>
    /// Redraws from the current cached values, for example after SetFriendInfo on a panel that is
    /// already open.
    /// </summary>
    public void UpdateViews()
    {
        this.ShowViews();
    }

    public void SetDelegates(
        System.Action<FriendModel> onButtonSendMessagePressed, 
        System.Action<FriendModel> onButtonFollowPressed, 
        System.Action<FriendModel> onButtonUnfollowPressed,
        System.Action onDetailMenuClosed)
    {
        this.ButtonSendMessagePressed = onButtonSendMessagePressed;
        this.ButtonFollowPressed = onButtonFollowPressed;
        this.ButtonUnfollowPressed = onButtonUnfollowPressed;
        this.DetailMenuClosed = onDetailMenuClosed;
    }

    public void CloseFriendDetail()
    {
        StartClosingAnimation(Closing);
    }

    void StartOpeningAnimation()
    {
        bgMaskTween.PlayTween("Show");
        buttonCloseTween.PlayTween("Show");
        windowTween.PlayTween("Show");
        friendModelTween.PlayTween("Show");
    }

    /// <summary>
    /// Marks the panel as closing and runs the callback when the window tween finishes; the other
    /// three tweens are started without a callback.
    /// </summary>
    void StartClosingAnimation(System.Action onAnimationFinished)
    {
        isClosing = true;

        bgMaskTween.PlayTween("Initial");
        buttonCloseTween.PlayTween("Initial");
        friendModelTween.PlayTween("Initial");
        windowTween.PlayTween("Initial", (obj) => {
            isClosing = false;

            if (onAnimationFinished != null)
                onAnimationFinished();
        });
    }

    /// <summary>
    /// Icon indices are set before the base load so ShowViews can then fill in their values.
    /// </summary>
    protected override void LoadAPIData()
    {
        Initialize();
        base.LoadAPIData();
    }

    protected override void OnLoadedData()
    {
        ShowViews();
        base.OnLoadedData();
    }

    /// <summary>
    /// The appeal text scroller is looked up once and kept; if the text has none, scrolling is
    /// skipped.
    /// </summary>
    public override void OnOpened()
    {
        StartOpeningAnimation();

        if (textScroll == null)
        {
            textScroll = textAppealMessage.GetComponent<TextMeshScroller>();
        }

        if (textScroll != null)
        {
            textScroll.CheckAndStartScroll();
        }
        base.OnOpened();
    }

    public override void OnClosed()
    {
        base.OnClosed();
    }

    public override void OnButtonPressed(EX2D_Button iButton)
    {
        base.OnButtonPressed(iButton);

        switch (iButton.name)
        {
            default:
                break;
        }
    }

    protected override bool OnTouchBegan(Vector3 inputPosition)
    {
        return base.OnTouchBegan(inputPosition);
    }
    /// <summary>
    /// A horizontal drag spins the model locator about the up axis, so a delta x of 10 turns it by
    /// -10 degrees.
    /// </summary>
    protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 aDeltaPosition)
    {
        _friendDetailModelLocator.transform.Rotate(Vector3.up, aDeltaPosition.x * -1f);

        return true;
    }
    protected override bool OnTouchEnded(Vector3 inputPosition)
    {
        return base.OnTouchEnded(inputPosition);
    }

    public override void OnEscape()
    {
        OnBackButtonPressed();
    }

    /// <summary>
    /// Back does nothing while a close is already under way.
    /// </summary>
    private void OnBackButtonPressed()
    {
        if (isClosing)
            return;

        StartClosingAnimation(Closing);
    }

    protected override void PlayOpenAnimation(string animationName)
    {
        base.PlayOpenAnimation(animationName);
        EX2D_GUITransition.ExecAnimation(gameObject, animationName);
    }

    protected override void PlayCloseAnimation(string animationName)
    {
        base.PlayCloseAnimation(animationName);
        EX2D_GUITransition.ExecAnimation(gameObject, animationName);
    }

    public override void OnOrientationChanged(OrientationManager.Orientation orientation)
    {
        base.OnOrientationChanged(orientation);
    }

    /// <summary>
    /// Each button handler forwards the cached friend to its delegate, and ignores presses while
    /// closing or when no delegate was set.
    /// </summary>
    private void OnButtonSendMessagePressed(EX2D_Button btn)
    {
        if (isClosing)
            return;

        if (ButtonSendMessagePressed != null)
        {
            ButtonSendMessagePressed(cachedFriendModel);
        }
    }

    private void OnButtonFollowPressed(EX2D_Button btn)
    {
        if (isClosing)
            return;

        if (ButtonFollowPressed != null)
        {
            ButtonFollowPressed(cachedFriendModel);
        }
    }

    private void OnButtonUnfollowPressed(EX2D_Button btn)
    {
        if (isClosing)
            return;

        if (ButtonUnfollowPressed != null)
        {
            ButtonUnfollowPressed(cachedFriendModel);
        }
    }

    private void OnButtonClosePressed(EX2D_Button btn)
    {
        StartClosingAnimation(Closing);
    }
    /// <summary>
    /// Calls the close delegate before clearing all delegates, so the caller's reaction runs once,
    /// then closes the panel with the "None" animation.
    /// </summary>
    private void Closing()
    {
        if (DetailMenuClosed != null)
        {
            DetailMenuClosed();
        }
        this.ButtonSendMessagePressed = null;
        this.ButtonFollowPressed = null;
        this.ButtonUnfollowPressed = null;
        this.DetailMenuClosed = null;
        ClosePanel("None");
    }
}
