/*
 * Positions the status ring for the current screen orientation and animates three changes: showing
 * it, hiding it, and enlarging it by 1.5 with a new position. The target position comes from
 * OrientationManager.CalcPosition using the orientation's position plus, while shown, an
 * orientation-specific offset. Hidden rings use the hide positions with no offset. Each tween
 * finishes by calling OnChangedOrientation, so the ring snaps to the exact target for whatever
 * orientation is current at that moment.
 */
using UnityEngine;

public class StatusRingOrientationHandler : PositionOrientationHandler
{
    //ここらへんUnity上で手動fix用の変数
    [SerializeField]
    private Vector2 hideLandPos, hidePortPos;
    [SerializeField]
    private Vector3 customLandScale;
    [SerializeField]
    private Vector3 customPortScale;
    [SerializeField]
    private Vector3 landPosOffset, portPosOffset;
    [SerializeField]
    private Vector3 m_LandscapeScale, m_PortlaitScale;

    private bool isShowing = true;

    protected override void OnChangedOrientation(OrientationManager.Orientation o)
    {
        Transform t = transform;
        if (o == OrientationManager.Orientation.LANDSCAPE)
        {
            // Pos, Offset and Scale pick the landscape or portrait values themselves, so both
            // branches apply the same formula.
            t.position = OrientationManager.CalcPosition(Root, Pos, t.position.z)
                + (IsShowing ? Offset : Vector3.zero);
            transform.localScale = Scale;
        }
        else
        {
            t.position = OrientationManager.CalcPosition(Root, Pos, t.position.z)
                + (IsShowing ? Offset : Vector3.zero);
            transform.localScale = Scale;
        }
    }

    public bool IsShowing
    {
        get { return isShowing; }
        private set { isShowing = value; }
    }

    public void Show()
    {
        // Show and Hide do nothing when already in the requested state, so repeated calls don't
        // restart the tween.
        if (IsShowing)
        {
            return;
        }
        IsShowing = true;
        PosTween();
    }

    public void Hide()
    {
        if (!IsShowing)
        {
            return;
        }
        IsShowing = false;
        PosTween();
    }

    private bool isScaling = false;

    public bool IsScaling
    {
        get { return isScaling; }
        set { isScaling = value; }
    }

    /// <summary>
    /// プレイヤー2体をSPに入れたとき二倍サイズになり、リング表示がレイアウト上はみ出てしまうため
    /// Scaleとposの再設定
    /// </summary>
    //fixPos(X/Y)は2体SL→SPで2etchMax同時発動した際にずれてしまうのを防ぐ
    float multiply = 1.5f, fixPosX = 0.06f, fixPosY = 0.04f;
    Vector2 prevLandPos, prevPortPos;
    public void ScaleChange(Vector2 posLand, Vector2 posPort)
    {
        // The IsScaling guard keeps the 1.5 factor from compounding on repeated calls; ResetScale
        // is guarded the same way and undoes it only once.
        if (IsScaling)
        {
            return;
        }

        IsScaling = true;
        landscapeScale = landscapeScale * multiply;
        portlaitScale = portlaitScale * multiply;

        // The previous positions are saved so ResetScale can restore them exactly.
        prevLandPos = landscapePosition;
        prevPortPos = portraitPosition;
        
        // Example: posLand (0.2, 0.8) becomes (0.26, 0.76).
        landscapePosition = new Vector2(posLand.x + fixPosX, posLand.y - fixPosY);
        portraitPosition = new Vector2(posPort.x + fixPosX, posPort.y - fixPosY);

        ScaleTween();
        PosTween();

    }

    /// <summary>
    /// Scaleの設定の初期化
    /// </summary>
    public void ResetScale()
    {
        if (!IsScaling)
        {
            return;
        }

        IsScaling = false;
        // Dividing by multiply returns the scale to its value before ScaleChange, apart from float
        // rounding.
        landscapeScale = landscapeScale * 1 / multiply;
        portlaitScale = portlaitScale * 1 / multiply;

        landscapePosition = prevLandPos;
        portraitPosition = prevPortPos;

        ScaleTween();
        PosTween();
    }

    private void PosTween()
    {
        Vector3 poss = OrientationManager.CalcPosition(Root, this.Pos, transform.position.z) 
            + (IsShowing ? Offset : Vector3.zero);

        // The move lasts 0.4 s with easeOutBack, and its completion callback re-applies the
        // orientation layout.
        iTween.MoveTo(gameObject, iTween.Hash("x", poss.x, "y", poss.y, "z", poss.z, "time", 0.4f,"oncomplete",new System.Action(() => 
        {
            
            OnChangedOrientation(Singleton<OrientationManager>.I.CurrentMode);
        }),
                "easetype", iTween.EaseType.easeOutBack));
    }

    private void ScaleTween()
    {
        // Only x and y are tweened; the z scale stays as it was until OnChangedOrientation sets
        // the full scale at the end.
        iTween.ScaleTo(gameObject, iTween.Hash("x", Scale.x, "y", Scale.y, "time", 0.4f, "oncomplete", new System.Action(() =>
        {

            OnChangedOrientation(Singleton<OrientationManager>.I.CurrentMode);
        }),
                "easetype", iTween.EaseType.easeOutBack));
    }

    private Vector3 Offset
    {
        // Offset follows m_CurrentOrientation, whereas Pos and Scale read OrientationManager's
        // current mode.
        get { return m_CurrentOrientation == OrientationManager.Orientation.LANDSCAPE ? landPosOffset : portPosOffset; }
    }

    private Vector2 Pos
    {
        get
        {
            if (Singleton<OrientationManager>.I.CurrentMode == OrientationManager.Orientation.LANDSCAPE)
            {
                return isShowing ? landscapePosition : hideLandPos;
            }
            return isShowing ? portraitPosition : hidePortPos;
        }
    }

    private Vector3 Scale
    {
        get { return Singleton<OrientationManager>.I.CurrentMode == OrientationManager.Orientation.LANDSCAPE ? landscapeScale : portlaitScale; }
    }

    public Vector3 landscapeScale
    {
        set { m_LandscapeScale = value; }
        get { return m_LandscapeScale; }
    }

    public Vector3 portlaitScale
    {
        set { m_PortlaitScale = value; }
        get { return m_PortlaitScale; }
    }
}
