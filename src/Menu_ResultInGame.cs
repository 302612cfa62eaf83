/*
 * Shows quest results. Initialize copies the server result and the pre-quest player data, builds
 * hidden reward icons, then starts a coroutine chain. The chain counts up money and EXP, animates
 * the EXP gauge across every level gained, waits on the level-up and event-reward dialogs when
 * they apply, and pops the reward icons one by one. It ends either with the recipe-piece sequence
 * or by revealing the OK button. Every timed step goes through Wait, and a finished touch sets the
 * shared skip flag, which cuts the current Wait short. isFinishResultAnim is set at the end,
 * stopping touches from skipping, and the OK button then calls onForward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Menu_ResultInGame : EX2D_GUIController
{
    // クエストで得た経験値のリスト
    private List<int> requireExps = new List<int>();
    // アイテム
    private List<ItemModel> rewardItems = new List<ItemModel>();
    // 装備
    private List<EquipmentModel> rewardEquips = new List<EquipmentModel>();
    // 報酬の一覧
    private List<GameObject> listItemRewards = new List<GameObject>();

    // ログイン時のリザルトモデル
    private MyModel prevMyModel;
    private QuestResultModel resultData;
    private int rewardMoney;
    private int rewardExp;
    /// <summary>
    /// New maximum minus the pre-quest maximum, e.g. maxAction 20 to 23 gives 3.
    /// </summary>
    private int increasedMaxAction;
    private int increasedMaxCost;

    // Bgの下段オフセットのアンカー
    [SerializeField]
    private Transform offsetAnchor;
    [SerializeField]
    private GameObject levelUpAnim;

    /// <summary>
    /// Grid spacing of reward icons: 55 units per column and per row.
    /// </summary>
    private Vector2 offsetMargin = new Vector2(55, 55);
    /// <summary>
    /// Final scale the OK button grows to.
    /// </summary>
    private Vector3 offsetScale = Vector3.one;
    [SerializeField]
    private exSpriteBorder expBorder;
    [SerializeField]
    private TextMesh dungeonNameText;
    [SerializeField]
    private TextMesh questNameText;
    [SerializeField]
    private TextMesh moneyNumText;
    [SerializeField]
    private TextMesh expNumText;
    [SerializeField]
    private TextMesh requireExpNumText;
    [SerializeField]
    private GameObject button;

	[SerializeField]
	private GameObject listItemRewardPrefab = null;

	[SerializeField]
	private GameObject listItemTreasureBoxPrefab = null;

	[SerializeField]
	private GameObject listItemRewardRecipePrefab = null;


	/// <summary>
	/// Once true, touches no longer call SkipResultAnims.
	/// </summary>
	private bool isFinishResultAnim = false;

    // レシピレベル上昇判定
    private bool needLevelUpDetail = false;

	/// <summary>
	/// Shared by every Wait; each Wait clears it on start and on exit, so a skip only shortens the
	/// Wait in progress.
	/// </summary>
	private bool skip = false;

    // ボタン押下時の遷移メッセージ処理
    private Action onForward = null;

	/// <summary>
	/// Expected as "recipeId,pieceNo" and read by debugResultRecipe.
	/// </summary>
	public static string debugResultGetPiece = string.Empty;
    /// <summary>
    /// Equipment and items are appended to the existing lists with AddRange, not replacing them,
    /// and the chain is started by name at the end.
    /// </summary>
    public void Initialize(BattleData battleData, QuestResultModel resultModel, Action onForward)
    {
        isFinishResultAnim = false;

        this.onForward = onForward;
        questNameText.text = battleData.QuestName;    // クエストのタイトルと
        dungeonNameText.text = battleData.DungeonName;
        expNumText.text   = "0";
        moneyNumText.text = "0";
        prevMyModel = battleData.PrevMyModel.my;
        resultData  = resultModel;
        requireExps = resultModel.exps;
        rewardExp   = resultModel.reward.experience;
        rewardMoney = resultModel.reward.money;

        if (resultModel.reward.equipments != null &&
            resultModel.reward.equipments.Count != 0)
        {
            rewardEquips.AddRange(resultModel.reward.equipments);
        }

        if (resultModel.reward.items != null &&
            resultModel.reward.items.Count != 0)
        {
            rewardItems.AddRange(resultModel.reward.items);
        }

        // 元の情報を上書いてしまうので、先出し
        requireExpNumText.text = prevMyModel.requiredExperience.ToString();

        increasedMaxAction = resultData.my.maxAction - prevMyModel.maxAction;
        increasedMaxCost = resultData.my.maxCost - prevMyModel.maxCost;

        // レベルアップレベル詳細
        if( prevMyModel.lv < resultModel.my.lv) {
            needLevelUpDetail = true;
        }
        else if (increasedMaxCost < 0)
        {
            Debug.LogError("maxCostの上昇値が負!!!!");
        }
        else if (increasedMaxAction < 0)
        {
            Debug.LogError("maxActionの上昇値が負!!!!");
        }


        // Starts the gauge at the pre-quest fill, e.g. experience 30 of 120 gives 0.25.
        SetExpBorder(NormalizeExp(prevMyModel.experience, prevMyModel.requiredExperience));  // 経験値バーの長さをセット
        GenerateListItemRewards();

        StartCoroutine("StartResultAnimations");
    }

    /// <summary>
    /// リザルト画面全体のアニメーション.
    /// </summary>
    /// <returns></returns>
    IEnumerator StartResultAnimations()
    {

        // Each counter runs for 0.65 s.
        float interval = 0.65f;
        
        // お金・経験値
        TextAnimation(moneyNumText, 0, rewardMoney, interval);
        yield return StartCoroutine(Wait(interval, ()=> {
            // TextAnimation tweens on this gameObject, so stopping it here and writing the final
            // value makes a skip end on the exact number.
            iTween.Stop(gameObject);
            moneyNumText.text = rewardMoney.ToString();
        }));
        TextAnimation(expNumText, 0, rewardExp, interval);
        yield return StartCoroutine(Wait(interval, ()=> {
            iTween.Stop(gameObject);
            expNumText.text = rewardExp.ToString();
        }));

        // レベルアップ帯演出
        yield return StartCoroutine(LevelUpAnimation());

        // レベルアップ詳細ポップアップ
        if (needLevelUpDetail)
        {
            // UIの表示
            GUIManager.GetMenu<Menu_LevelUpDetailDialog>().Open(increasedMaxAction, increasedMaxCost);

            // Polls once per frame until the dialog leaves the Opened state.
            while (GUIManager.GetMenu<Menu_LevelUpDetailDialog>().GetState() == State.Opened)
            {
                yield return null;
            }
            needLevelUpDetail = false;
        }
        // 経験値バーのアニメーションが完了していない時には、
        // レベルアップ後の経験値を表示しない
        yield return StartCoroutine(Wait(interval));

		// アイテムアニメーション
		yield return StartCoroutine("ListItemAnimation");

		// イベント関連の報酬
        if( resultData.eventReward != null && !string.IsNullOrEmpty( resultData.eventReward.message)) 
        {
            GUIManager.GetMenu<Menu_EventRewardDialog>().Open(resultData.eventReward);
        
            while (GUIManager.GetMenu<Menu_EventRewardDialog>().GetState() == State.Opened)
            {
                yield return null;
            }
        }


        // With a recipe, the button is revealed by the recipe sequence's callback; otherwise it is
        // revealed right here.
        if (resultData.reward.recipe != null)	// レシピを得る演出
        {
            // リザルトにエモートが被った時の暫定対処 ここから
            if (GUIManager.GetMenu<Menu_EmoteSelect>().CurrentState == State.Opened)
            {
                GUIManager.GetMenu<Menu_EmoteSelect>().Hide();
            }
            // ここまで

            yield return StartCoroutine( StartRecipeAnimations() );
        }
        else  {
            // ok ボタン出現
            iTween.ScaleTo(button, iTween.Hash("scale", offsetScale, "easetype", iTween.EaseType.easeOutBack, "time", 0.2f));  // ボタン演出
            isFinishResultAnim = true;
        }
    }

    /// <summary>
    /// レシピを得た場合に表示するアニメーション.
    /// </summary>
    /// <returns></returns>
    IEnumerator StartRecipeAnimations()
    {
        //リザルト画面内にレシピを獲得した場合の処理(ダブルオープン防止)
        if (resultData.reward.recipe != null)
        {
			//仮対処：GreateTreasureBox SEに被せるためoutタイミングで換える
            if(Sounds.I.m_BGMPlayer.isPlaying)
			    Sounds.I.FadeOutBGM(1.0f);

            // The button is hidden for the recipe sequence; the callback restarts the result BGM
            // if it is silent, shows and grows the button, and marks the animations finished.
            button.SetActive(false);
            yield return StartCoroutine( Wait(0.8f) );

            GUIManager.GetMenu<Menu_RecipeDetail>().initPieceGet(
                resultData.reward.recipe,
                resultData.reward.dropPieceNo,
                () =>
                {
                    if (!Sounds.I.m_BGMPlayer.isPlaying)
                        Sounds.I.PlayBGM(BGMClips.BGM_Result_DL);
                
                    button.SetActive(true);
                    iTween.ScaleTo(button, iTween.Hash("scale", offsetScale, "easetype", iTween.EaseType.easeOutBack, "time", 0.2f));  // ボタン出現
                    isFinishResultAnim = true;
                });
        }
    }

    /// <summary>
    /// 報酬を一つずつ出現させる演出. 宝箱は開けて中身を見せる.
    /// </summary>
    /// <returns></returns>
    IEnumerator ListItemAnimation()
    {
        // Each icon grows over 0.2 s.
        float interval = 0.2f;

        foreach (GameObject reward in listItemRewards)
        {
            Sounds.I.PlayBattleSE(Sounds.I.SEParameter.Result_PopItemIcon);
            iTween.ScaleTo(reward, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.easeOutBack, "time", interval));
            // Whether the Wait times out or is skipped, the icon is snapped to full scale.
            yield return StartCoroutine(Wait(interval, ()=> {
                iTween.Stop(reward);
                reward.transform.localScale = Vector3.one;
            }));

            // The box's own animation takes 0.5 s, or 1.4 s with the aura of a first get, before its icon pops.
            ListItemTreasureBox box = reward.GetComponent<ListItemTreasureBox>();
            if (box != null)
            {
                box.PlayBoxAnim();
                // SkipBoxAnim runs when this Wait ends, either by timeout or by a touch skip.
                yield return StartCoroutine(Wait((box.IsFirstGet ? 1.4f : 0.5f) + interval, box.SkipBoxAnim));
            }
        }
    }

    /// <summary>
    /// レベルアップ演出.
    /// </summary>
    /// <returns></returns>
    IEnumerator LevelUpAnimation()
    {
        // With several entries, each level gets a fill-to-full pass plus a logo, and the last
        // entry settles on the final values; e.g. entries [100, 250, 450] show two logos, with 150
        // and then 200 as the per-level figures.
        float animTime = 1f;
        float interval = 1f;

        // EXPゲージアニメーションは全てのレベル分行う
        if(requireExps.Count > 1) {

            for(int i = 0; i < requireExps.Count; i++) {
                if(i == 0) {
                    // First level: counts the previous requirement down to 0 and fills the gauge
                    // from its current fill to full.
                    TextAnimation(requireExpNumText, prevMyModel.requiredExperience, 0, interval);
                    SetExpBorder(((exSpriteBase)expBorder).scale.x, 1, interval);
                    yield return StartCoroutine(Wait(interval, ()=> {
                        iTween.Stop(gameObject);
                        requireExpNumText.text = "0";
                        SetExpBorder(1);
                    }));
                    ShowLevelUpLogo();
                    // レベル間演出用待ち時間
                    yield return new WaitForSeconds(animTime);

                    // Index i + 1 always exists here, because this branch runs only when Count is
                    // greater than 1.
                    requireExpNumText.text = (requireExps[i + 1] - requireExps[i]).ToString();
                    ((exSpriteBase)expBorder).scale = new Vector2(0, 1);
                    levelUpAnim.SetActive(false);
                }
                else if(i < requireExps.Count - 1) {
                    TextAnimation(requireExpNumText, requireExps[i+1] - requireExps[i], 0, interval);
                    SetExpBorder(0, 1, interval);
                    yield return StartCoroutine(Wait(interval, ()=> {
                        iTween.Stop(gameObject);
                        requireExpNumText.text = "0";
                        SetExpBorder(1);
                    }));
                    ShowLevelUpLogo();
                    yield return new WaitForSeconds(animTime);

                    requireExpNumText.text = (requireExps[i + 1] - requireExps[i]).ToString();
                    ((exSpriteBase)expBorder).scale = new Vector2(0, 1);
                    levelUpAnim.SetActive(false);
                }
                else if(i == requireExps.Count - 1) {
                    // Final state, e.g. required 500 and experience 125 gives a text of 375 and a
                    // gauge of 0.25.
                    int toRequiredExp = resultData.my.requiredExperience - resultData.my.experience;
                    float toExpBorder = NormalizeExp(resultData.my.experience, resultData.my.requiredExperience);

                    TextAnimation(requireExpNumText, resultData.my.requiredExperience, toRequiredExp, interval);
                    SetExpBorder(((exSpriteBase)expBorder).scale.x, toExpBorder, interval);
                    yield return StartCoroutine(Wait(interval, ()=> {
                        iTween.Stop(gameObject);
                        requireExpNumText.text = toRequiredExp.ToString();
                        SetExpBorder(toExpBorder);
                    }));
                }
            }
        }
        // レベルアップしていない時は、ゲージの伸ばす演出のみ
        else {
            // Without a level-up, only the gauge grows and the remaining requirement counts down.
            int toRequiredExp = resultData.my.requiredExperience - resultData.my.experience;
            float toExpBorder = NormalizeExp(resultData.my.experience, resultData.my.requiredExperience);

            TextAnimation(requireExpNumText, resultData.my.requiredExperience, toRequiredExp, interval);
            SetExpBorder(((exSpriteBase)expBorder).scale.x, toExpBorder, interval);
            yield return StartCoroutine(Wait(interval, ()=> {
                iTween.Stop(gameObject);
                requireExpNumText.text = toRequiredExp.ToString();
                SetExpBorder(toExpBorder);
            }));
        }
    }

    /// <summary>
    /// 指定時間待機する.
    /// </summary>
    /// <param name="duration">Duration.</param>
    /// <param name="onComplete">On complete.</param>
	IEnumerator Wait(float duration, Action onComplete = null)
    {
        float time = 0;
		skip = false;

		while (!skip)
		{
			// Time is added before the check, so the loop exits on the frame after the duration
			// passes.
			time += Time.deltaTime;
			if(time > duration)
				skip = true;
			yield return null;
		}

		skip = false;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    #region Animation

    /// <summary>
    /// void->intへのValueToComponentAnimation
    /// 数字が大きくなるアニメーションを作るもの
    /// オサレだから用途に関係無く実装な所は削らない。
    /// </summary>
    /// <param name="mesh">Mesh.</param>
    /// <param name="fromNumber">From number.</param>
    /// <param name="toNumber">To number.</param>
    /// <param name="time">Time.</param>
	void TextAnimation(TextMesh text, int fromNumber, int toNumber, float time)
	{
		text.transform.gameObject.SetActive(true);
        text.text = "0";
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", fromNumber,
            "to", toNumber,
            "time", time,
            "name", "GetGoldAnimation",
            "onupdate", (Action<float>) ( (value) => {
                text.text = Math.Floor(value).ToString();
            }),
            "oncomplete", (Action) ( () => {
            }),
            "easetype", iTween.EaseType.linear
        ));  
	}
    /// <summary>
    /// 演出を飛ばす
    /// </summary>
	void SkipResultAnims()
	{
		skip = true;
	}
    /// <summary>
    /// リストアイテムリワードを生成する.
    /// </summary>
    void GenerateListItemRewards()
    {
        int offsetCount = 0;

        foreach (var equipment in rewardEquips)
        {
            int row = offsetCount / 7;
            int col = offsetCount % 7;
            GameObject go = Instantiate(listItemTreasureBoxPrefab) as GameObject;
            go.name = "RewardEquipment";
            go.GetComponent<ListItemTreasureBox>().SetEquipmentData(equipment, null, 1);
			go.transform.localScale = Vector3.zero;
			go.transform.parent = offsetAnchor;
            go.transform.localPosition = new Vector3(col * offsetMargin.x, row * offsetMargin.y * -1, 0);
            listItemRewards.Add(go);
            offsetCount++;
        }
        
        // NOTE:itemとpieceはダイアログ上での表示を同じにするので、UIは一緒のを使う
        foreach (var item in rewardItems)
        {
            int row = offsetCount / 7;
            int col = offsetCount % 7;
            GameObject go = Instantiate(listItemRewardPrefab) as GameObject;
            go.name = "RewardItem";
            go.GetComponent<ListItemReward>().SetItemData(item, item.count);
			go.transform.localScale = Vector3.zero;
			go.transform.parent = offsetAnchor;
            go.transform.localPosition = new Vector3(col * offsetMargin.x, row * offsetMargin.y * -1, 0);
            listItemRewards.Add(go);
            offsetCount++;
        }

        if (resultData.reward.recipe != null)
        {
            int row = offsetCount / 7;
            int col = offsetCount % 7;
            GameObject go = Instantiate(listItemRewardRecipePrefab) as GameObject;
            go.name = "RewardRecipe";
            int rewardPieceNo = resultData.reward.dropPieceNo;
            // The piece shown is the recipe's pieces entry at dropPieceNo.
            go.GetComponent<ListItemReward>().SetPieceData(resultData.reward.recipe.pieces[rewardPieceNo]);
			go.transform.localScale = Vector3.zero;
			go.transform.parent = offsetAnchor;
            go.transform.localPosition = new Vector3(col * offsetMargin.x, row * offsetMargin.y * -1, 0);
            listItemRewards.Add(go);
            offsetCount++;
        }
    
	    // Active but invisible while its scale is zero, as OnOpened sets it, until a ScaleTo grows
	    // it.
	    button.SetActive(true);
    }

    void ShowLevelUpLogo()
    {
        Sounds.I.PlayBattleSE(Sounds.I.SEParameter.Result_Levelup);
        // Turned off and on again so each level-up re-enables the logo instead of leaving it on
        // from the previous level.
        if (levelUpAnim.activeSelf)
        { levelUpAnim.SetActive(false); }
        levelUpAnim.SetActive(true);
    }

    /// <summary>
    /// 経験値ゲージ表示アニメーションさせる.
    /// </summary>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    void SetExpBorder(float from, float to, float duration)
    {
        // Any running gauge tween is stopped first; the gauge sound restarts whenever it is not
        // playing, so it repeats for the whole tween.
        AudioClip se = SEParameter.GetClip(Sounds.I.SEParameter.Result_GaugeIncreasing);
        iTween.Stop(expBorder.gameObject);
        iTween.ValueTo(expBorder.gameObject, iTween.Hash(
            "from", from,
            "to", to,
            "time", duration,
            "onupdate", (Action<float>)( (value) => {
                expBorder.scale = new Vector2(value, 1);
                expBorder.Commit();
                if (!Sounds.I.isPlaying(se))
                {
                    Sounds.I.PlaySE(se);
                }
            })
        ));
    }
    /// <summary>
    /// Sets the gauge at once and cancels any gauge tween.
    /// </summary>
    void SetExpBorder(float value)
    {
        iTween.Stop(expBorder.gameObject);
        expBorder.scale = new Vector2(value, 1);
        expBorder.Commit();
    }
    float NormalizeExp(float currentExp, float requiredExp)
    {
        // Zero experience returns 0 without dividing, which also covers a zero requirement.
        if(currentExp == 0) {
            return 0;
        }
        return currentExp/requiredExp;
    }
    #endregion

    protected override void OnUpdateSub()
    {
        // A touch ending while animations run requests a skip; once they finish, touches are
        // ignored.
        if (Input.touches.Length > 0 && InputPhase == TouchPhase.Ended && !isFinishResultAnim )
        {
            SkipResultAnims();
        }
    }

    public override void OnButtonPressed(EX2D_Button iButton)
    {
        Debug.Log("Button Pressed : " + iButton.name);
        switch(iButton.name)
        {
            case "ButtonOK":
                if (onForward != null)
                    onForward();
                break;
        }

    }

    /// <summary>
    /// Parses "recipeId,pieceNo" and overwrites the reward recipe and piece number by ref; the
    /// string is cleared afterwards, so it applies once, and a string without exactly two parts is
    /// just cleared.
    /// </summary>
    private void debugResultRecipe()
    {
        if (!string.IsNullOrEmpty(debugResultGetPiece))
        {
            var args = debugResultGetPiece.Split(',');
            if (args.Length == 2)
            {
                int idRecipe = int.Parse(args[0]);
                int idPiece  = int.Parse(args[1]);

                Menu_RecipeDetail.DebugSetRecipeModel(idRecipe, idPiece, ref resultData.reward.recipe, ref resultData.reward.dropPieceNo);
            }

            debugResultGetPiece = string.Empty;
        }
    }

    /// <summary>
    /// Hides the logo and shrinks the button so that later reveals grow it from zero.
    /// </summary>
    public override void OnOpened()
    {
        levelUpAnim.SetActive(false);
        button.transform.localScale = Vector3.zero;
        
		base.OnOpened();
    }

}
