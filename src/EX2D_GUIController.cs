/*
 * Runs one 2D GUI panel. Each frame it reads the first touch or the mouse and raycasts through
 * GUICamera against GUILayerMask to find EX2D_Button components. It turns the input phases into
 * press, long-press and back-key callbacks, but only for buttons that belong to this panel.
 * Opening and closing move currentState between Opened and Closed, passing through Opening or
 * Closing when an animation is used; subclasses supply the animations and the hooks such as
 * OnOpened and OnClosed. OpenPanel adds a load step: it pushes the panel onto the GUIManager
 * stack, forces input off, and runs a coroutine that waits on the load counters before ShowPanel
 * opens it. A static lock shared by every controller lets at most one button or back event fire
 * per frame, and LateUpdate clears it.
 */
using UnityEngine;
using System.Collections;

public class EX2D_GUIController : MonoBehaviour {
	// 種別
	public enum Type {
		Menu,  	// メニュー
		Popup, 	// ポップアップ
	}
	public Type type;			// 種別
	
	public Camera GUICamera;					// GUIカメラ
	public LayerMask GUILayerMask;				// GUIレイヤー
	
	// 状態
	public enum State {
		Idle,		// 初期状態
		Opening,	// 開始中
		Opened,		// 開始済み
		Closing,	// 終了中
		Closed,		// 終了済み
	}
	/// <summary>
	/// Only this class can write this private field: Open, ShowPanel, OnOpened, OnClosed, Close,
	/// _ClosePanel and the two Play*Animation methods.
	/// </summary>
	private State currentState = State.Closed;	// 現在の状態
	
	/// <summary>
	/// Update checks this flag before running CheckTouch. Code normally writes it through
	/// ControllerEnabled; OnOpened writes the field directly.
	/// </summary>
	private bool m_ControllerEnabled;           // Inputのコントロールを有効にするかを表します
	/// <summary>
	/// OpenPanel sets this to true, so every ControllerEnabled = true issued while data is loading
	/// still leaves input off. Only OnOpened clears it.
	/// </summary>
	private bool forceControllerDisable;// contollerを強制的にdisableにするかを表します
	/// <summary>
	/// When this is set and the loaded scene is "Battle", Open locks InputManager.InputLock with
	/// this panel as the owner. OnClosed unlocks it under the same test.
	/// </summary>
	public bool needInputBlockInGame;   // バトル中にInputManagerのForceDisableをするかを表します
	/// <summary>
	/// When the controller is disabled, Update still calls OnUpdateSub if this is set, but
	/// CheckTouch does not run.
	/// </summary>
	protected bool EnableUpdateSub;             // コントローラが無効の場合でも、OnUpdateSubを実行させるかを表します
	
	/// <summary>
	/// Both the Escape check at the end of CheckTouch and the base OnEscape require this flag.
	/// </summary>
	public bool BackKeyEnabled;					// バックキーを有効にする
	public int ScrollViewLength;				// スクロールビュー描画
	public string TitleText = string.Empty;			// タイトル文字列
    public OnCloseCallBackDelegate OnCloseCallback;  // Publicコールバック
	/// <summary>
	/// The base OnEscape forwards a press of this object's EX2D_Button only when this field is
	/// non-null.
	/// </summary>
	private GameObject dummyBackKeyButton;	// バックキー用ボタン
	/// <summary>
	/// Open(animationName, payload) sets this. Close and _ClosePanel Destroy it and clear it, so
	/// the panel owns the object only while it is open.
	/// </summary>
	protected Object payloadObject;					// 子クラスはつかない。一時的にオブジェクトを保持するため
	
	public bool IsShowTitle;		// タイトル表示フラグ

	// 入力
	protected Vector3 mBeginInputPosition;			// タッチされた座標
	protected Vector3 mPrevInputPosition;			// 前回のタッチ座標
	/// <summary>
	/// This holds the name of the button hit at Began. A release fires a press only if the button
	/// hit then has the same name, so sliding onto a different button cancels the press.
	/// </summary>
	protected string mBeginInputButton;				// タッチされたボタン
	/// <summary>
	/// This is the button that was scaled up at Began. Whether it is null decides which Ended
	/// branch runs. It is cleared on release, after a long press, when the pointer leaves it, and
	/// on close.
	/// </summary>
	protected EX2D_Button mPressedButton;			// 押されたボタン
	/// <summary>
	/// CheckTouch resets this to Stationary at the start of every call. A frame with no new input
	/// therefore counts as Stationary.
	/// </summary>
	public TouchPhase InputPhase = TouchPhase.Began; // 入力フェイズ
	/// <summary>
	/// This is the time of the last accepted Began, and it is reset again after a press. A Began
	/// within 0.2 s of it is ignored, and a long press needs more than 0.8 s since it.
	/// </summary>
	private float mTapTime = 0;					// タップ開始時間
	/// <summary>
	/// OnOpened sets this. On the next input frame the phase is forced to Began and the previous
	/// position is reset, so a touch that was already held when the panel opened starts fresh
	/// instead of producing a jump in Moved.
	/// </summary>
	private bool onControllerStartingFrame = false; // コントローラが、Enableになった瞬間かを表します。

