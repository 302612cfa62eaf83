/*
 * Drives the in-battle heads-up display: player status rings, skill and reserve buttons, retire
 * flow, reward counters, the skill-point-max banner and combo number effects. Initialize must run
 * first: it creates the input locker, activates either the single or the co-op ring set, reorders
 * co-op rings for non-owners, snapshots that order, binds each ring slot to the matching stage
 * player and starts the per-frame update. Each frame, OnUpdateSub refreshes the counter text and
 * decides whether input is accepted. Button presses are routed by object name to the skill menu,
 * the reserve swap or the two-step retire dialog, while sling mode temporarily narrows the rings
 * to one skill owner.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;

/// <summary>
/// ゲーム内画面.
/// </summary>
public class Menu_FaceInGame : EX2D_GUIController 
{
    /// <summary>
    /// Fetched from this same GameObject in Initialize and handed to every combo number effect this
    /// class spawns.
    /// </summary>
    ComboNumbersHelper comboHelper;

    /// <summary>
    /// スキル残数ラベル
    /// </summary>
    [SerializeField]
    exSprite skillMaxLabel;

    /// <summary> your turnアニメーション </summary>
    [SerializeField]
    YourTurn yourTurn;

    /// <summary>
    /// 自分側の感情プロトタイプ生成ポジション管理用.
    /// </summary>
    public EmotionBalloonPositionHelper playerBalloonHelper;

    /// <summary>
    /// 相棒側の感情プロトタイプ生成ポジション管理用.
    /// </summary>
    public EmotionBalloonPositionHelper partnerBalloonHelper;

    /// <summary>
    /// SPMaxラベルが表示されているかどうか.
    /// </summary>
    private bool isShowingSpMaxLabel = false;

    /// <summary>
    /// SkillCounterを使用しているPlayerを格納します
    /// </summary>
    private Player skillOwner;

    /// <summary>
    /// One-shot callback: OnReserveButton passes it the pressed reserve id and then clears it, so a
    /// subscriber receives only the next press; while it is null, a press starts a manual player
    /// exchange instead.
    /// </summary>
    public Action<Int32> onChange;
    
    /// <summary>
    /// Created only in Initialize, so IsInputLocked needs Initialize to have run; CheckControllable
    /// treats a null locker as disabled input.
    /// </summary>
    public Locker InputLocker { get; private set; }

    public bool IsInputLocked { get { return InputLocker.IsLocked; } }

    [SerializeField]
    private GameObject changeCharaCaption;

    [SerializeField]
    StatusRingController[] singleStatusRings;

    [SerializeField]
    StatusRingController[] multiStatusRings;

    [SerializeField]
    GameObject singleStatusRingroot;

    [SerializeField]
    GameObject multiStatusRingroot;

    [SerializeField]
    SingleSlingUI skillCounter;

    /// <summary>
    /// Snapshot of the ring order taken in Initialize after any co-op swap; ResetStatusRings
    /// restores from it and CurrentNonReserveRings reads its first two slots.
    /// </summary>
    StatusRingController[] defaultStatusRings;

    public Int32 ActiveChangeID { get; private set; }

    /// <summary>
    /// Chooses the array by CoopMode on every access; the setter replaces the whole array of the
    /// current mode, not individual slots.
    /// </summary>
    public StatusRingController[] StatusRings 
    {
        get { return DataTransferManager.I.CoopMode ? multiStatusRings : singleStatusRings; }
        set 
        {
            if (DataTransferManager.I.CoopMode)
                multiStatusRings = value;
            else
                singleStatusRings = value;
        }
    }

    /// <summary>
    /// Built from the snapshot, so swaps made later by SwitchRing do not change which rings this
    /// returns.
    /// </summary>
    public StatusRingController[] CurrentNonReserveRings { get { return new[] { defaultStatusRings[ 0 ], defaultStatusRings[ 1 ] }; } }

    [SerializeField] TextMesh itemNumText;
    [SerializeField] TextMesh coinNumText;
    [SerializeField] TextMesh materialNumText;
    [SerializeField] EX2D_Button retireButton;
    [SerializeField] GameObject _itemIcon;
    [SerializeField] GameObject _coinIcon;
    [SerializeField] GameObject _materialIcon;
    public GameObject itemIcon { get { return _itemIcon; } set { _itemIcon = value; } }
    public GameObject coinIcon { get { return _coinIcon; } set { _coinIcon = value; } }
    public GameObject materialIcon { get { return _materialIcon; } set { _materialIcon = value; } }
    [SerializeField] Transform materialInfoTrans;

    /// <summary>
    /// Material and item counts are written to text as they are, while currentMoneyCount is the
    /// displayed coin value that UpdateText moves toward MoneyCount a little each frame.
    /// </summary>
    public Int32 materialCount = 0;
    public Int32 itemCount = 0;
    Int32 currentMoneyCount = 0;
    public Int32 MoneyCount { get; set; }

    /// <summary>
    /// The digit at the end of a button name becomes a ring slot index for skill buttons and a
    /// reserve id for reserve buttons; names not listed here are ignored.
    /// </summary>
    public override void OnButtonPressed(EX2D_Button iButton) {
        switch (iButton.name) {
        case "RetireButton":
            OpenRetireDialog();
            break;
        case "SkillButton0":
            OnSkillButton(0);
            break;
        case "SkillButton1":
            OnSkillButton(1);
            break;
        case "SkillButton2":
            OnSkillButton(2);
            break;
        case "SkillButton3":
            OnSkillButton(3);
            break;
        case "ReserveButton0":
            OnReserveButton(0);
            break;
        case "ReserveButton1":
            OnReserveButton(1);
            break;
        case "ReserveButton2":
            OnReserveButton(2);
            break;
        case "ReserveButton3":
            OnReserveButton(3);
            break;
        }
    }

    public void Initialize() 
    {
        InputLocker = new Locker();

        // 一番最初にマルチ側をActiveにして、シングル側をInactiveにしないと
        // 他のPlayerにひも付いているアニメーションのScript参照が上手く行かない
        multiStatusRingroot.SetActive(DataTransferManager.I.CoopMode);
        singleStatusRingroot.SetActive(!DataTransferManager.I.CoopMode);
        // マルチプレイでOwner以外の場合 プレイヤー表示情報入れ替え
        if (DataTransferManager.I.CoopMode && !DataTransferManager.I.LobbyModel.isOwner) {
            // The swap happens before the snapshot below, so defaultStatusRings and any later
            // ResetStatusRings keep this swapped order.
            var temp = multiStatusRings[0];
            multiStatusRings[0] = multiStatusRings[1];
            multiStatusRings[1] = temp;

            temp = multiStatusRings[2];
            multiStatusRings[2] = multiStatusRings[3];
            multiStatusRings[3] = temp;
        }

        defaultStatusRings = new StatusRingController[StatusRings.Length];
        StatusRings.CopyTo(defaultStatusRings, 0);

        // The skill counter stays hidden until EnableSlingMode shows it.
        skillCounter.gameObject.SetActive(false);
        EnableUpdateSub = true;

        // Rings must be bound to their players before UpdateUI reads each ring's Player and gauge.
        InitializeStatusRings();
        UpdateUI();

        comboHelper = GetComponent<ComboNumbersHelper>();
        comboHelper.Initialize();

        yourTurn.Init();
    }

    public void ResetStatusRings()
    {
        // Restores exactly four slots, so both ring arrays must hold at least four entries.
        for (var i = 0; i < 4; i++)
            StatusRings[i] = defaultStatusRings[i];
        InitializeStatusRings();
        UpdateUI();
    }

    public void SwitchRing(int fromId, int toId)
    {
        // Rings are found by the player Id they currently show, then stored at slots fromId and
        // toId, and InitializeStatusRings rebinds slot i to player i. Example: ring A shows player
        // 0 and ring B shows player 2; SwitchRing(0, 2) puts B in slot 0 and A in slot 2, so B now
        // shows player 0 and A shows player 2. First throws if no ring shows toId.
        var temp = StatusRings.Where(s => s.Player != null && s.Player.Id == fromId).FirstOrDefault();
        StatusRings[fromId] = StatusRings.Where(s => s.Player != null && s.Player.Id == toId).First();
        StatusRings[toId] = temp;
        InitializeStatusRings();
    }

    /// <summary>
    /// 開く
    /// </summary>
    public override void Open(string animationName = "None") {
        base.Open(animationName);
    }

    protected override void OnUpdateSub() {
        base.OnUpdateSub();
        UpdateText();
        CheckControllable();
    }

    void CheckControllable()
    {
        if (InputLocker == null) {
            ControllerEnabled = false;
        } else {
            // && binds tighter than ||, so input is enabled when unlocked during the user's turn,
            // or in MANUAL_EXCHANGE_PLAYERS even if the locker is locked.
            ControllerEnabled = !InputLocker.IsLocked && BattleManager.I.IsUserTurn || BattleManager.I.State.CurrentStateNo == BATTLE_STATE.MANUAL_EXCHANGE_PLAYERS;
        }
        // The retire button is greyed whenever input is disabled, including before Initialize.
        retireButton.SetGrayScale(!ControllerEnabled);
    }

    /// <summary>
    /// ゲージ関連UpdateとM.S邪魔なので消してる設定に変更
    /// </summary>
    public void UpdateUI() 
    {
        // In the first battle the retire button is hidden and disabled; nothing in this class
        // turns it back on.
        if (DataTransferManager.I.IsFirstBattle) {
            retireButton.gameObject.renderer.enabled = false;
            retireButton.ButtonEnable = false;
        }

        // The countdown is refreshed only while sling mode has shown the counter and an owner is
        // set.
        if (skillCounter.gameObject.activeInHierarchy && skillOwner != null)
        {
            skillCounter.SetRemainingTime(skillOwner.Status);
        }
        UpdateStatusRings();
        UpdateText();
    }

    /// <summary>
    /// YourTurnを表示する.
    /// </summary>
    /// <param name="skillOk"></param>
    public void ShowYourTurn(bool skillOk)
    {
        yourTurn.Show(skillOk);
    }

    /// <summary>
    /// ゲージリングを初期化する.
    /// </summary>
    private void InitializeStatusRings()
    {
        // Covers slots 0 through RESERVER_ID_2nd, binding slot i to stage player i.
        for (var i = 0; i < PlayerConstants.RESERVER_ID_2nd + 1; i++) 
        {
            StatusRings[i].Initialize(StageObjectManager.I.GetPlayer(i));
        }
    }

    /// <summary>
    /// ゲージリングを更新する.
    /// </summary>
    private void UpdateStatusRings()
    {
        for (var i = 0; i < PlayerConstants.RESERVER_ID_2nd + 1; i++) 
        {
            StatusRings[i].UpdateGauge();

            // Clearing the flag after showing the banner makes each raised flag produce one
            // notification.
            if (StatusRings[i].Player != null && StatusRings[i].Player.Status.NotifySkillPointMax) {
                ShowSpMaxLabel();
                // 通知したらfalseにしておかないとBattleResultManager.ClimaxSkillLap()の処理時にSTANDBYに戻っても毎回通知されてしまう
                StatusRings[i].Player.Status.NotifySkillPointMax = false;
            }
        }
    }
    
    /// <summary>
    /// RECOVERの表示テキストを表示する.
    /// </summary>
    /// <param name="player"></param>
    /// <param name="hp"></param>
    public void ShowReserveRecoverEffectLabel(Player player, int hp)
    {
        // 回復量が0は表示しない.
        if (hp == 0) return;

        // Rings are matched by player reference; if no ring shows this player, nothing is
        // displayed.
        var recoverTarget = StatusRings.Where(x => x.Player == player).FirstOrDefault();
        if (recoverTarget)
            recoverTarget.ShowRecoverEffect(hp);
    }

    /// <summary>
    /// SPMaxのラベルを表示する.
    /// </summary>
    private void ShowSpMaxLabel()
    {
        // The flag is cleared only when the hide tween completes, about 2 s later (0.5 s slide, 1
        // s delay, 0.5 s fade), so max notifications during that time are dropped instead of
        // stacking tweens.
        if (isShowingSpMaxLabel)
        {
            return;
        }

        isShowingSpMaxLabel = true;

        // The banner's x slides from 1000 to 0 over 0.5 s; completion chains straight into the
        // hide animation.
        float fromX = 1000f;
        float toX   = 0f;

        Hashtable args = new Hashtable();
        args["from"]     = 0f;
        args["to"]       = 1f;
        args["time"]     = 0.5f;
        args["onupdate"] = (Action<float>) ( t =>
        {
            skillMaxLabel.transform.localPosition = skillMaxLabel.transform.localPosition.MergeX( Mathf.Lerp( fromX, toX, t ));
        });
        args["easetype"] = iTween.EaseType.easeInOutBack;
        args["oncomplete"] = (Action)(() =>
            {
                HideSpMaxLabel();
            });

        Sounds.I.PlayBattleSE(Sounds.I.SEParameter.Player_SkillPointMax);

        // The label is placed at the start x before activation, so it never appears for a frame at
        // its old position.
        skillMaxLabel.transform.localPosition = skillMaxLabel.transform.localPosition.MergeX(1000f);
        skillMaxLabel.gameObject.SetActive(true);

        iTween.ValueTo(skillMaxLabel.gameObject, args);
    }

    /// <summary>
    /// SPMaxのラベルを消す.
    /// </summary>
    private void HideSpMaxLabel()
    {
        // After a 1 s hold the label grows from 1x to 2x while its alpha falls from 1 to 0 over
        // 0.5 s, committing the sprite each step.
        float toSize = 2f;

        Hashtable args = new Hashtable();
        args["from"] = 0f;
        args["to"] = 1f;
        args["time"] = 0.5f;
        args["delay"] = 1f;
        args["onupdate"] = (Action<float>)(t =>
        {
            skillMaxLabel.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * toSize, t);
            skillMaxLabel.color = new Color(1f, 1f, 1f, 1f - t);
            skillMaxLabel.Commit();
        });
        args["easetype"] = iTween.EaseType.easeInOutQuad;
        args["oncomplete"] = (Action)(() =>
        {
            // Restores scale, off-screen x and white color so the next ShowSpMaxLabel starts from
            // the same state, then frees the guard.
            skillMaxLabel.gameObject.SetActive(false);
            skillMaxLabel.transform.localScale = Vector3.one;
            skillMaxLabel.transform.localPosition = skillMaxLabel.transform.localPosition.MergeX(1000f);
            skillMaxLabel.color = Color.white;
            skillMaxLabel.Commit();
            isShowingSpMaxLabel = false;
        });

        iTween.ValueTo(skillMaxLabel.gameObject, args);
    }

    private void OnSkillButton(int id) 
    {
        // The id indexes the current StatusRings, so after SwitchRing a skill button opens the
        // menu for whichever player's ring sits in that slot.
        var menu_skillSelect = GUIManager.GetMenu<Menu_SkillSelect>();
        menu_skillSelect.Open("None");

        // ImageStateに渡すものはiCE_Gauge.Slot_ImageSetNameでもOKだったがややこしさ回避でPlayerインスタンスにしておく
        menu_skillSelect.Initialize (StatusRings[id].Player);
    }

    /// <summary>
    /// ゲーム開始からスキルが使用出来るまでの時間を数字で表示する.
    /// </summary>
    public void EnableSlingMode(Player skillOwner) 
    {
        // Kept so UpdateUI can refresh the countdown; DisableSlingMode clears it.
        this.skillOwner = skillOwner;

        // Every ring except the owner's is hidden; the owner's ring takes the skill counter as a
        // child placed 10 units forward on z.
        foreach(var ring in StatusRings)
        {
            if (ring.Player != skillOwner)
            {
                ring.OrientationHandler.Hide();
            }
            else
            {
                skillCounter.transform.parent = ring.transform;
                skillCounter.transform.localPosition = Vector3.forward * 10;
                ring.OrientationHandler.Show();

                StatusRingOrientationHandler handler;
                // The reference ring is the leftmost one in landscape and the topmost one in
                // portrait; the owner's ring is scaled toward that ring's landscape and portrait
                // positions.
                if (OrientationManager.I.CurrentMode == OrientationManager.Orientation.LANDSCAPE)
                {
                    handler = StatusRings.OrderBy(r => r.transform.position.x).FirstOrDefault().OrientationHandler;
                }
                else
                {
                    handler = StatusRings.OrderBy(r => r.transform.position.y).LastOrDefault().OrientationHandler;
                }
                ring.OrientationHandler.ScaleChange(handler.landscapePosition, handler.portraitPosition);
            }

            // Borders and skill buttons are hidden on every ring, including the owner's;
            // DisableSlingMode turns them back on.
            if (ring.ringBgBorder != null) {
                ring.ringBgBorder.renderer.enabled = false;
            }

            if (ring.skillButton != null) {
                ring.skillButton.gameObject.SetActive(false);
            }
        }

        skillCounter.gameObject.SetActive(true);
        skillCounter.Show();
        skillCounter.SetRemainingTime(skillOwner.Status);
    }

    /// <summary>
    /// Shows and rescales every ring and hides the counter, but leaves the counter parented to the
    /// former owner's ring.
    /// </summary>
    public void DisableSlingMode() {
        skillOwner = null;
        foreach(var ring in StatusRings)
        {
            ring.OrientationHandler.Show();
            ring.OrientationHandler.ResetScale();

            if (ring.ringBgBorder != null) {
                ring.ringBgBorder.renderer.enabled = true;
            }

            if (ring.skillButton != null) {
                ring.skillButton.gameObject.SetActive(true);
            }
        }
        skillCounter.Hide();
        skillCounter.gameObject.SetActive(false);
    }

    /// <summary>
    /// 主導権交代ボタンを押したときの処理
    /// </summary>
    private void OnReserveButton(int reserveId) 
    {
        // A pending callback takes the press and is dropped afterwards.
        if (onChange != null) 
        {
            onChange(reserveId);
            onChange = null;
        } 
        else 
        {
            // The chosen id is stored before the state change so the exchange state can read which
            // reserve was picked.
            ActiveChangeID = reserveId;
            BattleManager.I.ChangeState(BATTLE_STATE.MANUAL_EXCHANGE_PLAYERS);
        }
    }

    public void SetActiveCharaChangeCaption(bool active)
    {
        changeCharaCaption.SetActive(active);
        // Scale is also set to zero or one, alongside the active flag.
        changeCharaCaption.transform.localScale = active ? Vector3.one : Vector3.zero;
    }

    public void AttentionCanReservePlayer()
    {
        foreach(var r in StatusRings)
        {
            if (r.Player == null)
            {
                continue;
            }
            // Rings with no player are skipped, so their highlight is left as it was.
            r.SetActiveAttention(r.Player.CanReserve);
        }
    }

    public void AttentionChangePlayer(int fromId, int toId)
    {
        foreach(var r in StatusRings)
        {
            if (r.Player == null)
            {
                continue;
            }
            r.SetActiveAttention(r.Player.Id == fromId || r.Player.Id == toId);
        }
    }

    public void HideAttentionChangePlayer()
    {
        foreach(var r in StatusRings)
        {
            // Unlike the two methods above, this clears empty slots too.
            r.SetActiveAttention(false);
        }
    }

    #region RetireMethod

    void OpenRetireDialog()
    {
        Menu_ActionDialog dialog = GUIManager.GetMenu<Menu_ActionDialog>();
        // Two confirmations: this dialog's action opens a second one whose action ends the battle.
        // Either cancel re-enables the collider, which is disabled right after opening so repeated
        // taps do not stack dialogs.
        dialog.OnOpenWithAction(OpenRetireExeption, () => retireButton.collider.enabled = true, GameString.GetString(Message.Common_msg.RETIRE_MENU_HEAD), GameString.GetString(Message.Common_msg.RETIRE_MENU_STR1));
        retireButton.collider.enabled = false;
    }

    void OpenRetireExeption()
    {
        Menu_ActionDialog dialog = GUIManager.GetMenu<Menu_ActionDialog>();
        dialog.OnOpenWithAction(ExitBattle, () => retireButton.collider.enabled = true, GameString.GetString(Message.Common_msg.RETIRE_MENU_HEAD), GameString.GetString(Message.Common_msg.RETIRE_MENU_STR2));
    }

    void ExitBattle()
    {
        // Marks the stage as not cleared before entering BATTLE_END.
        SceneManager.I.m_IsCleared = false;
        BattleManager.I.ChangeState(BATTLE_STATE.BATTLE_END);
    }

    #endregion

    public void OpenAINotificate(Action onComplete)
    {

        Menu_ActionDialog dialog = GUIManager.GetMenu<Menu_ActionDialog>();
        // If the shared dialog is already up, its parameters are saved, and after the AI notice's
        // action runs onComplete, the earlier dialog is reopened with them.
        if (dialog.CurrentState == EX2D_GUIController.State.Opened || dialog.CurrentState == EX2D_GUIController.State.Opening)
        {
            Menu_ActionDialog.Param prevParam = dialog.GetCurrentParam();
            dialog.OnOpenWithAction(() =>
                {
                    onComplete();
                    dialog.OnOpenWithParam(prevParam);
                }, null, GameString.GetString(Message.Common_msg.AI_NOTIFICATE_TITLE),
                GameString.GetString(Message.Common_msg.AI_NOTIFICATE_DESCRIPTION));
            return;
        }
        
        dialog.OnOpenWithAction(onComplete, null, GameString.GetString(Message.Common_msg.AI_NOTIFICATE_TITLE), GameString.GetString(Message.Common_msg.AI_NOTIFICATE_DESCRIPTION));
    }

    /// <summary>
    /// Quest結果からステータスを取得
    /// </summary>
    /// <param name="status"></param>
    public void SetRewarsStatus(QuestRewardStatus status)
    {
        // ItemNum feeds the material count and EquipNum the item count. Setting both coin values
        // equal means no count-up runs at start.
        materialCount = status.ItemNum;
        itemCount = status.EquipNum;
        currentMoneyCount = status.CoinNum;
        MoneyCount = status.CoinNum;

        materialNumText.text = materialCount.ToString();
        itemNumText.text = itemCount.ToString();
        coinNumText.text = currentMoneyCount.ToString();
    }

    void UpdateText()
    {
        materialNumText.text = materialCount.ToString();
        itemNumText.text = itemCount.ToString();

        // The shown coin value climbs by a fifth of the remaining gap each frame, at least 1.
        // Example: 0 toward 100 goes 20, 36, 48, and a gap of 4 or less closes by 1 per frame. If
        // the target is at or below the shown value, the text is left as is unless the target is
        // 0.
        if (currentMoneyCount < MoneyCount)
        {
            Int32 ddif = MoneyCount - currentMoneyCount;
            if (ddif > 0)
            {
                Int32 add = ddif / 5;
                if (add == 0) {
                    add = 1;
                }
                currentMoneyCount += add;
            }

            if (MoneyCount < currentMoneyCount) {
                currentMoneyCount = MoneyCount;
            }
            coinNumText.text = currentMoneyCount.ToString();
        }
        else if (MoneyCount == 0)
        {
            coinNumText.text = "0";
        }
    }

    /// <summary>
    /// Uses slot 0 of the active ring set, so that ring must already be bound to a player.
    /// </summary>
    public Int32 GetEmotePlayerId()
    {
            if (DataTransferManager.I.CoopMode)
                return multiStatusRings[0].Player.Id;
            else
                return singleStatusRings[0].Player.Id;
    }

    /// <summary>
    /// Each collected drop type pulses its own counter icon.
    /// </summary>
    public void PlayDropItemCollectedAnim(DropItemEffect.DropItemType type) {
        Transform target = null;
        switch (type) {
        case DropItemEffect.DropItemType.Box:
            target = itemIcon.transform;
            break;
        case DropItemEffect.DropItemType.Coin:
            target = coinIcon.transform;
            break;
        case DropItemEffect.DropItemType.Material:
            target = materialIcon.transform;
            break;
        }

        StartCoroutine(IEPlayDropItemCollectedAnim(target));
    }

    IEnumerator IEPlayDropItemCollectedAnim(Transform target) {

        // Time is normalised by 0.2 s, so the pulse lasts about 0.2 s; scale is 1 +
        // 0.5·sin(π·time), peaking near 1.5 at mid-way, and is reset to exactly 1 because the last
        // frame stops short.
        var time = 0.0f;
        while (time < 1.0f) {
            target.localScale = Vector3.one + Vector3.one * Mathf.Sin(3.14f * time) * 0.5f;
            time += Time.deltaTime / 0.2f;
            yield return null;
        }
        target.transform.localScale = Vector3.one;
    }

    public void HitCountEffect(Int32 from, Int32 to)
    {
        // A count of 1 or less shows no combo number.
        if (to > 1)
        {
            PlayComboCountUpTo( from, to );
        }
    }

    void PlayComboCountUpTo( Int32 from, Int32 to )
    {
        // Starting by string name with the two ints packed in an object array lets StopCoroutine
        // with that name cancel a running count-up first.
        StopComboCountUp();
        StartCoroutine("IEPlayComboCountUpTo", new object[]{from, to});
    }

    IEnumerator IEPlayComboCountUpTo( object[] param )
    {
        var from = (Int32)param[0];
        var to = (Int32)param[1];
        // Spreads the steps over about 0.3 s. Example: from 2 to 5 gives 0.1 s, waited after each
        // of 2, 3, 4 and 5; values of 0 or below spawn nothing and cost no wait.
        float interval = 0.3f / ( to - from );
        
        for (var i = from; i <= to; i++)
        {
            if (i > 0)
            {
                var combo = Singleton<EffectManager>.I.CreateEffect(Singleton<EffectManager>.I.EffectParam.Common_ComboNumbers, Vector3.zero) as ComboNumbers;
                combo.Play( comboHelper, i, 1, ComboNumbers.ColorTypes.NORMAL );
                yield return new WaitForSeconds(interval);
            }
        }
    }

    /// <summary>
    /// プレイヤーの描くコンボライン生成時等のコンボカウントアップを行う.
    /// 連結したコンボ数を受け取り、0.5秒でそのコンボ数までカウントアップする.
    /// </summary>
    /// <param name="from">表示する最初のコンボ数</param>
    /// <param name="to">表示する最後のコンボ数</param>
    public void PlayComboLinkCountUpTo( Int32 from, Int32 to )
    {
        // A start below 1 is raised to 1, any stepped count-up is cancelled, and a single effect
        // counts itself up over 0.5 s.
        from = Mathf.Max(from, 1);
        StopComboCountUp();
        var combo = Singleton<EffectManager>.I.CreateEffect(Singleton<EffectManager>.I.EffectParam.Common_ComboNumbers, Vector3.zero) as ComboNumbers;
        combo.PlayWithCountUp (comboHelper, from, to, 0.5f, ComboNumbers.ColorTypes.NORMAL);
    }

    void StopComboCountUp()
    {
        StopCoroutine("IEPlayComboCountUpTo");
    }
}
