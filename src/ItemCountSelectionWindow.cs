/*
 * Lets the player pick a count between a minimum and a maximum with plus and minus buttons, shows
 * it as text and as a knob on a slider, and reports it when OK is pressed. Every change goes
 * through the CurrentCount setter, which clamps the value and refreshes both displays. Open sets
 * the range, the start value and the callback, and attaches the button handlers. Close detaches
 * those handlers and clears the callback.
 */
using System;
using UnityEngine;
using ex2D;
using Message;

/// <summary>
/// アイテム個数選択ウインドウ
/// </summary>
public class ItemCountSelectionWindow : MonoBehaviour {

	[SerializeField]
	private exSprite 		slideButton;			///< スライダー用のボタン

	[SerializeField]
	private exSpriteBorder	sliderBg;				///< スライダー背景

	[SerializeField]
	private EX2D_Button 	buttonPlus;				///< プラスボタン
	[SerializeField]
	private EX2D_Button 	buttonMinus;			///< マイナスボタン
	[SerializeField]
	private EX2D_Button 	buttonOk;				///< 決定ボタン

	[SerializeField]
	private TextMesh 		textCount;				///< 選択個数テキスト

	private int m_CurrentCount;
	/// <summary>
	/// 現在の選択個数
	/// 変更時にテキストとスライダー表示が変化する
	/// </summary>
	private int CurrentCount {
		get {
			return m_CurrentCount;
		}
		set {
			// Clamping also stops the buttons at the ends: with a range of 1..5, pressing plus at
			// 5 leaves 5.
			m_CurrentCount = Mathf.Clamp(value, m_Min, m_Max);
			SetTextCount(m_CurrentCount);
			SetSlideButtonPosition(m_CurrentCount);
		}
	}

	private int m_Min;								///< 最小個数
	private int m_Max;								///< 最大個数

	private Action<int> onCountSelected;

	/// <summary>
	/// Hides the window and falls back to the range 0..1 with a count of 0.
	/// </summary>
	public void Reset()
	{
		// プラスボタン、マイナスボタン、決定ボタンの表示切り替え
		gameObject.SetActive(false);

		m_Min = 0;								///< 最小個数
		m_Max = 1;								///< 最大個数
		CurrentCount = 0;
	}

	public void SetGUIController(EX2D_GUIController controller)
	{
		buttonPlus.CallBackClass = controller.gameObject;
		buttonMinus.CallBackClass = controller.gameObject;
		buttonOk.CallBackClass = controller.gameObject;
	}

	/// <summary>
	/// アイテム個数選択ウインドウを開く
	/// </summary>
	/// <param name="itemModel">表示アイテム</param>
	/// <param name="startCount">初期選択個数</param>
	/// <param name="min">最小個数</param>
	/// <param name="max">最大個数</param>
	public void Open(ItemModel itemModel, int startCount, int min, int max, Action<int> onCountSelected)
	{
		// The range must be set before CurrentCount, because the setter clamps against these
		// fields.
		m_Min = min;
		m_Max = max;
		CurrentCount = startCount;

		this.onCountSelected = onCountSelected;

		buttonPlus.SetOnPressedDelegate(CountUp);
		buttonMinus.SetOnPressedDelegate(CountDown);
		buttonOk.SetOnPressedDelegate(OnOkButtonPressed);
	}

	/// <summary>
	/// アイテム個数選択ウインドウを閉じる
	/// </summary>
	public void Close()
	{
		// After this, OK presses do nothing, because OnOkButtonPressed checks the callback for
		// null.
		onCountSelected = null;

		buttonPlus.RemoveOnPressedDelegate(CountUp);
		buttonMinus.RemoveOnPressedDelegate(CountDown);
		buttonOk.RemoveOnPressedDelegate(OnOkButtonPressed);
	}

	private void OnOkButtonPressed(EX2D_Button button)
	{
		if (onCountSelected != null)
		{
			// Reports the clamped value, so the callback always receives a count within the range
			// last passed to Open.
			onCountSelected(CurrentCount);
		}
	}

	/// <summary>
	/// 表示アイテムの個数を1加算
	/// </summary>
	/// <remarks>
	/// EX2D_ButtonのOnPressedデリゲートにセットする
	/// </remarks>
	private void CountUp(EX2D_Button button)
	{
		CurrentCount++;
	}

	/// <summary>
	/// 表示アイテムの個数を1減算
	/// </summary>
	/// <remarks>
	/// EX2D_ButtonのOnPressedデリゲートにセットする
	/// </remarks>
	private void CountDown(EX2D_Button button)
	{
		CurrentCount--;
	}

	/// <summary>
	/// 選択個数テキストをセットする
	/// </summary>
	/// <param name="value">選択個数</param>
	private void SetTextCount(int value)
	{
		textCount.text = "x" + value.ToString();
	}

	/// <summary>
	/// スライダーのポインターボタン位置をセットする
	/// </summary>
	/// <param name="value">現在の選択個数</param>
	private void SetSlideButtonPosition(int value)
	{
		// Example: with min 1, max 5 and value 3, rate = 2 / 4 = 0.5, which puts the knob at the
		// centre. If max is not above min, rate is 0 and the knob sits at the left end, which also
		// avoids dividing by zero.
		float rate = (m_Max > m_Min) ? (float)(value - m_Min) / (float)(m_Max - m_Min) : 0f;
		// The slider's ends are the background's local centre plus or minus half its width on x.
		Vector3 min = sliderBg.transform.localPosition - new Vector3(sliderBg.width / 2, 0f , 0f);
		Vector3 max = sliderBg.transform.localPosition + new Vector3(sliderBg.width / 2, 0f , 0f);

		// Linear interpolation: rate 0 gives the left end and rate 1 gives the right end.
		Vector3 localPosition = ( 1- rate ) * min + rate * max;
		slideButton.transform.localPosition = localPosition;
	}
}
