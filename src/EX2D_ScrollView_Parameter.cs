using UnityEngine;

[System.Serializable]
public class EX2D_ScrollView_Parameter
{
    /// <summary>
    /// 예시 파라미터(탭 없을때의 스크롤뷰 - 중앙정렬)
    /// </summary>
    #region 탭 없을때 파라미터
    public static EX2D_ScrollView_Parameter NonTab_DefaultParam = new EX2D_ScrollView_Parameter();
    #endregion

    /// <summary>
    /// 예시 파라미터(탭 있을때의 스크롤뷰 - 스크롤바 같이 작동)
    /// </summary>
    #region 탭 있을때 파라미터
    public static EX2D_ScrollView_Parameter Tab_DefaultParam = new EX2D_ScrollView_Parameter(95, 90, 25, 10, 60, 80, 4, -5f, 0f, 0f);
    #endregion

    /// <summary>
    /// Field defaults are what NonTab_DefaultParam uses, since its constructor sets nothing.
    /// </summary>
    public int m_ItemWidth = 90;
    public int m_ItemHeight = 90;
    public int m_MarginWidth = 15;
    public int m_MarginHeight = 20;
    public int m_HeadMargin = 20;
    public int m_TailMargin = 80;
    /// <summary>
    /// Items per row or column; the scroll bar divides the item count by this, so it must not be
    /// zero.
    /// </summary>
    public int m_Line = 4;
    public Vector3 m_ScrollItemOffset = Vector3.zero;

    public EX2D_ScrollView_Parameter()
    {
    }
    public EX2D_ScrollView_Parameter(int width, int height, int margin_width, int margin_height, int head_margin, int tail_margin, int line, float ofsx = 0f, float ofsy = 0f, float ofsz = 0f)
    {
        m_ItemWidth = width;
        m_ItemHeight = height;
        // The constructor assigns margin_width to m_MarginWidth and margin_height to
        // m_MarginHeight, so Tab_DefaultParam ends with width margin 25 and height margin 10.
        m_MarginWidth = margin_width;
        m_MarginHeight = margin_height;
        m_HeadMargin = head_margin;
        m_TailMargin = tail_margin;
        m_Line = line;
        m_ScrollItemOffset.x = ofsx;
        m_ScrollItemOffset.y = ofsy;
        m_ScrollItemOffset.z = ofsz;

    }
}
