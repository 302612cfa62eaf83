/*
 * Shows a detail panel for one equipment item that another menu opens, with a rotatable 3D
 * preview, stats, description and enhance (Kyoka) and evolve (Shinka) buttons. The caller must
 * call SetEquipmentInfo before the panel loads, because every later step reads the item, flags and
 * owner it stores. LoadAPIData resets texts, tweens and button listeners, fetches the character
 * list and, on success, starts loading the preview model. OnLoadedData fills the views, OnOpened
 * plays the show tweens, and the close paths remove listeners and play the reverse tweens. The
 * Kyoka and Shinka buttons close the panel without animation and hand the same item to the target
 * menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Menu_EquipmentDetail : EX2D_GUIController
{
    #region SerializeFields
    [SerializeField] private PrefabLocator _equipmentDetailWindowCaptionLocator;
    [SerializeField] private PrefabLocator _parameterIconTextLocator;
    [SerializeField] private PrefabLocator _costIconTextLocator;
    [SerializeField] private PrefabLocator _levelIconTextLocator;

    [SerializeField] private TextMesh textNextExp;
    [SerializeField] private TextMesh textDescription;
    [SerializeField] private TextMesh textSkillName;
    [SerializeField] private TextMesh textSkillDescription;

    [SerializeField] private PrefabLocator _equipmentDetailModelLocator;

    // Tweeners
    [SerializeField] private ToggleColorTweener bgMaskTween;
    [SerializeField] private ToggleTransformTweener buttonCloseTween;
    [SerializeField] private ToggleTransformTweener buttonKyokaTween;
    [SerializeField] private ToggleTransformTweener buttonShinkaTween;
    [SerializeField] private ToggleTransformTweener windowTween;
    [SerializeField] private ToggleTransformTweener characterModelTween;
    [SerializeField] private ToggleTransformTweener weaponModelTween;

    // Items
    [SerializeField] private EX2D_Button buttonClose;
    [SerializeField] private EX2D_Button buttonKyoka;
    [SerializeField] private EX2D_Button buttonShinka;

    [SerializeField] private Transform weaponPosition;
    [SerializeField] private Transform characterPosition;
    #endregion

    #region Properties
    /// <summary>
    /// Each property calls GetInstance on its locator on every access; the result is not cached in
    /// this class.
    /// </summary>
    private EquipmentDetailWindowCaption equipmentDetailWindowCaption { get { return _equipmentDetailWindowCaptionLocator.GetInstance<EquipmentDetailWindowCaption>(); } }
    private EquipmentStatusIconText parameterIconText { get { return _parameterIconTextLocator.GetInstance<EquipmentStatusIconText>(); } }
    private EquipmentStatusIconText costIconText { get { return _costIconTextLocator.GetInstance<EquipmentStatusIconText>(); } }
    private EquipmentStatusIconText levelIconText { get { return _levelIconTextLocator.GetInstance<EquipmentStatusIconText>(); } }
    private EquipmentDetailModel equipmentDetailModel { get { return _equipmentDetailModelLocator.GetInstance<EquipmentDetailModel>(); } }
    #endregion

    #region Member Variables
    // アイコンインデックスの辞書
    Dictionary<EQUIPMENT_TYPE, StatusIconIndex> iconIndexDictionary;
    // キャラ情報
    CharaModels cachedCharaModels;
    // 装備情報
    EquipmentModel cachedEquipmentModel;
    // 親コントローラ
    EX2D_GUIController ownerController;
    // 他のメニューに遷移するときの処理
    Action onTransitionToOtherMenu;
    // 強化ボタンを表示するかどうか
    private bool showKyoka = false;
    // 進化ボタンを表示するかどうか
    private bool showShinka = false;
    // ユーザ所有の装備かどうか
    private bool isUserEquipment = false;
    /// <summary>
    /// Set to true when the closing animation starts and back to false in Initialize, so back or
    /// escape presses during a close do not start a second one.
    /// </summary>
    private bool isClosing = false;
    #endregion

    #region Public Methods
    /// <summary>
    /// 装備情報をセット
    /// </summary>
    public void SetEquipmentInfo(EX2D_GUIController ownerController, EquipmentModel equipmentModel, bool showKyoka = true, bool showShinka = true, Action onTransitionToOtherMenu = null)
    {
        // This overload always passes true for isUserEquipment, so the Kyoka and Shinka buttons
        // can appear when the panel opens; it is the form the equipment list uses.
        SetEquipmentInfo(ownerController, equipmentModel, true, showKyoka, showShinka, onTransitionToOtherMenu);
    }

    /// <summary>
    /// 装備情報をセット
    /// </summary>
    public void SetEquipmentInfo(EX2D_GUIController ownerController, EquipmentModel equipmentModel, bool isUserEquipment, bool showKyoka, bool showShinka, Action onTransitionToOtherMenu)
    {
        // These fields are read later by ShowViews, StartOpeningAnimation, LoadDetailModel and the
        // button handlers. equipmentModel must not be null, since its type is read at once below.
        this.ownerController = ownerController;
        this.onTransitionToOtherMenu = onTransitionToOtherMenu;
        cachedEquipmentModel = equipmentModel;
        this.showKyoka = showKyoka;
        this.showShinka = showShinka;
        this.isUserEquipment = isUserEquipment;

        // 装備モデルの親を切り替え
        if (cachedEquipmentModel.GetEquipmentType() == EQUIPMENT_TYPE.WEAPON)
        {
            _equipmentDetailModelLocator.transform.parent = weaponPosition;
            _equipmentDetailModelLocator.transform.ClearLocal();
        }
        else
        {
            _equipmentDetailModelLocator.transform.parent = characterPosition;
            _equipmentDetailModelLocator.transform.ClearLocal();
        }
    }
    #endregion

    #region Monobehaviours
    void Awake()
    {
        // Maps the item's type to the stat icon shown by parameterIconText: ATK for weapons, HP
        // for head and DEF for body. Only these three types are present, and ShowViews indexes it
        // with the current item's type.
        iconIndexDictionary = new Dictionary<EQUIPMENT_TYPE, StatusIconIndex>();
        iconIndexDictionary.Add(EQUIPMENT_TYPE.WEAPON, StatusIconIndex.ATK);
        iconIndexDictionary.Add(EQUIPMENT_TYPE.HEAD, StatusIconIndex.HP);
        iconIndexDictionary.Add(EQUIPMENT_TYPE.BODY, StatusIconIndex.DEF);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Runs at the start of every load, so a reused panel begins with empty texts, a fresh model
    /// and reset tweens. The three press delegates added here are removed again in CloseProcess.
    /// </summary>
    void Initialize()
    {
        textNextExp.text = string.Empty;
        textDescription.text = string.Empty;
        textSkillName.text = string.Empty;
        textSkillDescription.text = string.Empty;

        equipmentDetailModel.Init();

        // トゥイーンの初期化
        InitializeTweens();

        // ボタンにイベントリスナ登録
        buttonClose.SetOnPressedDelegate(OnButtonClosePressed);
        buttonKyoka.SetOnPressedDelegate(OnButtonKyokaPressed);
        buttonShinka.SetOnPressedDelegate(OnButtonShinkaPressed);

        isClosing = false;
    }

    void ShowViews()
    {
        // Enhancing is possible while level is below maxLevel. For example, level 9 of 10 shows
        // "9" and "(NEXT n EXP)", while level 10 of 10 shows "Max" and an empty next-exp text.
        // Evolving needs a non-null nextEquipment.
        bool canKyoka = cachedEquipmentModel.level < cachedEquipmentModel.maxLevel;
        bool canShinka = cachedEquipmentModel.nextEquipment != null;

        // ウィンドウのキャプションにパラメータをセット
        equipmentDetailWindowCaption.SetEquipmentInfo(cachedEquipmentModel);
        // パラメータアイコンにパラメータをセット
        parameterIconText.SetEquipmentInfo(cachedEquipmentModel, iconIndexDictionary[cachedEquipmentModel.GetEquipmentType()]);
        // コストアイコンにパラメータをセット
        costIconText.SetEquipmentInfo(cachedEquipmentModel, StatusIconIndex.COST);
        // レベルのアイコンにパラメータをセット
        levelIconText.SetEquipmentInfo(cachedEquipmentModel, StatusIconIndex.LEVEL);

        // 所持の装備なら次の経験値に必要なEXPを表示
        textNextExp.gameObject.SetActive(isUserEquipment);
        if (canKyoka)
        {
            levelIconText.SetText(cachedEquipmentModel.level.ToString());
            textNextExp.text = "(NEXT " + cachedEquipmentModel.GetNecessaryExpForNextLevel() + "EXP)";
        } else
        {
            levelIconText.SetText("Max");
            textNextExp.text = string.Empty;
        }

        // The description is decoded and then wrapped at width 20; the skill description below
        // uses width 17.
        textDescription.text = GameString.InsertNewLineAuto(GameString.DecodeString(cachedEquipmentModel.desc), 20);

        // Only the first skill is shown. With no skills, both skill texts keep the empty value set
        // in Initialize.
        if (cachedEquipmentModel.skills.Count > 0)
        {
            textSkillName.text = (cachedEquipmentModel.skills[0].name);
            textSkillDescription.text = GameString.InsertNewLineAuto(GameString.DecodeString(cachedEquipmentModel.skills[0].description), 17);
        }

        // A button that cannot act is both greyed out and disabled, so its press delegate is not
        // reached.
        buttonKyoka.SetGrayScale(!canKyoka);
        buttonKyoka.Enable(canKyoka);

        buttonShinka.SetGrayScale(!canShinka);
        buttonShinka.Enable(canShinka);
    }

    void InitializeTweens()
    {
        bgMaskTween.Init();
        buttonCloseTween.Init();
        buttonKyokaTween.Init();
        buttonShinkaTween.Init();
        windowTween.Init();
        characterModelTween.Init();
        weaponModelTween.Init();
    }

    /// <summary>
    /// The background, close button, window and both model tweens always play. The Kyoka and Shinka
    /// buttons are handled only for user-owned items. With both flags set they start at their left
    /// and right poses and slide in; with one set, that button is centered and the other hidden.
    /// Set places each button at its start pose before the tween plays.
    /// </summary>
    void StartOpeningAnimation()
    {
        bgMaskTween.PlayTween("Show");

        buttonCloseTween.PlayTween("Show");
        windowTween.PlayTween("Show");

        characterModelTween.PlayTween("Show");
        weaponModelTween.PlayTween("Show");

        if (!isUserEquipment) return;

        if (showKyoka && showShinka)
        {
            buttonKyokaTween.gameObject.SetActive(true);
            buttonShinkaTween.gameObject.SetActive(true);

            buttonKyokaTween.Set("InitialLeft");
            buttonShinkaTween.Set("InitialRight");

            buttonKyokaTween.PlayTween("ShowLeft");
            buttonShinkaTween.PlayTween("ShowRight");
        } else
        {
            if (showKyoka)
            {
                buttonKyokaTween.gameObject.SetActive(true);
                buttonShinkaTween.gameObject.SetActive(false);

                buttonKyokaTween.Set("InitialCenter");
                buttonKyokaTween.PlayTween("ShowCenter");
            }
            if (showShinka)
            {
                buttonKyokaTween.gameObject.SetActive(false);
                buttonShinkaTween.gameObject.SetActive(true);

                buttonShinkaTween.Set("InitialCenter");
                buttonShinkaTween.PlayTween("ShowCenter");
            }
        }
    }

    /// <summary>
    /// Mirrors StartOpeningAnimation with the matching "Initial" pose names. Only the window tween
    /// carries the finish callback, so onAnimationFinished runs when the window tween ends while
    /// the other tweens play at the same time.
    /// </summary>
    void StartClosingAnimation(Action onAnimationFinished)
    {
        isClosing = true;

        // 背景ディム
        bgMaskTween.PlayTween("Initial");

        // クローズボタン
        buttonCloseTween.PlayTween("Initial");

        // キャラ
        characterModelTween.PlayTween("Initial");
        weaponModelTween.PlayTween("Initial");

        // ウィンドウ(最後にアニメーションを挿すのみ)
        windowTween.PlayTween("Initial", (obj) =>
        {
            if (onAnimationFinished != null)
                onAnimationFinished();
        });

        // Button tweens are reversed only under the same isUserEquipment and flag conditions that
        // showed them when the panel opened.
        if (!isUserEquipment) return;

        if (showKyoka && showShinka)
        {
            buttonKyokaTween.PlayTween("InitialLeft");
            buttonShinkaTween.PlayTween("InitialRight");
        } else
        {
            if (showKyoka)
            {
                buttonKyokaTween.PlayTween("InitialCenter");
            }
            if (showShinka)
            {
                buttonShinkaTween.PlayTween("InitialCenter");
            }
        }
    }

    void LoadDetailModel()
    {
        // Picks the mannequin for the item's gender (cast to GENDER) from the character list
        // cached by LoadAPIData, so this must run only after that request succeeds.
        CharaModel model = CharaModel.GetMannequinModel((GENDER)cachedEquipmentModel.gender, cachedCharaModels);
        EQUIPMENT_TYPE type = cachedEquipmentModel.GetEquipmentType();
        // Only the slot that matches the item's type gets a model; the other two slots receive
        // null.
        equipmentDetailModel.SetModelInfo(
            model,
            type == EQUIPMENT_TYPE.WEAPON ? cachedEquipmentModel.ToWeaponModel() : null,
            type == EQUIPMENT_TYPE.HEAD ? cachedEquipmentModel.ToHeadModel() : null,
            type == EQUIPMENT_TYPE.BODY ? cachedEquipmentModel.ToBodyModel() : null,
            WeaponParameter.TYPE.NONE);
        // The model loads on the GUIOverClip layer, and OnModelLoaded runs on the loaded object.
        equipmentDetailModel.StartLoad(type, LayerMaskDef.GUIOverClip, OnModelLoaded);
    }
    #endregion

    #region Overrides
    /// <summary>
    /// m_ConnectCount is incremented before the request. On success m_LoadSuccessCount is
    /// incremented, the list is cached and the model load begins; on error a dialog is shown and
    /// m_LoadFailedCount is incremented.
    /// </summary>
    protected override void LoadAPIData()
    {
        Initialize();

        ++m_ConnectCount;
        Singleton<HTTPRequest2>.I.RequestAPI<CharaModels>(
            "/chara/list",
            (chara_models) =>
            {
                if (chara_models.IsError())
                {
                    Dialog.ErrorDialog(chara_models, errorCode =>
                    {
                        // Timeout and unconnected codes do nothing more in this callback;
                        // ERR_UNKNOWN returns to the title screen.
                        switch (errorCode)
                        {
                            case ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT:
                            case ErrorCode.ERR_UNCONNECTED_ANDROID_EOF_EXCEPTION:
                            case ErrorCode.ERR_UNCONNECTED:
                                break;

                            case ErrorCode.ERR_UNKNOWN:
                                ReturnTitle();
                                break;
                        }
                    });

                    ++m_LoadFailedCount;
                    return;
                }

                ++m_LoadSuccessCount;
                this.cachedCharaModels = chara_models;
                LoadDetailModel();
            }
        );
    }

    protected override void OnLoadedData()
    {
        ShowViews();
    }

    public override void OnOpened()
    {
        StartOpeningAnimation();

        base.OnOpened();
    }

    protected override void OnPreClose()
    {
        //VIewModeになるとTweenが終了してしまうのでここでも初期化
        InitializeTweens();
        base.OnPreClose();
    }

    public override void OnButtonPressed(EX2D_Button iButton)
    {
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
    /// A horizontal drag turns both anchors around the up axis by the opposite of delta x; for
    /// example, a delta x of 10 turns them by -10. It always returns true and never calls the base
    /// handler.
    /// </summary>
    protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 aDeltaPosition)
    {
        characterPosition.Rotate(Vector3.up, aDeltaPosition.x * -1.0f);
        weaponPosition.Rotate(Vector3.up, aDeltaPosition.x * -1.0f);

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
    #endregion

    #region Button Events
    private void OnBackButtonPressed()
    {
        if (isClosing)
            return;

        // Escape reaches this path too, and it always closes with the animation.
        CloseProcess(true);
    }

    /// <summary>
    /// Listeners are removed first, so button presses during the closing animation do nothing. With
    /// withAnimation false the panel closes at once.
    /// </summary>
    private void CloseProcess(bool withAnimation = true)
    {
        // イベントリスナ削除
        buttonClose.RemoveOnPressedDelegate(OnButtonClosePressed);
        buttonKyoka.RemoveOnPressedDelegate(OnButtonKyokaPressed);
        buttonShinka.RemoveOnPressedDelegate(OnButtonShinkaPressed);

        if (withAnimation)
        {
            StartClosingAnimation(() =>
            {
                ClosePanel();
            });
        } else
        {
            ClosePanel();
        }
    }
    #endregion

    #region Overrides
    public override void OnOrientationChanged(OrientationManager.Orientation orientation)
    {
        base.OnOrientationChanged(orientation);
    }
    #endregion

    #region 機能メソッド
    private void Transition(EX2D_GUIController to)
    {
        // 遷移イベント
        if (onTransitionToOtherMenu != null)
        {
            onTransitionToOtherMenu();
        }

        // めんどくさいので禁忌だがコールバックに空メソッド渡す
        Singleton<GUIBgManager>.I.Transition(ownerController, to, () => { }, () => { });
    }

    private void OnModelLoaded(GameObject loadedModel)
    {
        // MaskedObject is added only when the loaded model does not already have one.
        if (loadedModel.GetComponent<MaskedObject>() == null)
        {
            loadedModel.AddComponent<MaskedObject>();
        }
    }
    #endregion

    #region Button Events
    // ボタンを押したときの各イベント
    private void OnButtonClosePressed(EX2D_Button btn)
    {
        CloseProcess();
    }

    private void OnButtonKyokaPressed(EX2D_Button btn)
    {
        // The panel closes without animation before Menu_Kyoka receives the current item as its
        // initial equipment; the Shinka handler below follows the same steps for Menu_Shinka.
        CloseProcess(false);

        Menu_Kyoka menu = GUIManager.GetMenu<Menu_Kyoka>();
        menu.InitialEquipmentModel = cachedEquipmentModel;
        Transition(menu);
    }

    private void OnButtonShinkaPressed(EX2D_Button btn)
    {
        CloseProcess(false);

        Menu_Shinka menu = GUIManager.GetMenu<Menu_Shinka>();
        menu.InitialEquipmentModel = cachedEquipmentModel;
        Transition(menu);
    }
    #endregion
}
