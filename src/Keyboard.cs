/*
 * Wraps the iPhone on-screen keyboard. Open starts a coroutine that waits until the keyboard is
 * done; Close then cleans the text, stores it in InputText, shows it (or asterisks when secure) in
 * the first child TextMesh and calls the completion handler once. The checking methods read the
 * TextMesh text, not InputText.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections;

public class Keyboard : MonoBehaviour
{
  public enum RESULT
  {
    SUCCESS = 1,
    ERROR_SPACE_ONLY = -1,
  }

  [Serializable]
  public class OpenInfo
  {
    public iPhoneKeyboardType type;
    public bool secure;
    /// <summary>
    /// The default maximum is 1, so this must be raised for longer input.
    /// </summary>
    public int text_length_max = 1;
    public int text_trimming_size;
  }

  public OpenInfo info;

  public string InputText; // 入力テキスト

  private Action<RESULT, string> m_OnCompleteHandle;
  private TextMesh m_cachedTextMesh;

  #region

  public void Start()
  {
    var textmeshList = GetComponentsInChildren<TextMesh>(true);
    if (textmeshList != null && textmeshList.Length > 0)
    {
      m_cachedTextMesh = textmeshList[0];
    }
  }

  public void Open(Action<RESULT, string> onCompleteHandle)
  {
    m_OnCompleteHandle = onCompleteHandle;
    StartCoroutine(InputInviteCode());
  }

  private IEnumerator InputInviteCode()
  {
    // iPhonekeyBoard
    var key = iPhoneKeyboard.Open(InputText, info.type, false, false, info.secure);
    while (!key.done)
    {
      // Polls once per frame until the keyboard reports done.
      yield return new WaitForEndOfFrame();
    }
    Close(key.text); // クローズ！

  }

  /// <summary>
  /// サロゲートペアの文字列を置換します
  /// </summary>
  /// <param name="source">置換対象の文字列</param>
  /// <returns></returns>
  private string ReplaceSurrogateChar(string source, string newValue)
  {
    // Removes the first surrogate pair found (two chars), inserts newValue in its place, and
    // restarts from the beginning until no surrogate remains.
    for (var i = 0; i < source.Length; i++)
    {
      if (char.IsSurrogate(source, i))
      {
        source = source.Remove(i, 2);
        source = source.Insert(i, newValue);
        return ReplaceSurrogateChar(source, newValue);
      }
    }

    return source;
  }

  /// <summary>
  /// キーボード閉じる
  /// </summary>
  /// <param name="text"></param>
  public void Close(string text)
  {
    // 前後の空白除去
    text = text.Trim();

    // ダブルクォートが入り込む為、強制置換
    text = text.Replace("\"", string.Empty);

    // 絵文字は置き換える
    text = ReplaceSurrogateChar(text, string.Empty);

    //
    // 文字数を制限
    //
    text = text.Substring(0, Mathf.Min(text.Length, info.text_length_max));

    // The result is SUCCESS on this path; by now the text is trimmed, stripped of quotes and
    // surrogates, and cut to text_length_max characters.
    var result = RESULT.SUCCESS;

    // 記録
    InputText = text;

    if (m_cachedTextMesh != null)
    {
      // Secure input shows one asterisk per character, so five characters become *****.
      m_cachedTextMesh.text = info.secure ? new string('*', text.Length) : InputText;
    }

    //
    // 文字列トリミングサイズ
    //
    if (info.text_trimming_size > 0 && info.text_trimming_size < text.Length)
    {
      // Keeps size - 1 characters plus an ellipsis, so size 5 with "abcdefg" shows "abcd…".
      m_cachedTextMesh.text = m_cachedTextMesh.text.Substring(0, info.text_trimming_size - 1);
      m_cachedTextMesh.text += "…";
    }

    if (m_OnCompleteHandle != null)
    {
      m_OnCompleteHandle(result, text);
      // Cleared so the handler runs once per Open.
      m_OnCompleteHandle = null;
    }
  }

  #endregion

  /// <summary>
  /// 文字列が空かどうか
  /// </summary>
  /// <returns></returns>
  public bool IsEmpty()
  {
    return m_cachedTextMesh.text.Length == 0 ? true : false;
  }

  /// <summary>
  /// 文字数チェック
  /// </summary>
  /// <returns></returns>
  public bool IsCheckLength()
  {
    return m_cachedTextMesh.text.Length == 0 ? true : false;
  }

  /// <summary>
  /// 文字数チェック
  /// </summary>
  /// <returns></returns>
  public bool CheckLength(int min, int max = -1)
  {
    if (max == -1)
    {
      max = min;
    }
    // Returns true when the shown length is outside min..max. With max omitted, only a length of
    // exactly min passes.
    return !(min <= m_cachedTextMesh.text.Length && m_cachedTextMesh.text.Length <= max);
  }

  /// <summary>
  /// アルファベットだけかどうか
  /// </summary>
  /// <returns></returns>
  public bool CheckAlpabet()
  {
    // Allows letters, digits and underscores only; the empty string also matches.
    bool isMatch = Regex.IsMatch(m_cachedTextMesh.text, @"^[a-zA-Z0-9_]*$");

    return isMatch;
  }

  /// <summary>
  /// テキストを返す
  /// </summary>
  /// <returns></returns>
  public string GetText()
  {
    return InputText;
  }

  /// <summary>
  /// テキストをセット
  /// </summary>
  /// 
  public void SetText(string text)
  {
    // Looks up the TextMesh here too, so SetText works when called before Start.
    if (m_cachedTextMesh == null)
    {
      var textmeshList = GetComponentsInChildren<TextMesh>(true);
      if (textmeshList != null && textmeshList.Length > 0)
      {
        m_cachedTextMesh = textmeshList[0];
      }
    }

    m_cachedTextMesh.text = text;
  }

  public void Clear()
  {
    var textmeshList = GetComponentsInChildren<TextMesh>(true);
    var tm = textmeshList[0];
    if (tm != null)
    {
      tm.text = string.Empty;
    }
    InputText = string.Empty;
  }
}
