/*
 * Scrolls a TextMesh leftward in a loop, like a ticker, when its rendered width reaches a
 * threshold. Init records the starting local position, and CheckAndStartScroll waits until the
 * text mesh has a non-zero width before Reset turns scrolling on or off. LateUpdate moves the
 * object left each frame; once the text has passed fully left of the start it reappears at the
 * start plus m_RespornOffset and slides back. Within 2 units of the start it pauses for
 * m_InterbalSec, then jumps to the start and continues. Only the LEFT direction moves.
 */
using System.Collections;

using UnityEngine;




public class TextMeshScroller : MonoBehaviour

{



    [SerializeField]

    bool m_IsEnable;

    public bool IsEnable
    {

        get{ return m_IsEnable; }

        set{m_IsEnable = value; }

    }



    [SerializeField]

    TextMesh m_Text;



    [SerializeField]

    SCROLL_DIR m_Dir;



    enum SCROLL_DIR

    {

        LEFT,

        RIGHT,

        TOP,

        BOTTOM,

    }



    /// <summary>
    /// Pause in seconds near the start position before each new pass.
    /// </summary>
    [SerializeField]

    float m_InterbalSec;



    float m_Interbal;



    Vector3 m_DefaultPos = Vector3.zero;

    Vector3 m_DefaultLocalPos = Vector3.zero;



    string m_CacheText = string.Empty;



    [SerializeField]

    Vector3 m_RespornOffset = Vector3.zero;



    [SerializeField]

    float m_SpeedRate = 10.0f;



    //Transform 取得はコスト高なので、TextPtr.transformをキャッシュするためのメンバ変数

    private Transform cachedTextTransform;

    //短いテキストは終端にたした時に"Don't Scroll"と表記させたいので

    [SerializeField]

    int m_ScrollStartLength = 16;



    [SerializeField]

    bool m_Loop = true;



    void Awake()

    {

        Init();

    }



    public void Init()

    {

        if (m_Text == null)

        {

            TextMesh t = gameObject.GetComponent<TextMesh>();

            if (t != null)

            {

                m_Text = t;

            }

            else

            {

                // Without a TextMesh the component disables itself and caches no positions.
                this.enabled = false;

                return;

            }

        }



        m_DefaultPos = this.transform.position;



        //本来DefaultPosには、localPositionも加味されていきますが、

        //現状のScrollTextの使い方から、ParentToChildな親に対して、

        //姿勢を全く動かさないので、Parentとの相対的な距離感が取れます。
        m_DefaultLocalPos = this.transform.localPosition;

        cachedTextTransform = m_Text.transform;

        Reset(false);

    }



    private Vector3 GetVelocity(SCROLL_DIR dir)

    {

        Vector3 v = Vector3.zero;



        // Only LEFT returns a direction; RIGHT, TOP and BOTTOM give zero, and LateUpdate moves
        // nothing for them.
        if (dir == SCROLL_DIR.LEFT)

        {

            v = Vector3.left;

        }

        return v;

    }



    void LateUpdate()

    {

        if (IsEnable == false) { return; }



        Vector3 scrollVelocity = GetVelocity(m_Dir);



        if (m_Dir == SCROLL_DIR.LEFT)

        {

            //this.transform.position.x is right position..

            if (this.transform.localPosition.x > m_DefaultLocalPos.x)

            {

                // Within 2 units right of the start the text holds still. With m_Loop on, the
                // pause timer counts down, and once it runs out the text snaps to the start only
                // if it is wide enough to scroll. With m_Loop off it stays in this window.
                if (Mathf.Abs( m_DefaultLocalPos.x - this.transform.localPosition.x) <= 2.0f)

                {



                    if (m_Loop)

                    {

                        m_Interbal -= Time.deltaTime;

                        if (m_Interbal <= 0.0f)

                        {

                            //Reset position

                            if( this.m_Text.renderer.bounds.max.x - m_Text.renderer.bounds.min.x >= m_ScrollStartLength * cachedTextTransform.lossyScale.x )
                            {
                                // Sitting exactly on the start makes the x > start test fail on
                                // the next frame, so movement resumes.
                                this.transform.localPosition = m_DefaultLocalPos;
                            }

                        }

                    }

                    return;

                }

            }



            //日本語で、一文字でもアルファベットが含まれると

            //Leftに動かした時もずれて動きやがる。・・・

            //ScrollTextが配置されてるTabのParentを直上のParentで走査していった結果、

            //trans.position:0.75, -1.0875, 0.0125 なのに、

            //なぜか transform.position:75, -108.75, 695.8 だった。

            //で、スクロールの速度指定が負数だったため、左に進むたびに手前に離れていっていた・・。

            this.transform.localPosition += scrollVelocity * m_SpeedRate * Time.deltaTime;

            // Right-edge test: local x plus the world width divided by lossyScale.x; when that
            // lies left of the start, the text has fully passed it.
            if ( m_Text.transform.localPosition.x  + m_Text.renderer.bounds.size.x / cachedTextTransform.lossyScale.x < m_DefaultLocalPos.x)

            {

                //Reset position

                this.transform.localPosition = m_DefaultLocalPos + m_RespornOffset;

                // Re-arms the pause so the next arrival near the start waits again.
                m_Interbal = m_InterbalSec;



            }

        }

    }



    public void Reset(bool enable = false)

    {

        if (m_Text == null) { return; }



        // Reset(false) stops scrolling and parks the text at the start.
        IsEnable = enable;

        this.transform.localPosition = m_DefaultLocalPos;



        m_CacheText = m_Text.text;

        m_Interbal = 0.0f;

        if (IsEnable == true)

        {

            m_Interbal = m_InterbalSec;

            // Start minus the LEFT vector puts the text one unit right of the start, inside the
            // 2-unit pause window, so a newly enabled scroll first waits m_InterbalSec.
            this.transform.localPosition = m_DefaultLocalPos - GetVelocity(m_Dir);

        }

    }



    public void CheckAndStartScroll()

    {

        if (m_Text != null)

        {

            m_Text.gameObject.SetActive(true);



            StartCoroutine( CheckToReset() );

        }

    }



    IEnumerator CheckToReset()

    {

        if (this.enabled == false)//中断

        {

            yield break;

        }



        if (m_Text == null || m_Text.text.Length <= 0)

        {

            yield break;

        }



        // Waits frame by frame until the renderer reports a width, so the length test below
        // measures the built text.
        while( m_Text.renderer.bounds.size.x <= 0f )

        {

            yield return null;

        }
        
        // m_ScrollStartLength is scaled by lossyScale.x to match world-space bounds: 16 with a
        // scale of 0.01 needs at least 0.16 world units of width to scroll.
        if( m_Text.renderer.bounds.max.x  - m_Text.renderer.bounds.min.x >= m_ScrollStartLength * cachedTextTransform.lossyScale.x )
        {
            //長いのでスクロールさせる
            Reset(true);
        }
        else
        {
            //短いので、四角で囲むだけ
            Reset(false);//enable

        }


    }



}
