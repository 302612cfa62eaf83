/*
 * Drives a quest list dialog. SetData fills the header, sub-header, speech text and character
 * face. Whenever the scroll view reports a transform change, the background borders are resized
 * and the scroll view is moved below the character face background. Update refreshes the clipper
 * only after the helper's position or the scroll view's size changes. SetSpeechText wraps the
 * message to a per-language width before passing it on.
 */
using UnityEngine;

public class QuestListDialog : MonoBehaviour
{
    /// <summary>
    /// Frame margin for each side in border units; it is added twice to the width and twice to the
    /// height so the borders enclose the scroll area.
    /// </summary>
    private const float BG_FRAME_TICKNESS_X = 6f;
    private const float BG_FRAME_TICKNESS_Y = 5.5f;

    /// <summary>
    /// イベントヘッダ用制御文字
    /// </summary>
    private static readonly string HEAD_CMND = "@";

    /// <summary>
    /// イベントヘッダ種別
    /// </summary>
    private static readonly string HEAD_EVENT = "EVENT";

    /// <summary>
    /// イベントヘッダ互換処理用コード
    /// </summary>
    public static readonly string HEAD_CM_EVENT = HEAD_CMND + HEAD_EVENT + HEAD_CMND;


    /// <summary>
    /// These hold the values from the last clipper refresh. Both start at zero, so the first Update
    /// refreshes unless the view is at the origin with zero size.
    /// </summary>
    private Vector2 beforeSize;
    private Vector3 beforePosition;

    [SerializeField] private TextMesh m_LabelHead;
    [SerializeField] private GameObject m_LabelHeadBg;
    [SerializeField] private GameObject m_LabelHeadEvent;

    [SerializeField] private TextMesh m_LabelBody;
    [SerializeField] private GameObject m_LabelBodyBg;

    [SerializeField] private SpeechText m_SpeechDescription;
    [SerializeField] private UICharaFace m_CharaFace;
    [SerializeField] private Transform m_SelectQuestItemLocator;

    [SerializeField] private EX2D_ScrollView_Helper m_QuestListScrollViewHelper;
    [SerializeField] private exSpriteBorder[] m_BgBorders;
    [SerializeField] private Transform m_bgCenter;
    [SerializeField] private exSpriteBorder m_CharaFaceBg;

    private void Awake()
    {
        this.m_LabelHead.text = string.Empty;
        this.m_SpeechDescription.Clear();

        this.m_QuestListScrollViewHelper.ScrollView.ScrollViewTransformModified += this.OnScrollViewTransformModified;
    }

    private void Update()
    {
        if (this.m_QuestListScrollViewHelper.transform.position == this.beforePosition &&
            this.m_QuestListScrollViewHelper.ScrollView.ScrollViewSize == this.beforeSize)
        {
            return;
        }

        this.m_QuestListScrollViewHelper.UpdateClipper(false);

        this.beforePosition = this.m_QuestListScrollViewHelper.transform.position;
        this.beforeSize = this.m_QuestListScrollViewHelper.ScrollView.ScrollViewSize;
    }

    public void SetData(string head, string body, string msg, int faceNum)
    {
        // ヘッダ
        var headValid = !string.IsNullOrEmpty(head);
        // A head wrapped in "@", such as "@EVENT@", shows the header background with no text.
        // After every "@" is removed, the event label shows only if "EVENT" remains. A bare "@"
        // leaves an empty string and hides the label.
        if (!string.IsNullOrEmpty(head) && head.StartsWith(HEAD_CMND) && head.EndsWith(HEAD_CMND))
        {
            this.m_LabelHead.text = string.Empty;
            this.m_LabelHeadBg.SetActive(true);

            var str = head.Replace(HEAD_CMND, string.Empty);
            this.m_LabelHeadEvent.SetActive(str.Equals(HEAD_EVENT));
        }
        else
        {
            this.m_LabelHead.text = headValid ? head : string.Empty;
            this.m_LabelHeadBg.SetActive(headValid);
            this.m_LabelHeadEvent.SetActive(false);
        }

        // サブヘッダ
        var bodyValid = !string.IsNullOrEmpty(body);
        // An empty or null body is still assigned; only its background is hidden.
        this.m_LabelBody.text = body;
        this.m_LabelBodyBg.SetActive(bodyValid);

        this.SetSpeechText(msg);

        // UICharaFace
        if (m_CharaFace != null)
        {
            // The icon becomes visible only when SetIcon invokes the callback below.
            this.m_CharaFace.FaceIconTrans.gameObject.SetActive(false);

            var characterId = (UICharaFace.QUEST_CHARACTER_TYPE)faceNum;
            // If faceNum casts to NONE, the face ID from the local cache is converted instead. If
            // that is also NONE, the whole face object is hidden.
            if (characterId == UICharaFace.QUEST_CHARACTER_TYPE.NONE)
            {
                characterId =
                    UICharaFace.ConvertToQuestCharacterId((UICharaFace.FACE_TYPE)Singleton<LocalCacheManager>.I.FaceId);
            }

            this.m_CharaFace.gameObject.SetActive(characterId != UICharaFace.QUEST_CHARACTER_TYPE.NONE);
            this.m_CharaFace.SetIcon(characterId, () =>
            {
                this.m_CharaFace.FaceIconTrans.gameObject.SetActive(true);
            });
        }
    }