	/// <summary>
	/// This field is static, so all controllers share it. A press, a long press or the back key
	/// sets it, and LateUpdate clears it after all Updates of the frame. Once one panel handles an
	/// event, the others skip presses and the back key for the rest of that frame.
	/// </summary>
	private static bool m_IsButtonLocked = false;	// フレーム内での唯一のボタンロック

	// ロード用
	private IErrorResponseModel _loadingDataErrorModel;
	private string m_OpenPanelAnimation;
	private string m_CloseAnimation;
	/// <summary>
	/// _LoadAPIData zeroes all three counters. It then waits until m_LoadSuccessCount reaches
	/// m_ConnectCount, or until m_LoadFailedCount rises above zero.
	/// </summary>
	protected int m_ConnectCount = 0;
	protected int m_LoadFailedCount = 0;
	protected int m_LoadSuccessCount = 0;

	// パネル表示のアニメーション前にコールする。
	public System.Action CompleteOpen;
	
	// 開く完了時にコールする。
	private System.Action m_OnOpendExt;        // 外で指定されるコールバック

	/// <summary>
	/// When this is false, OpenPanel, OnClosed and _ClosePanel skip pushing and popping this panel
	/// on the GUIManager stack.
	/// </summary>
	[SerializeField]
	private bool m_UsingGUIStack = true;

	/// <summary>
	/// This is an instance wrapper around the static lock, so setting it through any panel affects
	/// all panels.
	/// </summary>
	public bool IsButtonLocked
	{
		get { return m_IsButtonLocked; }
		set { m_IsButtonLocked = value; }
	}

	// get & set
	public State CurrentState
	{
		get
		{
			return currentState;
		}
	}

	/// <summary>
	/// While forceControllerDisable is set, the setter stores false whatever value is assigned. For
	/// example, the dialog callback in ShowDialog cannot re-enable input during an OpenPanel load.
	/// </summary>
	public bool ControllerEnabled
	{
		get { return m_ControllerEnabled; }
		set
		{
			if (forceControllerDisable)
			{
				m_ControllerEnabled = false;
			}
			else
			{
				m_ControllerEnabled = value;
			}
		}
	}

	/// <summary>
	/// OnOpened invokes this callback once and then clears it, so it has to be assigned again for
	/// each open.
	/// </summary>
	public System.Action OnOpenedExt
	{
		get { return m_OnOpendExt; }
		set { m_OnOpendExt = value; }
	}

	//----------------------------------------------------------------------
	// 状態の取得
	public State GetState()
	{
		return currentState;
	}
	/// <summary>
	/// True while an open or close animation is in progress. CheckTouch refuses presses and the
	/// back key in that state.
	/// </summary>
	public bool IsMoving()
	{
		return currentState == State.Opening || currentState == State.Closing;
	}

	//----------------------------------------------------------------------
	// Gizmos
	void OnDrawGizmos()
	{
		// Draws the screen outline in the editor: a 450x800 frame when the GUI camera's aspect
		// ratio is below 1 (portrait), and an 800x450 frame otherwise.
		if (Singleton<GUIManager>.I != null && Singleton<GUIManager>.I.GUICamera != null)
		{
			if (Singleton<GUIManager>.I.GUICamera.aspect < 1.0f)
			{
				Gizmos.DrawWireCube(transform.position, new Vector3(450f, 800f, 1f));
			}
			else
			{
				Gizmos.DrawWireCube(transform.position, new Vector3(800f, 450f, 1f));
			}
		}
	}

	//----------------------------------------------------------------------
	// 初期化
	private void Start()
	{
	}

	//----------------------------------------------------------------------
	// 入力チェック
	private void Update()
	{
		// インプットの可否
		if (ControllerEnabled)
		{
			// タッチチェック
			CheckTouch();
			
			// 継承先の処理
			OnUpdateSub();
		}
		else
		{
			// 処理を許可している時は、座標だけ
			if (EnableUpdateSub)
			{
				// Lets a subclass keep updating while touch handling is off.
				OnUpdateSub();
			}
		}
	}

	//----------------------------------------------------------------------
	// 後処理
	private void LateUpdate()
	{
		// フレームの終わりで解除
		m_IsButtonLocked = false;
	}

