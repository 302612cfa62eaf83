/*
 * Drives one shared modal dialog in several layouts (OK, Yes/No, keyboard input, crystal cost, box
 * extension, age entry, selection list) and reports which button closed it, and also draws a row
 * of difficulty icons. Static helpers store a callback and call OpenDialog on the instance saved
 * by Awake. OpenDialog hides every optional part, then re-enables the ones the type needs. A press
 * records the button and starts the close animation. OnClosed then maps that button to OK, YES or
 * NO and runs the callback once, while SubmitAgeInput checks an entered age and chains the
 * confirm, request and result dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// ダイアログクラス.
/// </summary>
public class Dialog : EX2D_GUILayer
{
	/// <summary>
	/// OKボタン.
	/// </summary>
	public EX2D_Button ButtonOK = null;
	/// <summary>
	/// Yesボタン.
	/// </summary>
	public EX2D_Button ButtonYes = null;
	/// <summary>
	/// Noボタン.
	/// </summary>
	public EX2D_Button ButtonNo = null;
	/// <summary>
	/// キーボード入力.
	/// </summary>
	public EX2D_Button KeyboardInput = null;
	/// <summary>
	/// Closeボタン.
	/// </summary>
	public EX2D_Button ButtonClose = null;
	/// <summary>
	/// Yesボタン(拡張用).
	/// </summary>
	public EX2D_Button ButtonYesEx = null;
	/// <summary>
	/// Noボタン(拡張用).
	/// </summary>
	public EX2D_Button ButtonNoEx = null;

	/// <summary>
	/// コールバック.
	/// </summary>
	public EX2D_DialogCallback CallBack = null;
	/// <summary>
	/// 年齢入力後にコールされるコールバック.
	/// </summary>
	public EX2D_DialogCallback AgeInputCallback = null;
	/// <summary>
	/// 年齢入力が失敗した時にコールされるコールバック.
	/// </summary>
	public EX2D_DialogCallback AgeInputFailedCallback = null;
	/// <summary>
	/// 選択後にコールされるコールバック.
	/// </summary>
	public EX2D_DialogSelectionCallback SelectionCallback = null;

	/// <summary>
	/// キ−ボード 入力テキスト.
	/// </summary>
	[HideInInspector]
	public string InputText = string.Empty;

	/// <summary>
	/// 年齢入力ダイアログの入力値（月）.
	/// </summary>
	[HideInInspector]
	public string InputM = string.Empty;

	/// <summary>
	/// 年齢入力ダイアログの入力値（年）.
	/// </summary>
	[HideInInspector]
	public string InputY = string.Empty;

	/// <summary>
	/// エラーコード表示用オブジェクト.
	/// </summary>
	[SerializeField]
	TextMesh m_ErrorCode = null;
	/// <summary>
	/// 蓄魔石使用ダイアログ本文用オブジェクト.
	/// </summary>
	[SerializeField]
	TextMesh Description = null;
	/// <summary>
	/// Second text line, shown only in SELECT dialogs (see SetSubDescriptionTextPosition) and
	/// filled by SetSubDescription.
	/// </summary>
	[SerializeField]
	TextMesh SubDescription = null;
	/// <summary>
	/// 蓄魔石使用ダイアログ専用用オブジェクト.
	/// </summary>
	[SerializeField]
	GameObject CrystalBlock = null;
	/// <summary>
	/// ボックス拡張ダイアログ専用オブジェクト.
	/// </summary>
	[SerializeField]
	GameObject BoxExtendBlock = null;
	/// <summary>
	/// 年齢登録専用ダイアログ用オブジェクト.
	/// </summary>
	[SerializeField]
	GameObject AgeInputBlock = null;
	/// <summary>
	/// 選択式ダイアログ用用オブジェクト.
	/// </summary>
	[SerializeField]
	EX2D_Select SelectionBlock = null;
	/// <summary>
	/// 選択式ダイアログでの選択項目スクロール用オブジェクトへの参照 : TippyTouch かぶり防止.
	/// </summary>
	[SerializeField][AutoSet(false)]
	EX2D_Select_Scroller SelectorScroller = null;

	/// <summary>
	/// タッチ入力を防ぐためのマスク.
	/// </summary>
	[SerializeField]
	GameObject bgMask = null;

	/// <summary>
	/// Vertical drag distance summed over one touch; once it passes scrollThreshold the moves are
	/// forwarded to SelectorScroller. OnTouchEnded resets it to zero.
	/// </summary>
	private float deltaY = 0;
	/// <summary>
	/// Distance, in the units of deltaPosition.y, that a drag must exceed before it counts as a
	/// scroll.
	/// </summary>
	private float scrollThreshold = 8f;

	/// <summary>
	/// シングルトンのインスタンス.
	/// </summary>
	public static Dialog sInstance = null;
	/// <summary>
	/// シングルトンの実装.
	/// </summary>
	public void Awake()
	{
		// The last instance to wake wins. Every static helper below dereferences sInstance, so a
		// Dialog must have woken in the scene before any of them is called.
		sInstance = this;
	}

	/// <summary>
	/// Layout currently shown; OnClosed and OnEscape branch on it.
	/// </summary>
	[SerializeField]
	EX2D_DialogType m_DialogType = EX2D_DialogType.NONE;
	/// <summary>
	/// Static so IsOpening can be read without the instance. It is set true by OpenDialog and set
	/// false by the generic close path in OnClosed, by OnEscape, and when a selection item is
	/// chosen.
	/// </summary>
	private static bool m_IsOpning = false;
	private EX2D_Button m_LastPushedButton = null;	// 直前にタッチされたボタン

	/// <summary>
	/// Set by OnEscape so OnClosed plays no button sound for a back-key close; OpenDialog clears
	/// it.
	/// </summary>
	private bool m_IsEscape = false;

	#region 各種操作

	/// <summary>
	/// アニメーション付きでダイアログを表示します.
	/// </summary>
	protected override void PlayOpenAnimation( string animationName ){
		base.PlayOpenAnimation( animationName );
		transform.localPosition = Vector3.zero;
		EX2D_GUITransition.ExecAnimation( gameObject, animationName );
	}
	/// <summary>
	/// アニメーション付きでダイアログを閉じます.
	/// </summary>
	protected override void PlayCloseAnimation( string animationName ){
		// Detaching the mask leaves it out of the close transition applied to this object;
		// DesableBgMask later hides it and parents it back.
		if (bgMask != null) {
			bgMask.transform.parent = null;
		}
		base.PlayCloseAnimation( animationName );
		EX2D_GUITransition.ExecAnimation( gameObject, animationName );
	}

	/// <summary>
	/// アニメーション・指定キャプション・ダイアログ種別を指定して、ダイアログを表示します.
	/// </summary>
	public static Dialog Open(string animationName, string Message, EX2D_DialogType DialogType
		, EX2D_DialogCallback callBack = null,string error_code = null)
	{
		// The callback is stored on the shared instance before opening, replacing any callback a
		// previous dialog left there.
		Dialog.SetCallBack (callBack);
				return sInstance.OpenDialog ("FadeIn", Message, DialogType, error_code);
	}

	/// <summary>
	/// APIの戻りのレスポンスのエラーメッセージを表示する
	/// </summary>
	public static void ErrorDialog (Message.error_msg messageId, Action button_callback = null)
	{
		// Element 0 becomes the dialog body and element 1 goes into the error code text.
		string[] text = GameString.GetString (messageId);
		Singleton<Sounds>.I.PlayUISE (Singleton<Sounds>.I.UISEParameter.Error, 1.0f, 1.0f);
		Dialog.Open (
			"FadeIn", 
			text [0], 
			EX2D_DialogType.OK,
			(type) => {
				// Only an OK result is forwarded to button_callback; a back-key close of an OK
				// dialog also reports OK, because OnEscape maps that type to ButtonOK.
				if(type == EX2D_DialogButtonType.OK) {						
					if (button_callback != null) {
						button_callback();
					}
				}
			}, 
			text [1]);
	}

	/// <summary>
	/// Clientのエラーメッセージを表示する
	/// </summary>
	public static void ErrorDialog (Message.Client_error_msg messageId, Action button_callback = null)
	{
		string text = GameString.GetString(messageId);
		Singleton<Sounds>.I.PlayUISE (Singleton<Sounds>.I.UISEParameter.Error, 1.0f, 1.0f);
		// Single-string message, so no error code line is shown (error_code is null).
		Dialog.Open (
			"FadeIn", 
			text,
			EX2D_DialogType.OK,
			(type) => 
			{
				if(type == EX2D_DialogButtonType.OK)
				{
					if (button_callback != null) {
						button_callback();
					}
				}
			},
			null);
	}

	/// <summary>
	/// APIの戻りのレスポンスのエラーメッセージを表示する
	/// </summary>
	public static void ErrorDialog (IErrorResponseModel errorResponsModel, Action<ErrorCode> button_callback = null)
	{
		// When there is no error, no dialog opens and no sound plays; the callback runs at once
		// with NON_ERROR.
		if (!errorResponsModel.IsError ()) {
			Debug.Log ("[ErrorDialg] No Error");
			if (button_callback != null) {
				button_callback (ErrorCode.NON_ERROR);
			}
			return;
		}

		Singleton<Sounds>.I.PlayUISE (Singleton<Sounds>.I.UISEParameter.Error, 1.0f, 1.0f);
		string messageError = GameString.DecodeString (errorResponsModel.GetErrorMessage ());
		string messageDescription = string.Empty;
		if (errorResponsModel.IsErrorHarmless ()) {
			// 高リスクのエラーなら"E-(XXXXXX)"、そうでなければエラー番号のみ表示
			messageDescription = errorResponsModel.GetErrorNumber ();
		} else {
			// 高リスクのエラーなら"E-(XXXXXX)"、そうでなければエラー番号のみ表示
			messageDescription = string.Format(GameString.GetString(Message.Common_msg.ERROR_DIALOG_DESCRIPTION), errorResponsModel.GetErrorNumber ());
		}

		Dialog.Open (
			"FadeIn", 
			messageError, 
			EX2D_DialogType.OK,
			(type) => 
			{
				if(type == EX2D_DialogButtonType.OK)
				{
					if (button_callback != null) {
						// This callback receives the response's error code rather than the button
						// type.
						button_callback(errorResponsModel.GetErrorCode ());
					}
				}
			},
			messageDescription);
	}

	/// <summary>
	/// 蓄晶石のダイアログのアニメーションを実行します.
	/// </summary>
	public static Dialog CrystalDialog(string message, int current, int use, EX2D_DialogCallback complete){
		// Static wrappers forward to the instance methods on sInstance, and those instance methods
		// assign the callbacks themselves.
		return sInstance.OpenCrystalDialog(message, current, use, complete);
	}
	/// <summary>
	/// 蓄晶石拡張のダイアログのアニメーションを実行します.
	/// </summary>
	public static Dialog BoxExtendDialog(string message, int currentCrystal, int useCrystal, int currentBox,int maxBox, EX2D_DialogCallback complete){
		return sInstance.OpenBoxExtendDialog(message, currentCrystal, useCrystal, currentBox, maxBox, complete);
	}

	/// <summary>
	/// 年齢登録専用のダイアログのアニメーションを実行します.
	/// </summary>
	public static Dialog AgeInputDialog(string message, EX2D_DialogCallback complete, EX2D_DialogCallback failed = null){
		// failed may be null; in that case a No press or a rejected age only closes the dialogs.
		return sInstance.OpenAgeInputDialog(message, complete, failed);
	}
	/// <summary>
	/// 選択式のダイアログのアニメーションを実行します.
	/// </summary>
	public static Dialog SelectionDialog(string message, string selectionCaption, string description, Dictionary<int, string> selectionData, EX2D_DialogSelectionCallback callback){
		return sInstance.OpenSelectionDialog(message, selectionCaption, description, selectionData, callback);
	}
		
	/// <summary>
	/// [OK]ボタンを持ち選択式のダイアログをアニメーションなしで表示します.
	/// </summary>
	public static Dialog OKDialog(string msg, Action complete = null){
		if (complete != null) {
			// Adapts the parameterless Action to the button-callback signature; the button type is
			// ignored.
			SetCallBack ((EX2D_DialogButtonType buttonType) => {
				complete.Invoke();
			});
		} else {
			// Clears any callback left by an earlier dialog so that closing this one runs nothing
			// from before.
			SetCallBack (null);
		}

		return sInstance.OpenDialog ("None", msg, EX2D_DialogType.OK);
	}
	/// <summary>
	/// [OK]ボタンを持ち選択式のダイアログをアニメーションなしで表示します.
	/// </summary>
	public static Dialog OKDialog(Message.Common_msg type, Action complete = null){
		if (complete != null) {
			SetCallBack ((EX2D_DialogButtonType buttonType) => {
				complete.Invoke();
			});
		} else {
			SetCallBack (null);
		}

		return sInstance.OpenDialog ("None", GameString.GetString (type), EX2D_DialogType.OK);
	}
	/// <summary>
	/// [Yes] と [No]ボタンを持ち選択式のダイアログをアニメーションなしで表示します.
	/// </summary>
	public static Dialog YesNoDialog(string msg, EX2D_DialogCallback complete){
		// complete receives YES or NO. A back-key close reports NO because OnEscape maps YESNO to
		// ButtonNo.
		SetCallBack (complete);
		return sInstance.OpenDialog ("None", msg, EX2D_DialogType.YESNO);
	}
	/// <summary>
	/// [Yes] と [No]ボタンを持ち選択式のダイアログをアニメーションなしで表示します.
	/// </summary>
	public static Dialog YesNoDialog(Message.Common_msg type, EX2D_DialogCallback complete){
		SetCallBack (complete);
		return sInstance.OpenDialog ("None", GameString.GetString(type), EX2D_DialogType.YESNO);
	}

	/// <summary>
	/// キーボード 入力内容を返します.
	/// </summary>
	public static string GetInputText()
	{
		// Holds the last text returned by the keyboard for INPUT and INPUT_YESNO dialogs;
		// OpenDialog empties it whenever one of those opens.
		return sInstance.InputText;
	}

	/// <summary>
	/// ダイアログボタン押下時のコールバック登録します.
	/// </summary>
	public static void SetCallBack (EX2D_DialogCallback callback)
	{
		sInstance.CallBack = callback;
	}

	/// <summary>
	/// ダイアログ本文をセットします.
	/// </summary>
	public static void SetDescription (string msg)
	{
		// Line-length argument for InsertNewLineAuto: 18 by default and 36 when the system
		// language is English.
		int length = 18;
		if (Singleton<LocalizationManager>.I.GetSystemLanguage() == Language.EN) {
			length = 36;
		} 
		sInstance.Description.text = GameString.InsertNewLineAuto (msg,length);
	}
	/// <summary>
	/// Same wrapping rule as SetDescription, applied to the second text line.
	/// </summary>
	public static void SetSubDescription (string msg)
	{
		int length = 18;
		if (Singleton<LocalizationManager>.I.GetSystemLanguage() == Language.EN) {
			length = 36;
		} 
		sInstance.SubDescription.text = GameString.InsertNewLineAuto (msg,length);
	}
	public static Dialog OpenNetworkError (EX2D_DialogCallback callback)
	{
		// OK dialog showing the common network error text; Open stores callback as the generic
		// callback.
		return  (Open("None",GameString.GetString(Message.Common_msg.NETWORK_ERROR_OK),EX2D_DialogType.OK,callback));
	}
	#endregion

	#region ダイアログタイプ別の処理

	/// <summary>
	/// 蓄魔石ダイアログを生成します.
	/// </summary>
	/// <param name="callback">コールバック.</param>
	public Dialog OpenCrystalDialog(string message, int current, int use, EX2D_DialogCallback callback)
	{
		// Cleared so that a press from an earlier dialog cannot be read as this dialog's answer.
		m_LastPushedButton = null;
		Dialog dialog = OpenDialog ("None", message,EX2D_DialogType.CRYSTAL);
		Transform crystalBlock = CrystalBlock.transform;
		SetDescription (message);

		crystalBlock.Find ("TextCurrent").GetComponent<TextMesh> ().text = current.ToString ();
		// Shows the balance after paying: current 50 and use 5 display 45. The value is not
		// clamped, so a use larger than current shows a negative number.
		crystalBlock.Find ("TextNext").GetComponent<TextMesh> ().text = (current - use).ToString ();
		// Assigned after OpenDialog, which does not touch CallBack; both YES and NO reach it
		// through OnClosed.
		this.CallBack = callback;
		return dialog;
	}

	/// <summary>
	/// 蓄魔石拡張ダイアログを生成します.
	/// </summary>
	/// <param name="callback">コールバック.</param>
	public Dialog OpenBoxExtendDialog(string message, int currentCrystal, int useCrystal, int currentBox, int maxBox, EX2D_DialogCallback callback)
	{
		m_LastPushedButton = null;
		Dialog dialog = OpenDialog ("None", message,EX2D_DialogType.BOX_EXTEND);
		Transform boxExtendBlock = BoxExtendBlock.transform;
		SetDescription (message);

		// Children are found by path on each call. If one is renamed, Find returns null and the
		// GetComponent call on it throws.
		boxExtendBlock.Find ("Crystal/TextCurrent").GetComponent<TextMesh> ().text = currentCrystal.ToString ();
		boxExtendBlock.Find ("Crystal/TextNext").GetComponent<TextMesh> ().text = (currentCrystal - useCrystal).ToString ();
		boxExtendBlock.Find ("Box/TextCurrentBox").GetComponent<TextMesh> ().text = currentBox.ToString ();
		boxExtendBlock.Find ("Box/TextMaxBox").GetComponent<TextMesh> ().text = maxBox.ToString ();
		this.CallBack = callback;
		return dialog;
	}

	/// <summary>
	/// 年齢入力ダイアログを生成します.
	/// </summary>
	public Dialog OpenAgeInputDialog(string message, EX2D_DialogCallback completed, EX2D_DialogCallback failed)
	{
		m_LastPushedButton = null;
		// The name passed here has no effect on which animation plays, because OpenDialog sets
		// ScaleIn for every type.
		Dialog dialog = OpenDialog ("ScaleIn", message, EX2D_DialogType.AGE_INPUT);
		SetDescription (message);

		AgeInputCallback = completed;
		AgeInputFailedCallback = failed;
		// The generic callback reacts only to NO. YES never reaches it, because OnClosed sends an
		// AGE_INPUT Yes press to SubmitAgeInput and returns first.
		SetCallBack ((EX2D_DialogButtonType type) => {
			if (type == EX2D_DialogButtonType.NO && AgeInputFailedCallback != null) {
				AgeInputFailedCallback(type);
			}
		});

		return dialog;
	}
	/// <summary>
	/// 選択ダイアログを生成します.
	/// </summary>
	public Dialog OpenSelectionDialog(string message, string selectionCaption, string description, Dictionary<int, string> selectionData, EX2D_DialogSelectionCallback callback)
	{
		m_LastPushedButton = null;

		// Only the values are kept, in the dictionary's enumeration order; the int keys are not
		// passed to SelectionBlock.
		List<string> selectionList = selectionData.Select (c => c.Value).ToList ();
		Dialog dialog = OpenDialog ("None", message, EX2D_DialogType.SELECT);
		SelectionBlock.ClearListItems ();
		SelectionBlock.Setup (selectionCaption, selectionList, null, null, 0);

		SetDescription (message);
		SetSubDescription (description);

		SelectionCallback = callback;
		// No generic callback is set: the choice is reported through SelectionCallback when a
		// SelectItem_ button closes the dialog, and any other close runs nothing.
		SetCallBack (null);
		return dialog;
	}

	/// <summary>
	/// ダイアログ表示アニメーション名を指定して、リライアに渡されたダイアログタイプの挙動（パーツON/OFF）を指定します.
	/// </summary>
	private Dialog OpenDialog(string animationName, string Message, EX2D_DialogType DialogType, string error_code = null)
	{
		// 入力ブロックさせるマスクがあればオン.
		if (bgMask != null) {
			// The mask is switched on first so taps behind the dialog are blocked while it opens.
			bgMask.SetActive (true);
		}

		m_LastPushedButton = null;
		// Every caller's animation name is replaced here, so all dialogs open with ScaleIn.
		animationName = "ScaleIn";

		ControllerEnabled = true;

		// ダイアログの表示アニメーション名を指定して、アニメーション開始.
		OpenPanel( animationName );

		m_IsOpning = true;
		m_IsEscape = false;

		m_DialogType = DialogType;

		// Cleared on each open so an error code from the previous dialog does not remain; it is
		// set again near the end when error_code is given.
		m_ErrorCode.text = string.Empty;

		// The single instance is reused for every layout, so all optional parts are hidden first
		// and SetActiveDialogObjects re-enables only those needed for DialogType.
		ButtonOK.gameObject.SetActive(false);
		ButtonNo.gameObject.SetActive(false);
		ButtonYes.gameObject.SetActive(false);
		if( ButtonClose != null )
		{
			ButtonClose.gameObject.SetActive(false);
		}
		if( ButtonYesEx != null )
		{
			ButtonYesEx.gameObject.SetActive(false);
		}
		if( ButtonNoEx	!= null )
		{
			ButtonNoEx.gameObject.SetActive(false);
		}

		// A null message keeps the previous body text.
		if (Message != null) {
			SetDescription (Message);
		}
		if (CrystalBlock != null) {
			CrystalBlock.SetActive (false);
		}
		if (BoxExtendBlock != null) {
			BoxExtendBlock.SetActive (false);
		}
		if (KeyboardInput != null) {
			KeyboardInput.gameObject.SetActive (false);
		}
		if(AgeInputBlock != null)
		{
			AgeInputBlock.gameObject.SetActive (false);
		}
		if (SelectionBlock != null) {
			SelectionBlock.gameObject.SetActive (false);
		}
		SetActiveDialogObjects (DialogType);
		SetTextPosition (DialogType);
		SetSubDescriptionTextPosition (DialogType);


		// Input layouts start empty, both in InputText and in the keyboard component.
		if (this.m_DialogType == EX2D_DialogType.INPUT_YESNO
			|| this.m_DialogType == EX2D_DialogType.INPUT) {
			Dialog.sInstance.InputText = string.Empty;
			if (KeyboardInput != null) {
				KeyboardInput.GetComponent<Keyboard> ().Clear ();
			}
		}

		if (error_code != null) {
			this.m_ErrorCode.text = error_code;
		}

		return this;

	}

	/// <summary>
	/// ダイアログのタイプに応じて、ボタン等のオブジェクトのアクティブを切り替える.
	/// </summary>
	private void SetActiveDialogObjects(EX2D_DialogType		type)
	{
		// ButtonOK, ButtonYes and ButtonNo are used here without null checks, as are
		// KeyboardInput, ButtonYesEx, ButtonNoEx, AgeInputBlock and SelectionBlock for their
		// types, so each must be assigned for the layouts that use it.
		switch (type) {
		case EX2D_DialogType.CRYSTAL:
			ButtonYes.gameObject.SetActive (true);
			ButtonNo.gameObject.SetActive (true);
			if (CrystalBlock != null) {
				CrystalBlock.gameObject.SetActive (true);
			}
			break;
		case EX2D_DialogType.BOX_EXTEND:
			ButtonYes.gameObject.SetActive (true);
			ButtonNo.gameObject.SetActive (true);
			if (BoxExtendBlock != null) {
				BoxExtendBlock.gameObject.SetActive (true);
			}
			break;
		case EX2D_DialogType.INPUT:
			ButtonOK.gameObject.SetActive (true);
			KeyboardInput.gameObject.SetActive (true);
			break;
		case EX2D_DialogType.INPUT_YESNO:
			KeyboardInput.gameObject.SetActive (true);
			ButtonYesEx.gameObject.SetActive (true);
			ButtonNoEx.gameObject.SetActive (true);
			break;

		case EX2D_DialogType.OK:
			ButtonOK.gameObject.SetActive (true);
			break;

		case EX2D_DialogType.YESNO:
			ButtonYes.gameObject.SetActive (true);
			ButtonNo.gameObject.SetActive (true);
			break;
		case EX2D_DialogType.AGE_INPUT:
			AgeInputBlock.gameObject.SetActive (true);
			ButtonYes.gameObject.SetActive (true);
			ButtonNo.gameObject.SetActive (true);
			break;

		case EX2D_DialogType.SELECT:
			SelectionBlock.gameObject.SetActive (true);
			// With a Close button the list closes through it; without one, Yes and No are shown
			// instead.
			if( ButtonClose != null )
			{
				ButtonClose.gameObject.SetActive(true);
			}
			else
			{
				ButtonYes.gameObject.SetActive(true);
				ButtonNo.gameObject.SetActive(true);
			}
			break;

		case EX2D_DialogType.NONE:
			break;
		}
	}
	private void SetTextPosition(EX2D_DialogType type)
	{
		// Picks a named body-text placement through ToggleTransformTweener. Some placements are
		// shared: INPUT and INPUT_YESNO use BoxExtend, and SELECT uses AgeInput.
		switch (type) {
		case EX2D_DialogType.CRYSTAL:
			Description.GetComponent<ToggleTransformTweener>().Set("Crystal");
			break;
		case EX2D_DialogType.INPUT:
		case EX2D_DialogType.BOX_EXTEND:
		case EX2D_DialogType.INPUT_YESNO:
			Description.GetComponent<ToggleTransformTweener>().Set("BoxExtend");
			break;
		case EX2D_DialogType.AGE_INPUT:
		case EX2D_DialogType.SELECT:
			Description.GetComponent<ToggleTransformTweener>().Set("AgeInput");
			break;
		default:
			Description.GetComponent<ToggleTransformTweener>().Set("Default");
			break;
		}
	}
	private void SetSubDescriptionTextPosition(EX2D_DialogType type)
	{
		// The sub line appears only in SELECT dialogs; every other type hides it.
		switch (type) {
		case EX2D_DialogType.SELECT:
			SubDescription.gameObject.SetActive(true);
			SubDescription.GetComponent<ToggleTransformTweener>().Set("Default");
			break;
		default:
			SubDescription.gameObject.SetActive(false);
			break;
		}
	}
	private void SetErrorCode(string error_code)
	{
		if (m_ErrorCode != null && !string.IsNullOrEmpty (error_code)) {
			string text = GameString.GetString ("ERROR_" + error_code);

			if(text == null)
			{
				text = GameString.GetString( "ERROR_001001" );
			}

			SetDescription (text);
			m_ErrorCode.text = error_code;
		}
	}
	#endregion

	/// <summary>
	/// 各ボタン押下時の処理.
	/// </summary>
	/// <param name="iButton">押されたボタン.</param>
	public override void OnButtonPressed( EX2D_Button iButton )
	{
		// Recorded first so that OnClosed, which does the dispatching, knows which button ended
		// the dialog.
		m_LastPushedButton = iButton;

		// Keyboardの表示.
		if (iButton == KeyboardInput) {
			// Keyboard buttons open an input keyboard and keep the dialog open; the entered text
			// is stored when the keyboard reports back.
			iButton.GetComponent<Keyboard> ().Open ((result, inputText) => {
				InputText = inputText;
			});
			return;
		} else if(iButton.name == "AgeM"){
			iButton.GetComponent<Keyboard> ().Open ((result, inputText) => {
				InputM = inputText;
			});
			return;
		} else if(iButton.name == "AgeY"){
			iButton.GetComponent<Keyboard> ().Open ((result, inputText) => {
				InputY = inputText;
			});
			return;
		}

		// 選択系
		if(iButton.name.StartsWith("SelectionItem"))
		{
			// Selection buttons are handed to SelectionBlock and also keep the dialog open.
			SelectionBlock.SelectItem(iButton);
			return;
		}
		if (iButton.name == "ButtonSelection")
		{
			SelectionBlock.SelectStart(iButton);
			return;
		}

		// ダイアログ閉じる
		ClosePanel("ScaleOut");
	}

	public override void OnClosed()
	{
		// Dispatch happens here, once the panel reports it has closed, rather than when the button
		// is pressed.
		base.OnClosed ();
		// ボタンが押されていなかったらキャンセル扱い
		if (m_LastPushedButton == null) {
			// マスクを戻す.
			DesableBgMask();
			// With no recorded press (for example OnEscape's default case), the close counts as a
			// cancel: the mask is reset and no callback runs.
			return;
		}

		EX2D_Button iButton = m_LastPushedButton;

		// 選択系
		if (iButton.name.StartsWith("SelectionItem"))
		{
			SelectionBlock.SelectItem(iButton);
			return;
		}
		if (iButton.name == "ButtonSelection")
		{
			SelectionBlock.SelectStart(iButton);
			return;
		}


		// OKボタン
		EX2D_DialogButtonType buttonType = EX2D_DialogButtonType.NONE;
		// Back-key closes skip the sound but still report the mapped button type.
		if (iButton == ButtonOK) {
			if (!m_IsEscape) {
				Singleton<Sounds>.I.PlayUISE (Singleton<Sounds>.I.UISEParameter.Ok, 1.0f, 1.0f);
			}
			buttonType = EX2D_DialogButtonType.OK;
		}
		// Yesボタン
		else if (iButton == ButtonYes || iButton == ButtonYesEx) {
			if (!m_IsEscape) {
				Singleton<Sounds>.I.PlayUISE (Singleton<Sounds>.I.UISEParameter.Ok, 1.0f, 1.0f);
			}
			buttonType = EX2D_DialogButtonType.YES;
		}
		// Noボタン
		else if (iButton == ButtonNo || iButton == ButtonNoEx) {
			if (!m_IsEscape) {
				Singleton<Sounds>.I.PlayUISE (Singleton<Sounds>.I.UISEParameter.Cancel, 1.0f, 1.0f);
			}
			buttonType = EX2D_DialogButtonType.NO;
		}
		else {
			// Keyboardの表示.
			if (iButton == KeyboardInput) {
				// Same keyboard handling as OnButtonPressed, applied to a recorded press that was
				// not OK, Yes or No.
				iButton.GetComponent<Keyboard> ().Open ((result, inputText) => {
					InputText = inputText;
				});
				return;
			} else if(iButton.name == "AgeM"){
				iButton.GetComponent<Keyboard> ().Open ((result, inputText) => {
					InputM = inputText;
				});
				return;
			} else if(iButton.name == "AgeY"){
				iButton.GetComponent<Keyboard> ().Open ((result, inputText) => {
					InputY = inputText;
				});
				return;
			}
		}

		// 年齢入力ダイアログのボタン押下時
		if (m_DialogType == EX2D_DialogType.AGE_INPUT && iButton == ButtonYes) {
			// The mask and the open flag are left as they are, because SubmitAgeInput opens
			// another dialog on this same instance right away.
			SubmitAgeInput ();
			return;
		} else if (m_DialogType == EX2D_DialogType.SELECT) {
			// Item buttons named with the SelectItem_ prefix report the choice through
			// SelectionCallback, using the buttonType mapped above, and skip the generic callback.
			if (iButton.name.StartsWith ("SelectItem_")) {
				m_IsOpning = false;
				SelectionBlock.SelectItem (iButton);
				if (SelectionCallback != null) {
					SelectionCallback (buttonType, SelectionBlock.SelectedString, SelectionBlock.SelectedIndex);
				}
				return;
			}
		}

		// マスクを戻す.
		DesableBgMask();
		m_IsOpning = false;

		// コールバックがあればコールして
		if (CallBack != null) {
			// The field is cleared before invoking, so a callback that opens the next dialog and
			// stores a new callback keeps it instead of having it wiped here.
			EX2D_DialogCallback callback = CallBack;
			CallBack = null;	// 念のためnullしておく
			callback (buttonType);
		}
	}

	/// <summary>
	/// 戻るキーボタン。
	/// </summary>
	public override void OnEscape()
	{
		// The back key stands in for a button per type: OK answers OK, while YESNO and BOX_EXTEND
		// answer No. INPUT, CRYSTAL and AGE_INPUT ignore the back key and stay open.
		switch (m_DialogType) {
		case EX2D_DialogType.OK:
			m_LastPushedButton = ButtonOK;
			break;
		case EX2D_DialogType.YESNO:
		case EX2D_DialogType.BOX_EXTEND:
			m_LastPushedButton = ButtonNo;	// Noボタンで閉じる.
			break;
		case EX2D_DialogType.INPUT:
			return;
		case EX2D_DialogType.CRYSTAL:
			// default nothing
			return;
		case EX2D_DialogType.AGE_INPUT:
			// default nothing
			return;
		default:
			// Other types close with no recorded button, which OnClosed treats as a cancel with no
			// callback.
			m_LastPushedButton = null;
			break;
		}

		ClosePanel("ScaleOut");

		m_IsOpning = false;
		m_IsEscape = true;
	}

	private void SubmitAgeInput()
	{
		Debug.Log (InputY + ":" + InputM);
		bool isError = false;
		if(InputM == null || InputY == null){
			isError = true;
		}
		// The year must contain four consecutive digits somewhere in the string; the range check
		// below limits it to 1900 through the current year.
		string pattern = "[0-9]{4}";
		if (Regex.Match (InputY, pattern).Success == false) {
			isError = true;
		}
		if (Regex.Match (InputY, pattern).Success == false) {
			isError = true;
		}
		try {
			// int.Parse throws on empty or non-numeric text, and the catch turns that into a
			// validation error. For example, month 13 fails the 1 to 12 check, and a year equal to
			// this year with a later month counts as a future date and fails too.
			int m = int.Parse (InputM);
			if (m < 1 || 12 < m) {
				isError = true;
			}
			int y = int.Parse (InputY);
			if (y < 1900
				|| y > DateTime.Now.Year || (y == DateTime.Now.Year && m > DateTime.Now.Month)) {
				isError = true;
			}
		} catch (Exception) {
			isError = true;
		}

		// On failure an OK dialog replaces this one and reports NO to the failed callback once it
		// is dismissed.
		if (isError) {
			OKDialog (GameString.GetString (Message.Common_msg.REG_AGE_ERROR), () => {
				if (AgeInputFailedCallback != null) {
					AgeInputFailedCallback (EX2D_DialogButtonType.NO);
				}
			});
		} else {

			// The REG_AGE_CONFIRM format is filled with the year as argument 0 and the month as
			// argument 1.
			string text = string.Format (GameString.GetString (Message.Common_msg.REG_AGE_CONFIRM), InputY, InputM);

			Dialog.Open("ScaleIn", text, EX2D_DialogType.YESNO,
				(EX2D_DialogButtonType buttonType) => {
					if (buttonType == EX2D_DialogButtonType.YES) {
						
						// 自分の情報を更新
						Singleton<HTTPRequest2>.I.RequestAPI<ResponseModel> (
							"/user/updateage",
							HTTP.MakePostParams2 (new string[] { "birthYear", InputY, "birthMonth", InputM }),
							(ResponseModel response) => {
									// On success the cached extension data is cleared and fetched
									// again so that is13thOver reflects the new birth date.
									if (!response.IsError ()) {
										// ステータスだけを消す
										Singleton<LocalCacheManager>.I.MyExt.Clear ();
										Singleton<LocalCacheManager>.I.MyExt.get (
											(userMyExt) => {
												// AgeInputCallback receives YES only when is13thOver
												// is set; otherwise a warning dialog is shown and NO
												// is reported.
												if (userMyExt.myExt.is13thOver) {
													if (AgeInputCallback != null) {
														AgeInputCallback (EX2D_DialogButtonType.YES);
													}
												} else {
													OKDialog (GameString.GetString (Message.Common_msg.REG_UNDER_AGE_WORNING), () => {
														if (AgeInputFailedCallback != null) {
															AgeInputFailedCallback (EX2D_DialogButtonType.NO);
														}
													});
												}
											}, null);
									} else {
										// A server error shows the standard error dialog and then
										// reports NO.
										Dialog.ErrorDialog (response, (ErrorCode errorCode) => {
											if (AgeInputFailedCallback != null) {
												AgeInputFailedCallback (EX2D_DialogButtonType.NO);
											}
										});
									}
							});
					} else {
						Debug.Log ("NO");
						if (AgeInputFailedCallback != null) {
							AgeInputFailedCallback (EX2D_DialogButtonType.NO);
						}
					}
				});
		}
	}

	protected override bool OnTouchMoved( Vector3 inputPosition, Vector3 deltaPosition )
	{
		// Adds the absolute vertical movement until the threshold is passed. For example, moves of
		// 3, 3 and 3 give sums of 3, 6 and 9, so from the third move on the deltas go to
		// SelectorScroller.
		if (deltaY < scrollThreshold) {
			deltaY += Mathf.Abs(deltaPosition.y);
		}
		if (deltaY > scrollThreshold) {
			SelectorScroller.OnTouchMoved(inputPosition, deltaPosition);
		}
		return true;
	}

	protected override bool OnTouchEnded( Vector3 inputPosition )
	{
		// Returns false when the gesture passed the threshold and true otherwise; the sum is reset
		// for the next touch.
		bool canScroll = deltaY > scrollThreshold;
		deltaY = 0;
		return !canScroll;
	}

	private void DesableBgMask()
	{
		if (bgMask != null) {
			bgMask.SetActive (false);
			// Parented back under the dialog, with its local transform reset and local z set to 3,
			// so the next OpenDialog only has to switch it on.
			bgMask.transform.parent = transform;
			bgMask.transform.ClearLocal();
			bgMask.transform.localPosition = new Vector3(0, 0, 3);
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is dialog opening.
	/// </summary>
	/// <value><c>true</c> if this instance is opening; otherwise, <c>false</c>.</value>
	public static bool IsOpening
	{
		get {
			return m_IsOpning;
		}
	}
}

/// <summary>
/// Shows a difficulty level as a row of copies of a template sprite and sizes a bordered background
/// to fit the row; SetDiff rebuilds the row only when the level changes.
/// </summary>
public class DifficaltyCount : MonoBehaviour {
	/// <summary>
	/// Set to -1 in Awake so the first SetDiff call builds the row for any non-negative level, 0
	/// included.
	/// </summary>
	int m_LastDifficult = 0;
	/// <summary>
	/// Template width, read once in Awake; together with m_SpriteMargin it gives the step between
	/// icons.
	/// </summary>
	float m_SpriteWidth = 0;
	/// <summary>
	/// Locator start position saved in Awake; SetDiff offsets from this value, so repeated calls do
	/// not accumulate shifts.
	/// </summary>
	Vector3 m_LocatorBasePos;
	public int defaultDiff = 1;
	[SerializeField]
	private exSpriteBorder m_Bg = null;
	[SerializeField]
	private Transform m_RateLocator;
	[SerializeField]
	private exSprite m_RateSpriteBase = null;
	[SerializeField]
	private List<Transform> m_RateSpriteList = new List<Transform>();
	[SerializeField]
	private float m_SpriteMargin = 0f;

	// Use this for initialization
	void Awake () {
		m_LastDifficult = -1;
		if (m_RateSpriteBase != null) {
			m_SpriteWidth = m_RateSpriteBase.width;
		}
		if (m_RateLocator != null) {
			m_LocatorBasePos = m_RateLocator.localPosition;
		}
		
	}
	
	public void SetDiff (int difficult) {
		if (m_RateLocator == null) {
			return;
		}
		if (m_RateSpriteBase == null) {
			return;
		}
		// Same level as last time: nothing is rebuilt.
		if (m_LastDifficult == difficult) {
			return;
		}
		m_LastDifficult = difficult;
		// Old clones are destroyed before new ones are made. Unity defers Destroy until the end of
		// the frame, but the list itself is cleared immediately.
		if (m_RateSpriteList.Count > 0){
			m_RateSpriteList.ForEach ((s) => {
					if (s != null) {
						Destroy (s.gameObject);
					}
			});
			m_RateSpriteList.Clear();
		}
		// The template is active while cloning so the clones start active, and it is hidden
		// afterwards so only the clones show.
		m_RateSpriteBase.gameObject.SetActive(true);
		for (int i = 0; i < difficult; ++i) {
			Transform clone = MonoBehaviour.Instantiate (m_RateSpriteBase.transform) as Transform;
			clone.parent = m_RateLocator;
			// The position uses the count before Add, so clone i sits at i × (width + margin) ×
			// scale.x. With width 20, margin 4 and scale 1, level 3 places clones at 0, 24 and 48.
			clone.localPosition = Vector3.right * (m_SpriteWidth + m_SpriteMargin) * (float)m_RateSpriteList.Count * m_RateSpriteBase.scale.x;
			m_RateSpriteList.Add (clone);
		}
		m_RateSpriteBase.gameObject.SetActive(false);
		if (m_Bg != null) {
			float locatorDir = 
				Mathf.Abs(m_Bg.transform.localPosition.x - m_RateLocator.transform.localPosition.x);
			// Width is twice the horizontal gap between background and locator, divided by the
			// template's scale.x, plus one step per icon. With a gap of 10 and the numbers above,
			// that is 20 + 72 = 92.
			m_Bg.width = (float)locatorDir * 2f / m_RateSpriteBase.scale.x + (m_SpriteWidth + m_SpriteMargin) * (float)m_RateSpriteList.Count;
			m_Bg.Commit();
		}
		// The locator is offset right by half of m_SpriteMargin from the position saved in Awake.
		m_RateLocator.localPosition = m_LocatorBasePos + Vector3.right * m_SpriteMargin / 2f;
	}
}
