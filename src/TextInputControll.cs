using System;
using UnityEngine;

/// <summary>
/// ネームなどの入力テキスト制御
/// </summary>
public class TextInputControll : MonoBehaviour {
	private Transform CacheTrans = null;
	private TextMesh CacheTextMesh = null;

	private void Awake(){
		CacheTrans = this.transform;
		CacheTextMesh = CacheTrans.GetComponentInChildren<TextMesh>();
		// Clears any placeholder text from the prefab so IsEmpty starts true.
		CacheTextMesh.text = string.Empty;
	}

	/// <summary>
	/// アクティブ化する
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public void SetActive(bool flag) {
		gameObject.SetActive(flag);
	}

	/// <summary>
	/// テキスト取得
	/// </summary>
	/// <returns>The text.</returns>
	public string GetText()
	{
		return CacheTextMesh.text;
	}

	/// <summary>
	/// テキストを設定する。
	/// </summary>
	/// <param name="value">Value.</param>
	public void SetText(string value)
	{
		CacheTextMesh.text = value;
	}

	/// <summary>
	/// テキストが空かどうか
	/// </summary>
	/// <returns><c>true</c>, if empty was ised, <c>false</c> otherwise.</returns>
	public bool IsEmpty()
	{
		// Whitespace-only input counts as empty.
		return CacheTextMesh.text == null || CacheTextMesh.text.Trim().Length == 0;
	}

	/// <summary>
	/// 文字数が規定の値外か調べる
	/// </summary>
	/// <returns><c>true</c>, if the length is out of range, <c>false</c> otherwise.</returns>
	/// <param name="min">Minimum.</param>
	/// <param name="max">Max.</param>
	public bool CheckLength(int min, int max = -1)
	{		
		// With one argument the length must equal min exactly, e.g. CheckLength(4) accepts only 4
		// characters.
		if(max == -1)
			max = min;

		// Returns true on failure: true means the length is outside [min, max].
		return !(min <= CacheTextMesh.text.Length && CacheTextMesh.text.Length <= max);
	}

	/// <summary>
	/// 英数でチェックする
	/// </summary>
	public bool CheckAlpabet()
	{
		// Only ASCII letters and digits are allowed; full-width characters fail.
		return CheckAllow("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890");			
	}

	private bool CheckAllow(string allow)
	{
		string value = CacheTextMesh.text;

		// An empty string passes, so pair this with IsEmpty or CheckLength.
		for(int i = 0;i < value.Length;++i)
		{
			bool isFind = false;
			for(int j = 0;j < allow.Length;++j)
			{
				if(value[i] == allow[j])
				{
					isFind = true;
					break;
				}
			}

			// Returns true as soon as one character is not in the allowed set.
			if(!isFind)
				return true;				
		}

		return false;
	}
}