    public void Open(System.Action callback)
    {
        this.gameObject.SetActive(true);
    }

    private void OnScrollViewTransformModified(EX2D_ScrollView scrollView)
    {
        foreach (var t in this.m_BgBorders)
        {
            // The scroll view size is divided by the border's scale, then the margins are added.
            // For example, width 300 with scale.x 2 gives 150 + 12 = 162.
            t.width = scrollView.ScrollViewSize.x / t.scale.x + BG_FRAME_TICKNESS_X * 2f;
            t.height = scrollView.ScrollViewSize.y / t.scale.y + BG_FRAME_TICKNESS_Y * 2f;
            t.Commit();
        }

        // Quest文章枠下 + ScrollView の座標
        var itemHeight =
            this.m_CharaFaceBg.height * this.m_CharaFaceBg.scale.y * this.m_CharaFaceBg.transform.lossyScale.y;
        // This subtracts half the face background's world height and half the scroll view height
        // from its centre Y.
        var itemPosY = this.m_CharaFaceBg.transform.position.y - itemHeight / 2 - scrollView.ScrollViewSize.y / 2;

        // Only Y changes. The scroll view and the background centre share the result, and the
        // clipper and content size are refreshed after the move.
        var bgCenterPos = Vector3Utils.MergeY(scrollView.transform.position, itemPosY);
        scrollView.transform.position = bgCenterPos;
        m_bgCenter.position = bgCenterPos;
        scrollView.Helper.UpdateClipper(false);

        scrollView.Helper.UpdateScrollContentSize(0f, 0f);
    }

    public void SetSpeechText(string msg)
    {
        m_SpeechDescription.Clear();
        if (string.IsNullOrEmpty(msg))
        {
            return;
        }

        msg = msg.Replace("<BR>", "\n");

        // Maximum characters per line: 14, or 22 for English.
        var textLine = 14;
        if (Singleton<LocalizationManager>.I.GetSystemLanguage() == Language.EN)
        {
            textLine = 22;
        }

        int lineNum = textLine;
        int charaNum = 0;
        int textSize = 0;

        string str = msg;
        // These characters may not start a line. When one would, the break moves back one
        // character, so it wraps together with its predecessor.
        string strCheck = "!?！？、。,.ぁぃぅぇぉっゃゅょゎ♪";


        // With width 14, textSize reaches 15 at the fifteenth character, so "\n" is inserted
        // before it and counting restarts. The next iteration counts that character as 1.
        for (charaNum = 0; charaNum < str.Length; charaNum++)
        {
            if (str[charaNum] == '\n')
            {
                textSize = 0;
                continue;
            }

            textSize++;
            if (lineNum >= textSize)
            {
                continue;
            }

            foreach (char c in strCheck)
            {
                if (str[charaNum] == c)
                {
                    charaNum--;
                    break;
                }
            }

            str = str.Insert(charaNum, "\n");
            // If there is no space on either side of the break, a hyphen is inserted right after
            // the "\n". The next iteration counts it as the new line's first character.
            if (Singleton<LocalizationManager>.I.GetSystemLanguage() == Language.EN)
            {
                if (str[charaNum + 1] != ' ')
                {
                    if (str[charaNum - 1] != ' ')
                    {
                        str = str.Insert(charaNum + 1, "-");
                    }
                }
            }

            textSize = 0;
        }

        msg = str;
        m_SpeechDescription.SetText(msg, null, null, true);
    }

    public Transform SelectQuestItemLocator
    {
        get
        {
            return this.m_SelectQuestItemLocator;
        }
    }

    public EX2D_ScrollView_Helper QuestListScrollViewHelper
    {
        get
        {
            return this.m_QuestListScrollViewHelper;
        }
    }

    private void OnDrawGizmos()
    {
        // In play mode the subscription made in Awake already drives the layout.
        if (Application.isPlaying)
        {
            return;
        }

        // Removing first keeps one subscription, since this runs repeatedly in the editor.
        this.m_QuestListScrollViewHelper.ScrollView.ScrollViewTransformModified -= this.OnScrollViewTransformModified;
        this.m_QuestListScrollViewHelper.ScrollView.ScrollViewTransformModified += this.OnScrollViewTransformModified;
        this.OnScrollViewTransformModified(this.QuestListScrollViewHelper.ScrollView);
    }
}