	//----------------------------------------------------------------------
	// タッチチェック
	protected void CheckTouch()
	{
		Vector3 wInputPosition;
		// Stationary is the default. Held-still touches, a mouse held without moving, and frames
		// with no input all reach the long-press branch below.
		InputPhase = TouchPhase.Stationary; // Default
		// マルチタップは抑止

		// 入力処理
		if (Input.touchCount > 0)
		{
			// シングルタッチ処理
			wInputPosition = Input.GetTouch(0).position;
			
			// Only touch 0 is read, so extra fingers are ignored.
			if (!onControllerStartingFrame)
			{
				InputPhase = Input.GetTouch(0).phase;
			}
			else
			{
				InputPhase = TouchPhase.Began;
				mPrevInputPosition = wInputPosition;    // 1f目のは無視
			}

			onControllerStartingFrame = false;          // リセット
		}
		else
		{
			// マウス処理
			if (Input.GetMouseButtonDown(0))
			{
				InputPhase = TouchPhase.Began;
				mPrevInputPosition = Input.mousePosition;	
			}
			
			// A held mouse button counts as Moved only when the cursor has moved since the last
			// frame; otherwise the phase stays Stationary.
			if (mPrevInputPosition != Input.mousePosition && Input.GetMouseButton(0))
			{
                if (!onControllerStartingFrame)
                {
				    InputPhase = TouchPhase.Moved;
                }
                else
                {
                    InputPhase = TouchPhase.Began;
                    mPrevInputPosition = Input.mousePosition;
                    onControllerStartingFrame = false;
                }
			}
			
			// This check comes last, so it wins. A mouse down and up in the same frame gives
			// Ended, and the Began branch never runs for that click.
			if (Input.GetMouseButtonUp(0))
			{
				InputPhase = TouchPhase.Ended;
			}

			// The cursor position is taken even with no button held, so mPrevInputPosition keeps
			// following the mouse.
			wInputPosition = Input.mousePosition;

		}
		// ---------------------------------------------------
		// 共通処理
		// ---------------------------------------------------
		if (InputPhase == TouchPhase.Began)
		{
			// ^^^^^^^^^^^^タップ開始^^^^^^^^^^^^
			// 短時間内のタップを防止する。(0.2秒)
			if ((Time.time - mTapTime) < 0.2f)
			{
				// This return also skips OnTouchBegan, the update of mPrevInputPosition and the
				// back-key check for this frame.
				return;
			}

			// While GUIBgManager is fading, only panels on the "Dialog" layer accept a new tap.
			if (Singleton<GUIBgManager>.I != null && Singleton<GUIBgManager>.I.IsFading && gameObject.layer != LayerMask.NameToLayer("Dialog"))
			{
				return;
			}
			
			// 初期化
			mBeginInputPosition = wInputPosition;
			mBeginInputButton = "";
			mTapTime = Time.time;
			
			// The ray reaches 3000 units and hits only the layers in GUILayerMask. The long-press
			// and release checks use the same values.
			Ray wRay = GUICamera.ScreenPointToRay(wInputPosition);
			RaycastHit hit;
			
			if (Physics.Raycast(wRay, out hit, 3000.0f, GUILayerMask.value))
			{
				EX2D_Button wButton = hit.collider.gameObject.GetComponent<EX2D_Button>();
				// ・ボタンは状態がEnableである必要がある
				// ・ボタンの親の名前とコントロールクラスの名前が同じである必要がある
				if (wButton != null && wButton.ButtonEnable && wButton.CallBackClass.name == gameObject.name && wButton.transform.IsChildOf(wButton.CallBackClass.transform))
				{
					// TouchBeganのみ記憶
					mBeginInputButton = wButton.name;
					
					mPressedButton = wButton;
					
					// ボタンの拡大
					if (mPressedButton.PressedScale != Vector3.one)
					{
						Vector3 defalutScale = mPressedButton.DefaultScale;
						// The button tweens over 0.1 s to DefaultScale multiplied by PressedScale
						// component by component. For example, a default of (1,1,1) and a
						// PressedScale of (1.1,1.1,1) give (1.1,1.1,1).
						iTween.ScaleTo(mPressedButton.gameObject, new Vector3(defalutScale.x * wButton.PressedScale.x, defalutScale.y * wButton.PressedScale.y, defalutScale.z * wButton.PressedScale.z), 0.1f);
					}
					
					// 自身のコールバックが呼ばれるようにする
					if (mPressedButton.CallBackClass.name == gameObject.name)
					{
						mPressedButton.OnTouchBeganCallBack();
					}
				}
			}
			
			// Input Began
			OnTouchBegan(wInputPosition);
		}
		else if (InputPhase == TouchPhase.Moved)
		{

            // ^^^^^^^^^^^^左右スライド^^^^^^^^^^^^
			Vector3 wBeginPosition = GUICamera.ScreenToWorldPoint(mPrevInputPosition);
			// Both points are converted to world space, so the delta passed to OnTouchMoved is
			// measured in world units since the last frame, not since the touch began.
			Vector3 wEndPosition = GUICamera.ScreenToWorldPoint(wInputPosition);
			Vector3 wDeltaPosition = wEndPosition - wBeginPosition;
			// Input Moved
			OnTouchMoved(wInputPosition, wDeltaPosition);

		}
		else if (InputPhase == TouchPhase.Stationary)
		{

			// 長押しボタンが押された。
			if (mPressedButton && mPressedButton.LongTapDetect && !m_IsButtonLocked)
			{
				
				// On each Stationary frame the ray is cast again. If it still hits the pressed
				// button more than 0.8 s after mTapTime, the long press fires, the scale snaps
				// back, and mPressedButton is cleared so the release does not also fire a normal
				// press.
				Ray wRay = GUICamera.ScreenPointToRay(wInputPosition);
				RaycastHit hit;
				
				if (Physics.Raycast(wRay, out hit, 3000.0f, GUILayerMask.value))
				{
					EX2D_Button wButton = hit.collider.gameObject.GetComponent<EX2D_Button>();
					if (wButton != null && wButton.transform.IsChildOf(wButton.CallBackClass.transform))
					{
						if (hit.transform == mPressedButton.transform)
						{
							if ((Time.time - mTapTime) > 0.8f) // 長押しが確定した。
							{
								m_IsButtonLocked = true;
								// コールバック
								wButton.OnButtonLongPressedCallBack();
								
								// スケールを元に戻す
								if (mPressedButton && mPressedButton.PressedScale != Vector3.one)
								{
									mPressedButton.gameObject.transform.localScale = mPressedButton.DefaultScale;
								}
								
								mPressedButton = null;
							}
						}
					}
					else
					{
						// A hit on an object that fails the button test, or a miss, drops the
						// pending press. A hit on a different valid button leaves it pending.
						mPressedButton = null;
					}
				}
				else
				{
					mPressedButton = null;
				}
			}
		}
		else if (InputPhase == TouchPhase.Ended && mPressedButton)
		{
			// ^^^^^^^^^^^^タップ終了^^^^^^^^^^^^
			
			// Input Ended
			bool wCallPressed = OnTouchEnded(wInputPosition);
			
			if (wCallPressed && !m_IsButtonLocked)
			{
				Ray wRay = GUICamera.ScreenPointToRay(wInputPosition);
				RaycastHit hit;
				
				if (Physics.Raycast(wRay, out hit, 3000.0f, GUILayerMask.value))
				{
					EX2D_Button wButton = hit.collider.gameObject.GetComponent<EX2D_Button>();

					// ・ボタンは状態がEnableである必要がある
					// ・ボタンの親の名前とコントロールクラスの名前が同じである必要がある
					// ・リプレイ選択時などシーンが遷移するボタンに対して連打が成立しないように
					// ・バトル中に一時停止ボタンを押し、こわれた世界に遷移し、テキストがフェードインを邪魔するＢＵＧ対応
					if (wButton != null && wButton.name == mBeginInputButton && wButton.transform.IsChildOf(wButton.CallBackClass.transform) && wButton.ButtonEnable && !IsMoving() && wButton.enabled && wButton.CallBackClass.name == gameObject.name)
					{
						// Input Pressed
						if ((Singleton<GUIBgManager>.I != null && !Singleton<GUIBgManager>.I.IsFading) || gameObject.layer == LayerMask.NameToLayer("Dialog"))
						{
							// Resetting mTapTime here makes CheckTouch ignore a new Began within
							// 0.2 s, which blocks a quick second press.
							m_IsButtonLocked = true;
							mTapTime = Time.time; // 2重押し防止
							
							// Back
							if (wButton.name == "Back") 
							{
								// A button named "Back" is routed to OnEscape instead of its own
								// callback, so it behaves like the back key.
								OnEscape();
							}
							// それ以外
							else
							{
								wButton.OnButtonPressedCallBack();
							}
						}
					}
				}
			}
			
			// スケールはすぐに元に戻す
			if (mPressedButton && mPressedButton.PressedScale != Vector3.one)
			{
				// Unlike the long-press path, which snaps back, the release tweens the scale back
				// over 0.2 s.
				iTween.ScaleTo(mPressedButton.gameObject, mPressedButton.DefaultScale, 0.2f);
			}
			
			mPressedButton = null;
		}
		else if (InputPhase == TouchPhase.Ended && mPressedButton == null)
		{
			// ^^^^^^^^^^^^タップ終了^^^^^^^^^^^^
			// Input Ended
			OnTouchEnded(wInputPosition);
		}
		
		// 前回タッチ座標
		mPrevInputPosition = wInputPosition;		

		// If any panel already fired an event this frame, the back key is not read.
		if (IsButtonLocked)
		{
			return;
		}
		
		// ^^^^^^^^^^^^エスケープボタン^^^^^^^^^^^^
		// バックキーが有効である
		if (!BackKeyEnabled)
		{
			return;
		}
		// アニメーション含めて動作中
		if (IsMoving())
		{
			return;
		}
		// Androidバックキー対応
		if (Input.GetKeyDown(KeyCode.Escape) && !m_IsButtonLocked && !Singleton<GUIBgManager>.I.IsFading)
		{

			// The lock is set before OnEscape runs, so panels that update later in the same frame
			// see it and ignore the same Escape press.
			m_IsButtonLocked = true;
			// Input Escape
			OnEscape();
			
			// The cancel sound plays whether or not OnEscape did anything.
			Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Cancel, 1.0F, 1.0F);
		}
	}

	//----------------------------------------------------------------------
	// 開始
	public virtual void Open(string animationName = "None")
	{
		// Application.loadedLevelName is compared with "Battle". OnClosed repeats the same test to
		// release the lock.
		if( needInputBlockInGame && (Application.loadedLevelName == "Battle") )
		{
			Singleton<InputManager>.I.InputLock.Lock(this);
		}


		gameObject.SetActive(true);
		
		// Localized strings and the title are set up after activation and before any animation
		// starts.
		AssignLocalizedStrings();
		
		// タイトルの表示
		if (IsShowTitle)
		{
			SetTitle();
		}
		
		// With "None", the panel snaps to the origin and OnOpened runs at once. Otherwise the base
		// PlayOpenAnimation only sets Opening, and the panel reaches Opened only when OnOpened is
		// called later.
		if (animationName.Equals("None"))
		{
			// クリアー
			gameObject.transform.localPosition = Vector3.zero;
			currentState = State.Opened;
			// OnOpenedを継承先で実装する為
			OnOpened();
		}
		else
		{
			PlayOpenAnimation(animationName);
		}
	}
	/// <summary>
	/// The payload is stored before opening, and Close or _ClosePanel destroys it.
	/// </summary>
	public virtual void Open(string animationName, Object payload)
	{
		payloadObject = payload;
		Open(animationName);
	}
	
	//----------------------------------------------------------------------
	// 終了
	public virtual void Close(string animationName = "None")
	{
		// Close runs its steps in order: restore the pressed button's scale, destroy the payload,
		// run OnCloseCallback, then either finish at once or disable input and start the close
		// animation. On the animated path the state stays Closing until OnClosed is called.
		if (mPressedButton != null)
		{
			mPressedButton.gameObject.transform.localScale = mPressedButton.DefaultScale;
			mPressedButton = null;
		}

		if (payloadObject != null)
		{
			Destroy(payloadObject);
			payloadObject = null;
		}

		if (OnCloseCallback != null)
		{
			OnCloseCallback();
		}

		if (animationName.Equals("None"))
		{
			currentState = State.Closed;
			ControllerEnabled = false;
			// OnClosedを継承先で実装する為
			OnClosed();
			gameObject.SetActive(false);
		}
		else
		{
			ControllerEnabled = false;
			PlayCloseAnimation(animationName);
		}
	}
    
	public virtual void SetExtendValue(int[] values)
    { 
        
    }
	//----------------------------------------------------------------------
	// ローカライズテキストの更新
	protected virtual void AssignLocalizedStrings()
	{
		
	}
	
	//----------------------------------------------------------------------
	// アニメーションの再生
	protected virtual void PlayOpenAnimation(string animationName)
	{
		// The base version only records the state; an override supplies the animation.
		currentState = State.Opening;
	}
	//----------------------------------------------------------------------
	// アニメーションの停止
	protected virtual void PlayCloseAnimation(string animationName)
	{
		currentState = State.Closing;
	}
	
	//----------------------------------------------------------------------
	// 回転
	public virtual void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		
	}
	
	//----------------------------------------------------------------------
	// 開始完了
	public virtual void OnOpened()
	{
		// The x and y of the local position are zeroed and z is kept.
		currentState = State.Opened;
		// 座標
		gameObject.transform.localPosition = new Vector3(0, 0, gameObject.transform.localPosition.z);
		// OpenPanelでLoadに動きます。
		SetGUICameraInChildrens();
		
		// 外で指定されたイベント
		if (m_OnOpendExt != null)
		{
			// Invoked once, then cleared.
			m_OnOpendExt();
			m_OnOpendExt = null;
		}

		// Animationで再度有効にすることを禁止する
		// Prefabの初期値をfalseにしている場合にエディタ上で実行したときに
		// 1f目は動作するので最初だけはtrueにしてあげる
		// 個別対応にしたかったが、保守性を優先しました
		m_ControllerEnabled = true;
		// The field was written directly just before this, and clearing the force flag here is
		// what lets input return after OpenPanel. Going through the setter would still have stored
		// false.
		forceControllerDisable = false;

		// Makes the next input frame a fresh Began; see CheckTouch.
		onControllerStartingFrame = true;
	}

	//----------------------------------------------------------------------
	// 終了完了
	public virtual void OnClosed()
	{
		// This undoes Open in reverse: disable input, hide the panel, release the battle input
		// lock, then pop the panel from the GUIManager stack.
		currentState = State.Closed;
		ControllerEnabled = false;
		
		// 表示の終了
		gameObject.SetActive(false);
		
		// バトル画面での終了時のリセット
		if (needInputBlockInGame && (Application.loadedLevelName == "Battle") )
		{
			Singleton<InputManager>.I.InputLock.Unlock(this);
		}

		// 遷移関連の更新
		if (Singleton<GUIManager>.I != null && m_UsingGUIStack)
		{
			Singleton<GUIManager>.I.PopStack(this);
		}
	}
	
	//----------------------------------------------------------------------
	// ボタンのタッチイベント
	public virtual void OnButtonTouched(EX2D_Button iButton)
	{
		
	}
	
	//----------------------------------------------------------------------
	// ボタンのプレスイベント
	public virtual void OnButtonPressed(EX2D_Button iButton)
	{
		
	}
	
	//----------------------------------------------------------------------
	// ボタンの長押しイベント
	public virtual void OnButtonLongPressed(EX2D_Button iButton)
	{
		
	}
	
	//----------------------------------------------------------------------
	// アップデート更新
	protected virtual void OnUpdateSub()
	{
	}

	//----------------------------------------------------------------------
	// タッチ開始
	protected virtual bool OnTouchBegan(Vector3 inputPosition)
	{
		// CheckTouch ignores the return value of this hook.
		return true;
	}
	
	//----------------------------------------------------------------------
	// タッチ移動
	protected virtual bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		// CheckTouch ignores the return value of this hook.
		return true;
	}
	
	//----------------------------------------------------------------------
	// タッチ終了
	protected virtual bool OnTouchEnded(Vector3 inputPosition)
	{
		// Returning false keeps the release from firing the button's press.
		return true;
	}
	
	//----------------------------------------------------------------------
	// バックキーのプレスイベント
	public virtual void OnEscape()
	{
		// The press is forwarded only while the panel is fully Opened and accepting input, and
		// only when a dummy back button exists. Subclasses such as EX2D_GUILayer replace this
		// route.
		if (ControllerEnabled && BackKeyEnabled && !IsMoving() && currentState == State.Opened && dummyBackKeyButton != null)
		{
			EX2D_Button dummyButton = dummyBackKeyButton.GetComponent<EX2D_Button>();
			if( dummyButton != null )
			{
				OnButtonPressed(dummyButton);
			}
		}
	}
	
	//----------------------------------------------------------------------
	public void SetTitle()
	{
		// TitleText is passed through GameString.GetString as a key, and an empty key leaves the
		// title menu untouched.
		if (string.IsNullOrEmpty(TitleText))
		{
			return;
		}

		Menu_Title menu = GUIManager.GetMenu<Menu_Title>();
		if (menu != null)
		{
			menu.TitleTextMesh.text = GameString.GetString(TitleText);
			menu.Open();
		}
	}
	/// <summary>
	/// This overload shows the message text as given, without looking it up.
	/// </summary>
	public void SetTitle(string message)
	{
		if (string.IsNullOrEmpty(message))
		{
			return;
		}

		Menu_Title menu = GUIManager.GetMenu<Menu_Title>();
		menu.TitleTextMesh.text = message;
		menu.Open();
	}
	public void HideTitle()
	{
		Menu_Title menu = GUIManager.GetMenu<Menu_Title>();
		menu.Close();
	}
	
	//----------------------------------------------------------------------
	// GUICameraの個別設定
	protected virtual void SetGUICameraInChildrens()
	{
		// GetComponentsInChildren without includeInactive skips sprites on inactive children.
		exSprite[] sprites = gameObject.GetComponentsInChildren<exSprite>();
		foreach (exSprite wSprite in sprites)
		{
			wSprite.renderCamera = this.GUICamera;
		}
	}

	//===================================================================
	// ダイアログ(継承先ではShowDialog以外でダイアログを呼び出さないこと)
	//===================================================================
	protected void ShowDialog(string message, EX2D_DialogType type = EX2D_DialogType.OK, EX2D_DialogCallback callback = null)
	{
		// Input stays off while the dialog is shown. Any dialog button turns it back on before the
		// caller's callback runs, through the setter, so the force flag still applies.
		ControllerEnabled = false;
		Dialog.Open("z", message, type, (EX2D_DialogButtonType buttonType) =>
		{
			ControllerEnabled = true;
			
			if (callback != null)
			{
				callback(buttonType);
			}
		});
	}

	//===================================================================
	// 新メニューフロー
	//===================================================================

	// レイアウトメニューの操作
	protected void PushLayer(EX2D_GUILayer layer)
	{
		// This panel is passed as the owner when the layer is pushed.
		Singleton<LayerActivator>.I.PushLayer(layer, this);
	}
	protected void PopLayer(EX2D_Button button = null)
	{
		Singleton<LayerActivator>.I.PopLayer();
	}
	protected void SwitchLayer(EX2D_GUILayer layer)
	{
		Singleton<LayerActivator>.I.SwitchLayer(layer, this);
	}
	protected void ClearLayers()
	{
		Singleton<LayerActivator>.I.ClearLayers();
	}
	//===================================================================
	// タイトル背景
	//===================================================================
	protected void AnimateTitleBg(GameObject obj)
	{
		
	}

	//===================================================================
	// 新しくデータをロードする
	//===================================================================
	public void OpenPanel(string animation = "None", bool request_my = true)
	{
		// スタックへ積む
		if (Singleton<GUIManager>.I != null && m_UsingGUIStack)
		{
			// The panel is pushed onto the stack before loading. The coroutine runs on GUIManager
			// because Unity cannot start a coroutine on an inactive GameObject, and this panel may
			// not be active yet.
			Singleton<GUIManager>.I.PushStack(this);
		}
		
		forceControllerDisable = true;
		ControllerEnabled = false;
		m_OpenPanelAnimation = animation;
		Singleton<GUIManager>.I.StartCoroutine(_LoadAPIData(request_my));
	}
	public virtual void ClosePanel(string animation = "None")
	{
		// Save runs _ClosePanel in the base version, so a subclass that overrides Save decides
		// when the close happens.
		m_CloseAnimation = animation;
		Save();
	}

	private IEnumerator _LoadAPIData(bool request_my = true)
	{
		// The counters are zeroed before LoadAPIData, so any requests it starts are counted from
		// zero.
		m_ConnectCount = 0;
		m_LoadSuccessCount = 0;
		m_LoadFailedCount = 0;

		LoadAPIData();

		// ロード開始
		Singleton<GUIManager>.I.DispConnecting(true);
		
		// APIの終了を待つ
		bool allSucceeded = false;

		// The loop polls once per frame and checks failure before success. With zero requests, 0
		// >= 0 ends the loop on the first pass without yielding, and ShowPanel runs in the same
		// frame.
		for (;;)
		{
			if (m_LoadFailedCount > 0)
			{
				OnLoadDataFailureHandled();
				yield break;
			}

			allSucceeded = (m_LoadSuccessCount >= m_ConnectCount);

			if (allSucceeded)
				break;

			yield return null;
		}

		Singleton<GUIManager>.I.DispConnecting(false);
		
		ShowPanel();
	}
	/// <summary>
	/// A true result tells the caller to stop. A null model counts as an error but shows no dialog.
	/// Any code other than ERR_NONE shows an error dialog, and closing that dialog returns to the
	/// title.
	/// </summary>
	protected bool ReturnTitleWhenErrorOccured<T>(T model, System.Action oncompletefade = null) where T : BaseModel<T>
	{
		if (model == null)
		{
			// エラー
			return true;
		}

		ErrorCode errorCode = model.GetErrorCode();
		
		switch (errorCode)
		{
		case ErrorCode.ERR_NONE:
			// エラーなし
			return false;
		default:
			{
				// API実行エラー
				Dialog.ErrorDialog(model, (ErrorCode error)=>
				{
					ReturnTitle(oncompletefade);
				});
				return true;
			}
		}
	}

	public virtual void CreateFooter()
	{
		// Gives the footer two callbacks: one runs OnEscape and the other runs ShowHome.
		GUIManager.OpenFooter(this, () =>
		{
			OnEscape();
		}, () =>
		{
			ShowHome();
		});
	}
	protected virtual void LoadAPIData()
	{
	}
	/// <summary>
	/// ShowPanel mirrors Open, but OnLoadedData runs first, before the panel is activated.
	/// CompleteOpen is called before the open animation starts, and no battle input lock is taken.
	/// </summary>
	private void ShowPanel()
	{
		// 専用のロードが終了した
		OnLoadedData();
		// 開始
		gameObject.SetActive(true);
		
		AssignLocalizedStrings();
		
		// タイトルの表示
		if (IsShowTitle)
		{
			SetTitle();
		}

		// アニメーション前にコールをする
		if (CompleteOpen != null)
			CompleteOpen();

		if (m_OpenPanelAnimation.Equals("None"))
		{
			// クリア
			gameObject.transform.localPosition = Vector3.zero;
			currentState = State.Opened;
			// OnOpenedを継承先で実装する為
			OnOpened();
		}
		else
		{
			PlayOpenAnimation(m_OpenPanelAnimation);
		}
	}
	protected virtual void OnLoadedData()
	{
	}
	protected virtual bool OnLoadDataFailed()
	{
		return false;
	}
	/// <summary>
	/// Any call makes the load coroutine stop and report the failure on its next poll.
	/// </summary>
	protected void LoadingErrorOccured(IErrorResponseModel loadingErrorModel)
	{
		_loadingDataErrorModel = loadingErrorModel;
		++m_LoadFailedCount;
	}
	
	private void OnLoadDataFailureHandled()
	{
		// If OnLoadDataFailed returns true, the return to the title is skipped.
		Debug.Log("[" + gameObject.name + "] OnLoadDataFailureHandeled");
		if (_loadingDataErrorModel == null)
		{
			_loadingDataErrorModel = HTTPRequest2.CreateClientErrorResponse<ResponseModel>(ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT, Message.Client_error_msg.ERR_CONNECTION_TIMEOUT);
		}
		
		Dialog.ErrorDialog(_loadingDataErrorModel, (ErrorCode error)=>
		{
			// どうしてもエラー処理とcompleteFadeOutを実行させないのであればOnLoadDataFailed内で実装すること。
			if (!OnLoadDataFailed())
			{
				ReturnTitle();
			}
		});
	}
	protected virtual void Save()
	{
		_ClosePanel();
	}

	protected void _ClosePanel()
	{
		// _ClosePanel works like Close, with two differences: OnPreClose runs first, and on the
		// immediate path the panel pops itself from the stack without calling OnClosed.
		OnPreClose();

		// ボタンも押さたままになったらスケールを元に戻す
		if (mPressedButton != null)
		{
			mPressedButton.gameObject.transform.localScale = mPressedButton.DefaultScale;
			mPressedButton = null;
		}

		if (payloadObject != null)
		{
			Destroy(payloadObject);
			payloadObject = null;
		}
		
		if (OnCloseCallback != null)
		{
			OnCloseCallback();
		}
		
		// A null animation counts as "None", which covers a _ClosePanel call that was not preceded
		// by ClosePanel.
		if (m_CloseAnimation == null || m_CloseAnimation.Equals("None"))
		{
			currentState = State.Closed;
			ControllerEnabled = false;
			gameObject.SetActive(false);

			// スタックから削除
			if (Singleton<GUIManager>.I != null && m_UsingGUIStack)
			{
				Singleton<GUIManager>.I.PopStack(this);
			}
		}
		else
		{
			ControllerEnabled = false;
			PlayCloseAnimation(m_CloseAnimation);				
		}
	}

	protected virtual void OnPreClose()
	{
		
	}
	//=================================
	// 自動生成のメニューはUsingGUIStack=off
	//=================================
	
	//---------------------------------
	// ホーム表示するよ
	public void ShowHome(System.Action complete_fade_out = null, bool startFromBlack = false)
	{
		// After the fade-out, the caller's callback runs, the stack is cleared, and Menu_Face is
		// opened last.
		Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Home>(), () =>
		{
			// フェードアウトの完了
			if (complete_fade_out != null)
			{
				complete_fade_out();
			}
			
			// スタック初期化
			Singleton<GUIManager>.I.ClearStack();
			
			// ツライチ表示は最後にする
			GUIManager.GetMenu<Menu_Face>().OpenPanel("None");
		}, () => {}, "bg_02", false, true);
	}
	
	//---------------------------------
	// ホーム→ショップ表示するよ
	public virtual void ShowShop(System.Action complete_fade_out = null)
	{
		Menu_Shop menu = GUIManager.GetMenu<Menu_Shop>();
		// The shop background is turned on before the transition starts.
		menu.EnableBackground(true);
		
		Singleton<GUIBgManager>.I.Transition(this, menu, () =>
		{
			// フェードアウトの完了
			if (complete_fade_out != null)
			{
				complete_fade_out();
			}
			
			// スタック初期化
			Singleton<GUIManager>.I.ClearStack();
			
			// ツライチ表示は最後にする
			GUIManager.GetMenu<Menu_Face>().OpenPanel("None");
		}, () => {}, "bg_02", false, true);
	}
	
	//---------------------------------
	// タイトル表示するよ->Bg_Start
	public void ReturnTitle(System.Action complete_fade_out = null)
	{
		// キャッシュのクリア
		Singleton<LocalCacheManager>.I.ClearAllCaches();
		
		// ホーム画面BGMを止める
		Singleton<Sounds>.I.FadeOutBGM(0.5f);

		// Caches are cleared and the BGM starts fading before the transition. After the fade, all
		// panels are closed before the caller's callback runs. Then the stack is cleared, the
		// title BGM starts and the connecting indicator is hidden.
		Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Opening>(), () =>
		{
			// 始まる前にまず全パネルを閉じる
			GUIManager.CloseAllPanel();
			
			// フェードアウトの完了
			if (complete_fade_out != null)
			{
				complete_fade_out();
			}
			
			// スタック初期化
			Singleton<GUIManager>.I.ClearStack();
			
			// BGM再生(タイトル)
			Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_MainTitle_DL);
			
			// 通信中パネル非表示
			Singleton<GUIManager>.I.DispConnecting(false);
		}, () => {}, "bg_start", false, true);
	}

	protected void RequestMy(System.Action<UserMyModel> onRequestCompleted)
	{
		// The connecting indicator is hidden before the error check. onRequestCompleted runs only
		// when the model reports no error.
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/user/my",
		(UserMyModel userMyModel) =>
		{
			// 他で出している・・・
			Singleton<GUIManager>.I.DispConnecting(false);
			if (ReturnTitleWhenErrorOccured<UserMyModel>(userMyModel))
			{
				return;
			}
			
			if (onRequestCompleted != null)
			{
				onRequestCompleted(userMyModel);
			}
		});
	}
	protected void RequestMyExt(System.Action<UserMyExtModel> onRequestCompleted)
	{
		// The same flow as RequestMy, for the "/user/myext" endpoint.
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyExtModel>("/user/myext",
		(UserMyExtModel userMyExtModel) =>
		{
			// 他で出している・・・
			Singleton<GUIManager>.I.DispConnecting(false);
			if (ReturnTitleWhenErrorOccured<UserMyExtModel>(userMyExtModel))
			{
				return;
			}
			
			if (onRequestCompleted != null)
			{
				onRequestCompleted(userMyExtModel);
			}
		});
	}
}
