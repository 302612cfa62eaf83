/*
 * Moves a scrollbar thumb to follow an EX2D_ScrollView's locator transform. Awake puts the thumb
 * at its start along the scroll axis; each Update, once the view is enabled and its locator is
 * cached, it works out how far the thumb can travel, estimates the total content length from the
 * helper's item parameters and item count, and places the thumb in proportion to the locator
 * offset.
 */
using UnityEngine;

public class Equip_ScrollBar : MonoBehaviour
{
    [SerializeField]
    private EX2D_ScrollView_Helper m_ScrollViewHelper;

    private EX2D_ScrollView m_ScrollView;
    private Transform m_LocatorTrans;

    [SerializeField]
    private exSpriteBorder m_Bar;
    [SerializeField]
    private exSpriteBorder m_BgBorder;

    public float m_ScrollLength;
    public float m_ScaleRate;
    //시작 위치(로컬좌표기준)
    private Vector3 m_LocalStPos = Vector3.zero;

    void Awake()
    {
        m_ScrollView = m_ScrollViewHelper.ScrollView;

        if(m_ScrollView.direction == EX2D_ScrollView_Direction.Vertical)
        {
            m_LocalStPos.y = (m_Bar.height/2) * -1f;
        }
        else
        {
            m_LocalStPos.x = (m_Bar.width / 2) * -1f;
        }
        m_LocalStPos.z = -1f;
        m_Bar.transform.localPosition = m_LocalStPos;

    }

    void Update()
    {
        if (!m_ScrollView.enabled)
        {
            return;
        }

        if (m_LocatorTrans == null)
        {
            // The locator is cached on the first enabled frame, and positioning begins on the next
            // frame.
            m_LocatorTrans = m_ScrollView.LocatorTransform;
        }
        else
        {
            // Travel is background length along the scroll axis minus bar length, scaled; the
            // horizontal branch divides by the scale.
            m_ScrollLength = (m_ScrollView.direction == EX2D_ScrollView_Direction.Vertical) ? m_BgBorder.height : m_BgBorder.width;

            if (m_ScrollView.direction == EX2D_ScrollView_Direction.Vertical)
            {
                m_ScaleRate = this.transform.localScale.y;
                m_ScrollLength -= m_Bar.height;
                m_ScrollLength *= m_ScaleRate;
            }
            else
            {
                m_ScaleRate = this.transform.localScale.x;
                m_ScrollLength -= m_Bar.width;
                m_ScrollLength /= m_ScaleRate;
            }

            EX2D_ScrollView_Parameter item_param = m_ScrollViewHelper.GetParam();

            float stPos = (-1f * m_LocatorTrans.localPosition.y / m_ScaleRate);
            // A zero scale makes this infinite.
            if (float.IsInfinity(stPos))
            {
                return;
            }

            // Exits whenever the locator's y divided by the scale is negative, in either
            // direction.
            if ((-1) * stPos < 0)
            {
                return;
            }
            if (m_ScrollView.direction == EX2D_ScrollView_Direction.Vertical)
            {
                // Rows come from integer division, e.g. 10 items at 4 per line give 2 rows; with
                // height 90 and margin 20 the content is 220.
                float scroll_length = (item_param.m_ItemHeight + item_param.m_MarginHeight) * (m_ScrollViewHelper.Items.Count / item_param.m_Line);

                // Thumb travel is proportional, e.g. travel 200 and locator y 110 of 220 give 100,
                // later divided by the scale for local space.
                stPos = (m_ScrollLength) * (m_LocatorTrans.localPosition.y) / scroll_length;

                if (stPos > m_ScrollLength)
                {
                    stPos = m_ScrollLength;
                }

                // With fewer items than m_Line the content length is 0: a locator y of 0 gives NaN
                // and leaves the bar in place, while a positive y gives infinity, which the cap
                // above turns into full travel.
                if (!float.IsNaN(stPos) && !float.IsInfinity(stPos))
                {
                    m_Bar.transform.localPosition = m_LocalStPos + (Vector3.up * stPos * -1f / m_ScaleRate);
                }
            }
            else
            {
                float scroll_width = (item_param.m_ItemWidth + item_param.m_MarginWidth) * (m_ScrollViewHelper.Items.Count / item_param.m_Line);

                stPos = (m_ScrollLength) * (m_LocatorTrans.localPosition.x) / scroll_width;

                if (stPos > m_ScrollLength)
                {
                    stPos = m_ScrollLength;
                }

                if (!float.IsNaN(stPos) && !float.IsInfinity(stPos))
                {
                    // Moves toward negative x as the locator's x grows.
                    m_Bar.transform.localPosition = m_LocalStPos + (Vector3.right * stPos * -1f / m_ScaleRate);
                }
            }
        }
    }
}
