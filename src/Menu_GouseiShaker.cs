/*
 * Runs the shake scene of the synthesis flow. A bottle plays an intro animation, the player drags
 * to shake it, and a white-out leads on to the result. Initialize resets the state and subscribes
 * OnBottleAppeared and OnBottleAnimationFinished to the bottle's animation events, so it must run
 * before ShowBottle (reached from OnOpened) plays that animation. After the animation, touches
 * drive the bottle rotator, the camera dolly and Shake, while AutoShakeCoroutine spawns powder and
 * brightens the background on a shrinking interval. Either enough shake intensity or the
 * coroutine's elapsed time calls GoToGouseiResult, which acts only once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Menu_GouseiShaker : EX2D_GUIController {

	/// <summary>
	/// Deadline for elapsedTime in AutoShakeCoroutine; once the accumulated intervals reach 2.0,
	/// the coroutine starts the result transition and ends.
	/// </summary>
	private const float sceneDuration = 2.0f;

	/// <summary>
	/// Added to currentLightIntensity on every accepted shake, so the 23rd shake (23 × 0.045 =
	/// 1.035) is the first to reach 1.0 and trigger the result.
	/// </summary>
	private const float intensityDelta = 0.045f;

	/// <summary>
	/// Used only as the factor each auto-shake interval is multiplied by after every wait, not as a
	/// colour threshold.
	/// </summary>
	private const float backgroundColorThreshold = 0.9f;
	/// <summary>
	/// 合成用のデータです
	/// </summary>
	private GOUSEI_MODE gouseiMode;
	/// <summary>
	/// Sent with the selected items and shake count in the POWERUP request; only that mode reads
	/// it.
	/// </summary>
	private EquipmentModel baseEquipmentModel;
	/// <summary>
	/// Passed to the bottle to spawn items once it appears, and sent in the POWERUP request, so it
	/// must be set before the bottle animation plays.
	/// </summary>
	private Dictionary<ItemModel, int> selectedItems;

	/// <summary>
	/// 何回振ったか。
	/// </summary>
	private int shakeCount = 0;

	/// <summary>
	/// 現在の光の強さ。
	/// 0.0 f ~ 1.0 f
	/// </summary>
	private float currentLightIntensity = 0.0f;

	/// <summary>
	/// 未使用
	/// </summary>
	private Vector3 touchStartedPositionOnBottle;

	/// <summary>
	/// ボトル（ビン）のアニメーションが再生終了したかどうか
	/// </summary>
	private bool bottleAnimationFinished = false;

	/// <summary>
	/// シェイク可能かどうか
	/// アニメーション中はFalse、シェイク後Trueになる
	/// </summary>
	private bool isShakable = false;

	/// <summary>
	/// シェイクを開始したかどうか
	/// </summary>
	private bool shaking = false;

	/// <summary>
	/// 合成結果シーンに遷移しているかどうか
	/// </summary>
	private bool goingToResult = false;

	/// <summary>
	/// 経過時間
	/// </summary>
	private float elapsedTime = 0.0f;

	/// <summary>
	/// Carries the GouseiBottleRotator component and provides the GouseiItemShakeBottle and
	/// GouseiBottleAnimationPlayer instances used throughout the scene.
	/// </summary>
	[SerializeField]
	private PrefabLocator itemShakeBottleLocator;

	/// <summary>
	/// Overwritten in Initialize by the instance GUIManager returns, so any value assigned from
	/// outside is replaced.
	/// </summary>
	public Menu_GouseiPowderSpawn menu_GouseiPowderSpawn;

	/// <summary>
	/// Scene camera holding the ToggleTransformTweener and GouseiBottleCameraDolly components; it
	/// is enabled in Initialize and disabled in OnClosed, and its background red channel is read
	/// back as the current brightness.
	/// </summary>
	[SerializeField]
	private Camera perspectiveCamera;

	/// <summary>
	/// PerspectiveCameraが、視点を追従するオブジェクト
	/// </summary>
	[SerializeField]
	private Transform bottleDummyTransform;

	/// <summary>
	/// タップしてください
	/// </summary>
	[SerializeField]
	private GameObject textTapMe;
	#region setter

	/// <summary>
	/// 合成の種別を格納
	/// </summary>
	/// <param name="mode">
	/// Mode.
	/// </param>
	public void SetGouseiMode(GOUSEI_MODE mode) {
		gouseiMode = mode;
	}

	/// <summary>
	/// ベースとして使う装備を格納
	/// </summary>
	/// <param name="baseEquipment">
	/// Base equipment.
	/// </param>
	public void SetBaseEquipmentModel(EquipmentModel baseEquipment) {
		this.baseEquipmentModel = baseEquipment;
	}

	/// <summary>
	/// 課金装備に使う所持品を格納
	/// </summary>
	/// <param name="selected">
	/// Selected.
	/// </param>
	public void SetSelectedItems(Dictionary<ItemModel, int> selected) {
		this.selectedItems = selected;
	}
	#endregion
	/// <summary>
	/// ダンジョン合成初期化
	/// ボトル初期化
	/// </summary>
	private void Initialize()
	{
        // Menu_GouseiPowderSpawn初期化
        this.menu_GouseiPowderSpawn = GUIManager.GetMenu<Menu_GouseiPowderSpawn>();
        // The powder menu is opened before it is initialised and given its spawn centre, so that
        // powder spawned later follows bottleDummyTransform.
        this.menu_GouseiPowderSpawn.Open("None");
		this.menu_GouseiPowderSpawn.Initialize();
		this.menu_GouseiPowderSpawn.SetSpawnCenter(this.bottleDummyTransform);
		this.menu_GouseiPowderSpawn.SetWhiteBoardLayer(LayerMaskDef.GUI);

		// Starts at the origin; OnTouchMoved then moves it under the finger.
		bottleDummyTransform.position = Vector3.zero;

		// ボトル演出専用カメラを使用するため、GUICameraは非表示にする
		// 見た目を作り込む際は、この生成カメラを非アクティブとしてる
		this.perspectiveCamera.enabled = true;
		// Must start black because SetBackgroundColor never lowers brightness below the current
		// red channel.
		this.perspectiveCamera.backgroundColor = Color.black;
		GUIManager.I.GUIPerspectiveCamera.enabled = false;

		// ToggleTweenを使用するため事前に初期化
		ToggleTransformTweener camaraToggleTweener = this.perspectiveCamera.GetComponent<ToggleTransformTweener>();
		camaraToggleTweener.Init();

		GouseiBottleCameraDolly dolly = this.perspectiveCamera.GetComponent<GouseiBottleCameraDolly>();
		dolly.ResetPosition();

		GouseiBottleRotator itemShakeBottleRotator = this.itemShakeBottleLocator.GetComponent<GouseiBottleRotator>();
		itemShakeBottleRotator.Init ();

		GouseiItemShakeBottle gouseiItemShakeBottle = this.itemShakeBottleLocator.GetInstance<GouseiItemShakeBottle> ();
		gouseiItemShakeBottle.Init ();

		GouseiBottleAnimationPlayer bottleAnimationPlayer = gouseiItemShakeBottle.gameObject.GetComponent<GouseiBottleAnimationPlayer> ();
		bottleAnimationPlayer.Init ();
		// 両方のリスナをremoveしないと多重登録してしまうため、removeしている
		bottleAnimationPlayer.AppearingAnimationFinished -= this.OnBottleAppeared;
		bottleAnimationPlayer.AppearingAnimationFinished += this.OnBottleAppeared;
		bottleAnimationPlayer.AnimationFinished -= this.OnBottleAnimationFinished;
		bottleAnimationPlayer.AnimationFinished += this.OnBottleAnimationFinished;

		// Resetting every flag and counter here lets the scene run again from a clean state when
		// it is reopened.
		this.bottleAnimationFinished = false;
		this.isShakable = false;
		this.shaking = false;
		this.goingToResult = false;

		this.currentLightIntensity = 0.0f;

		this.textTapMe.SetActive(true);

		this.shakeCount = 0;
	}


	/// <summary>
	/// Shows the views.
	/// </summary>
	private void ShowViews () {
		ShowBottle ();

		GUIManager.GetMenu<Menu_Title>().Close();
		GUIManager.CloseFooter();
	}

	/// <summary>
	/// Loads the data.
	/// </summary>
	protected override void LoadAPIData() {
		Initialize();
	}

	#region Input Handling

	/// <summary>
	/// All three touch handlers return false and forward nothing until the bottle animation has
	/// finished.
	/// </summary>
	protected override bool OnTouchBegan (Vector3 inputPosition) {
		if (this.bottleAnimationFinished == false) 
		{
			return false;
		}

		GouseiBottleRotator itemShakeBottleController = this.itemShakeBottleLocator.GetComponent<GouseiBottleRotator>();
		itemShakeBottleController.OnTouchBegan (inputPosition);

		GouseiBottleCameraDolly itemShakeBottleCameraDolly = this.perspectiveCamera.GetComponent<GouseiBottleCameraDolly>();
		itemShakeBottleCameraDolly.OnTouchBegan (inputPosition);

		return true;
	}

	protected override bool OnTouchMoved (Vector3 inputPosition, Vector3 deltaPosition) {
		if (this.bottleAnimationFinished == false) 
		{
			return false;
		}

		GouseiBottleRotator itemShakeBottleController = this.itemShakeBottleLocator.GetComponent<GouseiBottleRotator> ();
		itemShakeBottleController.OnTouchMoved (inputPosition, deltaPosition);

		GouseiBottleCameraDolly itemShakeBottleCameraDolly = this.perspectiveCamera.GetComponent<GouseiBottleCameraDolly> ();
		itemShakeBottleCameraDolly.OnTouchMoved (inputPosition, deltaPosition);

		// Projects the touch through the GUI camera at the bottle locator's z, so the powder spawn
		// centre follows the finger.
		bottleDummyTransform.position = GUIManager.I.GUICamera.ScreenToWorldPoint(Vector3Utils.MergeZ (inputPosition, this.itemShakeBottleLocator.transform.localPosition.z));

		// シェイクを試行
		if (this.isShakable && deltaPosition.magnitude > 2.7f)
		{
			// Power is the drag distance in units of one sixteenth of the screen height, clamped
			// to 0..1.5; with Screen.height 1280 the unit is 80, so a 40-pixel move gives 0.5 and
			// a 200-pixel move gives 2.5, clamped to 1.5.
			this.Shake(Mathf.Clamp(deltaPosition.magnitude / (Screen.height / 16f), 0.0f, 1.5f), deltaPosition);
		}

		return base.OnTouchMoved (inputPosition, deltaPosition);
	}

	protected override bool OnTouchEnded (Vector3 inputPosition) {
		if (this.bottleAnimationFinished == false) 
		{
			return false;
		}

		GouseiBottleRotator itemShakeBottleController = this.itemShakeBottleLocator.GetComponent<GouseiBottleRotator> ();
		itemShakeBottleController.OnTouchReleased (inputPosition);

		GouseiBottleCameraDolly itemShakeBottleCameraDolly = this.perspectiveCamera.GetComponent<GouseiBottleCameraDolly> ();
		itemShakeBottleCameraDolly.OnTouchReleased (inputPosition);

		return true;
	}
	#endregion

	#region EX2D_GUIController Override
	public override void OnEscape() {
		//  nop; 戻りは不可能
	}

	private void OnBackButtonPressed() {
		// nop; 戻りは不可能
	}

	/// <summary>
	/// Shows the bottle, closes the title and footer, and fades the BGM out over 0.5 seconds.
	/// </summary>
	public override void OnOpened()
	{
		base.OnOpened();

		ShowViews ();
		Sounds.I.FadeOutBGM(0.5f);
	}

	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation (gameObject, animationName);
	}


	/// <summary>
	/// Raises the closed event.
	/// </summary>
	public override void OnClosed()
	{
		// ボトル演出用カメラを無効化する
		this.perspectiveCamera.enabled = false;
		// GUICameraを有効化する
		GUIManager.I.GUIPerspectiveCamera.enabled = true;
	}

	public override void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		base.OnOrientationChanged(orientation);
	}
	#endregion
	#region BottleHandling
	/// <summary>
	/// Its animation raises the AppearingAnimationFinished and AnimationFinished events that
	/// Initialize subscribed to.
	/// </summary>
	private void ShowBottle() {
		GouseiBottleAnimationPlayer bottleAnimationPlayer = this.itemShakeBottleLocator.GetInstance<GouseiBottleAnimationPlayer> ();
		bottleAnimationPlayer.Play ();
	}


	/// <summary>
	/// アニメーション終了Action　一つ目
	/// ボトルが出てきた時
	/// </summary>
	private void OnBottleAppeared() {
		// アイテムを生成
		GouseiItemShakeBottle gouseiItemShakeBottle = this.itemShakeBottleLocator.GetInstance<GouseiItemShakeBottle> ();
		// Fills the bottle with the selected items once the appearing part of the animation ends.
		gouseiItemShakeBottle.SpawnItems (this.selectedItems);
	}
	/// <summary>
	/// アニメーション終了Action　二つ目
	/// カメラを初期位置に
	/// 静止。
	/// </summary>
	private void OnBottleAnimationFinished() {
		// カメラを初期位置に
		this.perspectiveCamera.GetComponent<ToggleTransformTweener>().PlayTween("Normal", null);
		// From here touches are accepted and the first drag can shake.
		this.bottleAnimationFinished = true;
		this.isShakable = true;

		GouseiBottleCameraDolly itemShakeBottleCameraDolly = this.perspectiveCamera.GetComponent<GouseiBottleCameraDolly>();
		itemShakeBottleCameraDolly.ResetPosition ();
		itemShakeBottleCameraDolly.SetEnabale (true);
		// Touch control of the camera and bottle is switched on only after the intro animation, so
		// input cannot fight it.
		this.itemShakeBottleLocator.GetComponent<GouseiBottleRotator>().SetEnabale(true);

		// アニメーション終了。シェイク開始
		StartAutoShake(0.2f);
	}

	private void OnCameraTweenFinished( GameObject obj )
	{
	}
	#endregion

	/// <summary>
	/// シェイク時呼ばれるメソッド
	/// </summary>
	/// <param name="power">Power.</param>
	/// <param name="bottleVelocity">Bottle velocity.</param>
	private void Shake(float power, Vector3 bottleVelocity) {
		// On the first manual shake the light intensity restarts at 0 and elapsedTime drops by 1,
		// so the coroutine's 2.0 deadline moves back by one unit; while shaking is true the
		// coroutine also stops spawning its own powder.
		if (this.shaking == false) {
			this.currentLightIntensity = 0.0f;
			this.elapsedTime--;
		}

		this.shaking = true;

		// アニメーション終了後は不可
		if (this.isShakable == false) 
		{
			return;
		}

		// The count of accepted shakes is the value sent in the POWERUP request.
		this.shakeCount++;

		this.textTapMe.SetActive(false);

		GouseiItemShakeBottle gouseiItemShakeBottle = this.itemShakeBottleLocator.GetInstance<GouseiItemShakeBottle> ();
		gouseiItemShakeBottle.Punch (power);
		#region Powder
		// 白が強いと、何色の粉かわかりにくいため、明るすぎない色とすることで、カラフルに見せる
		Color powderColor = new Color (UnityEngine.Random.Range (0.25f, 1.0f), UnityEngine.Random.Range (0.25f, 1.0f), UnityEngine.Random.Range (0.25f, 1.0f), 1.0f);

		// Powder gets the intensity from before this shake's increment, so the first shake spawns
		// at 0.
		this.menu_GouseiPowderSpawn.SpawnPowder(this.currentLightIntensity, bottleVelocity, powderColor);

		this.currentLightIntensity += Menu_GouseiShaker.intensityDelta;

		// For example, after 22 shakes the intensity is about 0.99 and the 23rd reaches about
		// 1.035, which starts the result.
		bool isOverIntensity = 1.0f <= this.currentLightIntensity;

		if (isOverIntensity) {
			this.GoToGouseiResult ();
		}
		#endregion

		// Throttles shaking: further shakes are ignored for 0.1 seconds until EnableShake runs,
		// however fast the touch moves.
		this.isShakable = false;
		this.Invoke("EnableShake", 0.1f);
	}

	/// <summary>
	/// Enables the shake.
	/// </summary>
	private void EnableShake() {
		this.isShakable = true;
	}

	#region AutoShake

	/// <summary>
	/// Starts the auto shake.
	/// </summary>
	/// <param name="interval">後半のインターバルを決める値</param>
	private void StartAutoShake(float interval) {
		this.elapsedTime = 0.0f;

		// The coroutine starts with a 0.2-second interval, which then shrinks on each pass.
		this.StartCoroutine("AutoShakeCoroutine", 0.2f);
	}

	/// <summary>
	/// Stops the auto shake.
	/// </summary>
	private void StopAutoShake() {
		// Stopping by name only affects coroutines started by name, and this one was started by
		// name.
		this.StopCoroutine("AutoShakeCoroutine");
		// Zeroing the time ensures that a later StartAutoShake counts from 0.
		this.elapsedTime = 0.0f;
	}

	/// <summary>
	/// Autoshaking
	/// </summary>
	/// <param name="interval">インターバル</param>
	/// <returns>The shake coroutine.</returns>
	private IEnumerator AutoShakeCoroutine(float interval) {
		// Each pass spawns idle powder, advances time, checks the deadline, waits, and then
		// shrinks the interval by 0.9 with a floor of 0.025. Without the floor, 0.2 + 0.18 + 0.162
		// + … would only approach 2.0; with it, the interval stops shrinking after about 20 passes
		// (about 1.76 elapsed), and about ten more 0.025 steps pass 2.0.
		while (true) {
			if (this.shaking == false) {
				GouseiItemShakeBottle itemShakeBottle = this.itemShakeBottleLocator.GetInstance<GouseiItemShakeBottle>();
				// elapsedTime / 2 maps the 0..2 scene time onto 0..1 for the powder.
				itemShakeBottle.SpawnPowder(this.elapsedTime / 2.0f, Vector3.zero, Color.white);

				// Brightness is elapsedTime / 8, so it reaches only about 0.25 at the 2.0
				// deadline.
				this.SetBackgroundColor(this.elapsedTime / 2.0f / 4);
			}
			this.elapsedTime += interval;

			// The goingToResult check skips a second call when a shake has already started the
			// result.
			if (this.elapsedTime >= Menu_GouseiShaker.sceneDuration && this.goingToResult == false) {
				this.GoToGouseiResult();

				yield break;
			}

			yield return new WaitForSeconds(interval);

			// 後半は、間隔を短く
			interval = Mathf.Max(interval * Menu_GouseiShaker.backgroundColorThreshold, 0.025f);
		}
	}
	#endregion

	#region GoToGouseiResult

	/// <summary>
	/// ダンジョン合成演出開始
	/// </summary>
	private void GoToGouseiResult() {
		//  すでに演出中かどうかを取得
		if (this.goingToResult == true) {
			// 演出中は処理抜け
			return;
		}
		// 演出中にする
		this.goingToResult = true;
		// ホワイトアウト演出開始
		this.menu_GouseiPowderSpawn.WhiteFadeOut(0.5f, OnWhiteOutCompleted);
	}


	/// <summary>
	/// ホワイトアウト演出完了後の挙動
	/// 演出終了後、消耗API or トランジション開始
	/// </summary>
	private void OnWhiteOutCompleted() {
		// 自動シェイク演出停止
		this.StopAutoShake();

		// Only POWERUP waits on a server request before transitioning; every other mode
		// transitions at once.
		switch(this.gouseiMode) 
		{
		case GOUSEI_MODE.POWERUP:
			// 強化結果取得API呼び出し
			GUIManager.GetMenu<Menu_Kyoka>().RequestEquipmentCompo(this.baseEquipmentModel, this.selectedItems, this.shakeCount, (CompoModel compo) => {
				// 遷移処理
				this.TransitionImpl();
			}, (CompoModel compoModel)=> {
				// 強化結果取得API呼び出しに失敗した時
				// エラー発生させる
				OnReqestCompoErrorOccured(compoModel);
			});
			break;
		default:
            // 遷移処理
            this.TransitionImpl();
            break;
		}
	}

    /// <summary>
    /// 遷移処理実行
    /// </summary>
    private void TransitionImpl()
    {
        // 非表示処理
        this.menu_GouseiPowderSpawn.SetWhiteBoardLayer(LayerMaskDef.GUI);
        // Menu_GouseiMainを取る
        var gouseiMain = GUIManager.GetMenu<Menu_GouseiMain>();
        // 前画面 => Menu_GouseiMain => Menu_GouseiResult に遷移
        Singleton<GUIBgManager>.I.TransitionWhiteOut
        (
            from: this,
            to: gouseiMain,
            OnCompleteFadeOut: () => {
                // Menu_GouseiMainの朝顔Panelが非表示になる
                GUIManager.CloseFooter();
                // The main menu's UI is hidden during the white fade before DispGouseiResult
                // builds the result UI on fade-in.
                gouseiMain.HideUI();
                GUIManager.GetMenu<Menu_Title>().Close();
                
                // A running tutorial is advanced one step as part of this transition.
                var isTutorial = UITutorialManager.I.Current != null;
                if (isTutorial)
                {
                    UITutorialManager.I.Next();
                }
            },
            OnCompleteFadeIn: () =>
            {
                // Menu_GouseiResultのUI生成
                gouseiMain.DispGouseiResult();
            },
            bgName: GUIBgManager.GachaScene
        );
    }

    /// <summary>
    /// Menu_GouseiMainに遷移せず、Menu_Kyokaに戻らせる時
    /// 現状は強化失敗時のトランジションしかない
    /// </summary>
    private void GoBackToKyoka()
    {
        // 非表示処理
        this.menu_GouseiPowderSpawn.SetWhiteBoardLayer(LayerMaskDef.GUI);
        // Menu_Kyokaを取る
        var kyoka = GUIManager.GetMenu<Menu_Kyoka>();
        // 1つ目の処理
        Singleton<GUIBgManager>.I.TransitionWhiteOut
        (
            from: this,
            to: kyoka,
            OnCompleteFadeOut: () =>
            {
                // The powder menu opened in Initialize is closed once the screen is fully white.
                this.menu_GouseiPowderSpawn.Close("None");
            },
            OnCompleteFadeIn: () => { },
            bgName: "bg_party"
        );
    }

    /// <summary>
    /// Kyokaサーバーリクエストでエラー発生時
    /// </summary>
    /// <param name="compoModel">Compo model.</param>
    private void OnReqestCompoErrorOccured(CompoModel compoModel) {
		// ERR_UNKNOWN sends the player back to the title; any other error code returns to the
		// power-up menu.
		Dialog.ErrorDialog(compoModel, ( errorRetruneCode ) => 
		{
			switch( errorRetruneCode )
			{
			case ErrorCode.ERR_UNKNOWN:				// コード不明エラー。他にどのエラーコードにも該当しなかったエラー
				ReturnTitle(null);
				break;
			default:
				// KyokaMenuに戻ります
				GoBackToKyoka();
				break;
			}
		});
	}

	#endregion

	/// <summary>
	/// 引数から取った数値を、背景の明度に間引いて適用する
	/// </summary>
	/// <param name="intensity">光度（1.0 f ~ 0.0 f）</param>
	private void SetBackgroundColor(float intensity) {
		// The red channel stands for the current grey level, so brightness only ever rises; a
		// lower intensity than the current one leaves the colour unchanged.
		float currentIntensity = this.perspectiveCamera.backgroundColor.r;
		intensity = Mathf.Max(intensity, currentIntensity);

		this.perspectiveCamera.backgroundColor = new Color(intensity, intensity, intensity, 1.0f);
	}
}
