/*
 * Types text into a TextMesh one token at a time, where a token is a single character or a whole
 * <...> tag. SetText resets all state and either shows the text at once or starts the UpdateText
 * coroutine; if the object is inactive, the start is deferred to the next Update. UpdateText first
 * splits the text into charList and tagList. It then walks the tokens: event tags fire
 * SendMessage, wait tags pause, and other tokens are appended to the displayed string. While an
 * opening tag is pending, its closing tag is appended too, so the rich-text markup stays balanced.
 * A tag-free shadow copy is kept in step, and OnComplete runs after the last token.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public class SpeechText : MonoBehaviour
{
    //タグリストと文字リストのうち、現在のタグ/文字の位置
    List<string> tagList = new List<string>(),
                 charList = new List<string>();
    
    //文字送りの表示速度
    public float TypeTime = 0.2f;
    /// <summary>
    /// Delay per token while mouse button 0 is held or any touch is present. TypeTime applies
    /// otherwise, and it is also the pause before the first token.
    /// </summary>
    public float TypeTimeSkip = 0.1f;

    //(影を使う場合)影の色
    public Color ShadowColor = Color.gray;

    //表示テキスト
    private string m_Text;

    //表示完了コールバック
    private Action m_OnComplete;

    //テキスト表示中コールバック
    private OnTyped m_OnTyped;

    /// <summary>
    /// Set when SetText is called on an inactive object, because a coroutine can't be started
    /// there. Update only runs once the object is active; it then starts the typing and clears the
    /// flag.
    /// </summary>
    private bool m_SetTextRequested;

    //テキストメッシュ
    private TextMesh m_TextMesh;

    //影用のテキストメッシュ
    public TextMesh ShadowTextMesh;

    //イベント対象のオブジェクト
    private GameObject m_TargetObject;
    public GameObject TargetObject {
        get {
            return m_TargetObject;
        }
        set {
            m_TargetObject = value;
        }
    }
    
    public void Awake()
    {
        // The TextMesh must sit on the same GameObject, because the non-animated path of SetText
        // and the coroutine write to it without a null check.
        m_TextMesh = GetComponent<TextMesh>();
    }

    public void Clear()
    {
        // Stopping coroutines first abandons any typing in progress, so that run's OnComplete is
        // never called.
        StopAllCoroutines();
        m_SetTextRequested = false;
        m_Text = string.Empty;
        m_OnComplete = null;
        m_OnTyped = null;
        if (m_TextMesh != null)
        {
            m_TextMesh.text = string.Empty;
        }
        //タグリストと文字リストのうち、現在のタグ/文字の位置
        charList.Clear();
        tagList.Clear();
    }

    /// <summary>
    /// When withAnimation is false, OnComplete runs synchronously before this returns. Otherwise it
    /// runs at the end of the coroutine.
    /// </summary>
    public void SetText(string text, Action OnComplete,OnTyped onTyped = null,bool withAnimation = true)
    {
        Clear();
        m_Text = text;
        m_OnComplete = OnComplete;
        m_OnTyped = onTyped;
        
        if (withAnimation == false)
        {
            m_TextMesh.text = text;
            if (OnComplete != null)
            {
                OnComplete();
            }
            return;
        }
        // StartCoroutine can't run on an object that is inactive in the hierarchy, so in that case
        // the request is parked in m_SetTextRequested for Update.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateText(m_Text, m_OnComplete, m_OnTyped));
        }
        else
        {
            m_SetTextRequested = true;
        }
    }
    
    void Update()
    {
        if (m_SetTextRequested)
        {
            StartCoroutine(UpdateText(m_Text, m_OnComplete, m_OnTyped));
            m_SetTextRequested = false;
        }
    }
    
    private IEnumerator UpdateText(string text, Action OnComplete, OnTyped onTyped = null)
    {
        // For null or empty text nothing is shown and OnComplete is not called.
        if (text != null && text.Length > 0)
        {
            yield return new WaitForSeconds(TypeTime);
            
            //タグ用の文字列
            string tmp_Text = string.Empty;

            //タグ判別
            //<わかりやすく言えばBB code>がタグです
            var chars = text.ToList().GetEnumerator();
            // Example: "a<color=red>b</color>" yields charList a, <color=red>, b, </color> and
            // tagList <color=red>, </color>. A '<' with no closing '>' swallows the rest of the
            // text as one token.
            while (chars.MoveNext())
            {
                char val = chars.Current;
                tmp_Text = string.Empty;

                //タグは間に文字を入れることができるので、間に入れて管理する
                if (val == '<')
                {
                    tmp_Text += val;
                    while (val != '>' && chars.MoveNext())
                    {
                        val = chars.Current;
                        tmp_Text += val;
                    }
                    charList.Add(tmp_Text);
                    tagList.Add(tmp_Text);
                }
                else
                {
                    charList.Add(val + string.Empty);
                }
            }

            // counter is the index in tagList of the next expected tag. It advances by one for
            // each ordinary tag and by two for each event or wait tag.
            var enu = charList.ToList().GetEnumerator();

            //タグ判別用のcounter
            int counter = 0;

            //現在の文字判別用
            string nowString = null;

            //追加していく文字リスト
            List<string> addString = new List<string>();

            //連続で処理が走らないように、1回通ったらWaitForSecondsを挿入させる判別に使う
            float runTime = 0;
            // elapsed carries frame time left over from a delay: after each wait it becomes that
            // frame's Time.deltaTime. If that already reaches runTime, the next token is shown
            // with no wait and runTime is subtracted. Example: with runTime 0.2 and a 0.25 s
            // frame, the next token appears at once, elapsed drops to 0.05, and the token after
            // that waits again.
            float elapsed = 0;

            //先頭から処理を行う
            while (enu.MoveNext())
            {
                string val = (string)enu.Current;
                //Event用タグ
                if (val.StartsWith("<event"))
                {
                    //GameObject.SendMessageで引数付きでイベントを呼ぶ用のマップデータ
                    var eval = val.Replace("<event", string.Empty).Replace(">", string.Empty);
                    // Example: "<eventOpenDoor>" sends "OpenDoor" to TargetObject, which must be
                    // set or this throws a NullReferenceException. The tag is never displayed, and
                    // the token right after it is consumed without being shown.
                    TargetObject.SendMessage(eval);
                    //もし、イベントタグならば、文字は表示しないように「二つ」インクリメント
                    enu.MoveNext();
                    counter+=2;
                }
                else if(val.StartsWith("<wait"))
                {
					string argument = val.Replace("<wait", string.Empty)
										.Replace(">", string.Empty);
					Debug.Log("EVENTARG : " + argument);
					// Example: "<wait0.5>" pauses 0.5 s, and a non-numeric argument makes
					// float.Parse throw. As with events, the next token is skipped and counter
					// steps past two tags.
					yield return new WaitForSeconds(float.Parse(argument));

                    enu.MoveNext();
                    counter+=2;
                }
                else
                {
                    //charListかtagListの範囲を超えていないかの確認
                    if (counter < tagList.Count)
                    {
                        //nowStringに"<"が入る
                        if (val == tagList[counter])
                        {
                            //現在のタグが終わり開始タグのみになった時にnowStringに格納する
                            if (counter % 2 == 1)
                            {
                                // Tags are assumed to alternate opening and closing, so an odd
                                // index is a closing tag and nothing has to be appended after it.
                                nowString = null;
                            }
                            //現在のタグが終わった後の時に入るnowStringに格納する
                            else if (counter < tagList.Count - 1)
                            {
                                // After an opening tag, its closing tag is appended to the shown
                                // text until the real one is typed. Example: with
                                // "a<color=red>bc</color>", after b the mesh shows
                                // "a<color=red>b</color>".
                                nowString = tagList[counter + 1];
                            }
                            //もし、文の終わりならnowStringはnullを格納する
                            else
                            {
                                nowString = null;
                            }
                            addString.Add(val);
                            counter++;
                        }else
                        {
                            //不変の量の文字なので、直接追加
                            addString.Add(val);
                        }
                    }
                    else
                    {
                        addString.Add(val);
                    }

                    //nowStringに何かが入っていたら入っているタグをヒットさせる
                    if (nowString != null)
                    {
                        m_TextMesh.text = string.Join(string.Empty, addString.ToArray()) + nowString;
                    }
                    else
                    {
                        m_TextMesh.text = string.Join(string.Empty, addString.ToArray());
                    }
                    

                    //シャドウテキストを表示しているのならシャドウの方も処理を行う
                    if (ShadowTextMesh != null)
                    {
                        //<～～～～～>の様なタグをRegexで消す
                        var shadowText = Regex.Replace(m_TextMesh.text, "<[^>]*>", string.Empty);
                        //影テキストに色を付けて挿入
                        ShadowTextMesh.text = "<color=" + HTMLColorCode(ShadowColor) + ">" + shadowText + "</color>";
                    }

                    //文字を表示したタイミングでのコールバック
                    if (onTyped != null)
                    {
                        // Called once per displayed token, tag tokens included, after the mesh
                        // text has been updated.
                        onTyped(m_TextMesh);
                    }

                    runTime = TypeTime;
                    // GetMouseButton is true for as long as the button is held, so holding it
                    // speeds up typing rather than a single click doing so.
                    if (Input.GetMouseButton(0) || Input.touchCount > 0)
                    {
                        runTime = TypeTimeSkip;
                    }

                    if (elapsed < runTime)
                    {
                        yield return new WaitForSeconds(runTime);
                        elapsed = Time.deltaTime;
                    }
                    else { //処理負荷が上昇した場合の保険
                        elapsed -= runTime;
                    }
                }

            }

            //コールバックの実行
            if (OnComplete != null)
            {
                OnComplete();
            }

            //初期化
            tagList = new List<string>();
            // Fresh lists are installed so that the next typing run starts from empty token lists.
            charList = new List<string>();
        }
    }

    //入力した色をHTMLカラーコードとして出力する
    public string HTMLColorCode(Color color)
    {
        // Gives "#RRGGBBAA". Each channel is written as two hex digits, so values under
        // 16 get a leading zero; gray (0.5) gives "#7F7F7FFF".
        return "#" + ((int)(color.r * 255)).ToString("X2") + ((int)(color.g * 255)).ToString("X2") + ((int)(color.b * 255)).ToString("X2") + ((int)(color.a * 255)).ToString("X2");
    }
    
}
