/*
 * Orbits a Camera around a target point. Each Update can turn drag input into yaw, then builds a
 * rotation from eulerAngle in the chosen axis order. It places the camera distance units back from
 * target plus targetOffset along that rotation's forward, facing the point. Drag only counts while
 * IsEnableControl is true, but the camera is positioned every frame either way.
 */
using UnityEngine;
using System;

/// <summary>カメラ制御コンポーネント</summary>
[RequireComponent(typeof(Camera))]
public class GachaCamera : MonoBehaviour
{
    /// <summary>回転タイプ</summary>
    public enum ROTATION_TYPE
    {
        XYZ = 0,
        ZYX,
    }

    /// <summary>
    /// Cached in Awake and read by every Update, so Update relies on Awake having run first.
    /// </summary>
    [NonSerialized]
    private Transform trans;

    /// <summary>注視の中心点</summary>
    public Transform target;
    /// <summary>中心点に足したいオフセット</summary>
    public Vector3 targetOffset = Vector3.zero;
    /// <summary>回転角(オイラー角)</summary>
    public Vector3 eulerAngle = Vector3.zero;
    /// <summary>ターゲットからの距離</summary>
    public float distance = 10f;

    /// <summary>視点のUP方向ベクトル</summary>
    public Vector3 upvector = Vector3.up;
    /// <summary>upvectorを更新するかどうか</summary>
    public bool updateUpVector;

    /// <summary>1秒の回転速度</summary>
    public float rotation_speed = 5f;

    /// <summary>回転タイプ</summary>
    public ROTATION_TYPE rotationType = ROTATION_TYPE.ZYX;

    /// <summary>位置補正</summary>
    public Vector3 pos_offset = Vector3.zero;

    public bool IsEnableControl
    {
        get
        {
            return isEnableControl;
        }
        set
        {
            isEnableControl = value;
        }
    }

    private bool isEnableControl = false;

    void Awake()
    {
        trans = transform;
    }

    private Vector3 last_position;
    /// <summary>
    /// Becomes true after a frame with a press. The first frame of a press only records the
    /// position, so yaw doesn't jump by the distance from an old position.
    /// </summary>
    private bool touching;
    public void Update()
    {
        if (IsEnableControl)
        {
            // タッチ対応
            if (Input.touchCount > 0)
            {
                if (touching)
                {
                    // Yaw grows with horizontal drag speed: a 20-pixel move at rotation_speed 5
                    // and deltaTime 0.02 adds 2 degrees.
                    eulerAngle.y += Input.GetTouch(0).deltaPosition.x * rotation_speed * Time.deltaTime;
                }
                touching = true;
                last_position = Input.GetTouch(0).position;
            }
            else if (Input.GetMouseButton(0))
            {
                if (touching)
                {
                    eulerAngle.y += (Input.mousePosition - last_position).x * rotation_speed * Time.deltaTime;
                }
                touching = true;
                last_position = Input.mousePosition;
            }
            else
            {
                touching = false;
            }
        }

        // 座標を求める
        Vector3 p = targetOffset;
        if (target != null)
        {
            p += target.position;
        }

        Quaternion q = calcQuat();
        Vector3 d = (q * Vector3.forward);
        // With all angles zero, d is (0,0,1), so the camera sits distance units along -Z from p
        // and faces +Z toward it.
        trans.position = p - d * distance;

        Vector3 upvec = upvector;
        if (updateUpVector)
        {
            upvec = q * upvector;
        }
        trans.rotation = Quaternion.LookRotation(d, upvec);

        if (Singleton<OrientationManager>.I != null && Singleton<OrientationManager>.I.CurrentMode == OrientationManager.Orientation.LANDSCAPE)
        {
            // pos_offset is in the camera's own axes and is added after the look rotation, so it
            // shifts the view sideways without turning it.
            trans.position = trans.position + (trans.rotation * pos_offset);
        }
    }

    private Quaternion calcQuat()
    {
        Quaternion q = Quaternion.identity;

        Quaternion qX = Quaternion.AngleAxis(eulerAngle.x, Vector3.right);
        Quaternion qY = Quaternion.AngleAxis(eulerAngle.y, Vector3.up);
        Quaternion qZ = Quaternion.AngleAxis(eulerAngle.z, Vector3.forward);

        switch (rotationType)
        {
        case ROTATION_TYPE.XYZ:
            // Applied to a vector, the rightmost factor acts first, so XYZ turns about Z, then Y,
            // then X, while ZYX applies X first.
            q = qX * qY * qZ;
            break;

        case ROTATION_TYPE.ZYX:
            q = qZ * qY * qX;
            break;
        }
        return q;
    }
}
