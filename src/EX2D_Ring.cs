/*
 * Spins a set of child transforms around the ring's own transform and snaps the ring to the
 * selected item. Add parents each item at the Radius offset, and SetRotatePosition spreads the
 * items around Axis, after which Drag turns the ring freely. Release compares the ring's rotation
 * with the selected item's resting rotation and steps the index with Next or Prev. LateUpdate
 * eases the ring toward that rotation whenever it isn't being dragged, and index changes reach
 * ChangedCallback.
 */
using UnityEngine;
using System.Collections.Generic;

public class EX2D_Ring : EX2D_Button
{
    #region regionname

    [SerializeField]
    public int        m_SelectedIndex = 0;

    #endregion
    #region public

    public bool       IsBillboard;
    public Vector3    Axis;
    public Vector3    Radius;
    public Vector3    DeltaRotation;
    public Vector3    LookAngle;

    public RingItemChanged ChangedCallback;

    #endregion
    #region protected

    #endregion
    #region private

    private bool m_PositionInitialized = false;
    private bool m_IsTapped = false;

    Transform m_CacheTrans;

    /// <summary>
    /// Items in ring order; an item's place in this list is its index.
    /// </summary>
    List<Transform> m_transforms = new List<Transform>();

    #endregion

    #region Properties
    public List<Transform> Transforms {
        get {
            return this.m_transforms;
        }
        set {
            this.m_transforms = value;
        }
    }

    #endregion

    #region Methods

    #region MonoBehavior

    void Awake()
    {
        this.m_CacheTrans = transform;
    }

    #endregion

    #region PublicMethod

    /// <summary>
    /// Drops references only, so the items stay parented here. The rotation set here is the resting
    /// rotation for index 0, while m_SelectedIndex and the initialized flag keep their values.
    /// </summary>
    public void Reset()
    {
        this.m_transforms.Clear();
        transform.localRotation = Quaternion.Euler(DeltaRotation);
    }

    public void Add(Transform trans)
    {
        this.m_transforms.Add(trans);
        trans.parent = this.transform;
        trans.localPosition = Radius;
    }

    public int GetSelectedIndex()
    {
        return m_SelectedIndex;
    }

    public void SetSelectedIndex(int index)
    {
        if (index >= this.m_transforms.Count || index < 0)
        {
            Debug.LogError("Specified index is out of bound / index :" + index + " bound:" + this.m_transforms.Count);
            return;
        }

        this.m_SelectedIndex = index;

        if (this.ChangedCallback != null)
        {
            this.ChangedCallback(this.m_SelectedIndex);
        }
    }

    public GameObject GetSelectedObject()
    {
        int index = this.GetSelectedIndex();
        if (this.Transforms == null || this.Transforms.Count <= index)
        {
            return null;
        }

        return this.Transforms[index].gameObject;
    }

    public void SetRotatePosition()
    {
        for (int i = 0; i<this.m_transforms.Count;i++)
        {
            // Turns each item around the ring's world position by -360/count × i degrees; with 4
            // items they sit at 0, -90, -180 and -270.
            this.m_transforms[i].RotateAround(this.transform.position, this.Axis, (float)(360/this.m_transforms.Count * i * -1));
        }
        this.m_PositionInitialized = true;
    }

    public void Drag(float magnitude)
    {
        if (!this.m_PositionInitialized)
        {
            return;
        }

        // 前段階ドラッグで回す量は 2 degree / 1 frame 未満の場合は無視
        if (Mathf.Abs(magnitude) < 2.0f)
        {
            return;
        }

        // transform.Rotate works in local space, so a magnitude of 10 turns the ring -2 degrees
        // about Axis. Setting m_IsTapped pauses LateUpdate's snapping.
        transform.Rotate(Axis * magnitude * -0.2f);
        this.m_IsTapped = true;
    }

    public void Release()
    {
        if (this.m_IsTapped == false) {
            return;
        }

        // CalculateRotationForIndex divides by the item count, so an empty ring must leave before
        // it is called.
        if (this.m_transforms.Count == 0)
        {
            this.m_IsTapped = false;
            return;
        }

        // 角度の差に 180 以上の差が出ていたら回りくどい角度のため補正する
        Quaternion delta = Quaternion.Inverse(this.CalculateRotationForIndex(this.m_SelectedIndex)) * transform.localRotation;
        float diff;
        Vector3 deltaAxis;
        delta.ToAngleAxis(out diff, out deltaAxis);
        // ToAngleAxis yields a non-negative angle, so the sign comes from whether its axis points
        // along Axis or against it.
        if (Vector3.Dot(deltaAxis, this.Axis) < 0)
        {
            diff = -diff;
        }
        if (diff >= 180)
        {
            diff -= 360.0f;
        }
        else if (diff < -180)
        {
            diff += 360.0f;
        }

        // With the default threshold of 30, a signed difference of 45 calls Next and -45 calls
        // Prev. Anything within ±30 keeps the index, and LateUpdate pulls the ring back to it.
        if (diff < -1.0f * this.changeIndexThresholdDegree)
        {
            this.Prev();
        }
        else if (diff > this.changeIndexThresholdDegree)
        {
            this.Next();
        }
        this.m_IsTapped = false;
    }
    
    public bool IsTapped()
    {
        return this.m_IsTapped;
    }

    public void LateUpdate()
    {
        if (this.m_transforms.Count > 0)
        {
            if (!m_IsTapped)
            {
                // The easing depends on frame rate: at 60 fps each frame covers about a sixth of
                // the remaining angle.
                this.m_CacheTrans.localRotation = Quaternion.Slerp(this.m_CacheTrans.localRotation, this.CalculateRotationForIndex(this.m_SelectedIndex), Time.deltaTime * 10.0f);
            }

            if (m_UpdateChildRotation)
            {
                if (IsBillboard)
                {
                    foreach (Transform t in m_transforms)
                    {
                        // Sets world rotation every frame, so items keep facing LookAngle however
                        // the ring is turned.
                        t.rotation = Quaternion.Euler(LookAngle);
                    }
                }
            }
        }
    }

    public bool UpdateChildRotation    {
        set {
            this.m_UpdateChildRotation = value;
        }
    }

    #endregion

    #region PrivateMethod

    public void Next()
    {
        // Wraps past the last item to 0, also from an index left beyond a shorter list.
        this.m_SelectedIndex++;

        if (this.m_SelectedIndex >= m_transforms.Count)
        {
            this.m_SelectedIndex = 0;
        }

        if (this.ChangedCallback != null)
        {
            this.ChangedCallback(this.m_SelectedIndex);
        }
    }

    public void Prev()
    {
        this.m_SelectedIndex--;

        // From 0 this wraps to the last item; with 3 items, index 0 becomes 2.
        if (m_SelectedIndex == -1)
        {
            this.m_SelectedIndex = (this.m_transforms.Count - 1);
        }

        if (this.ChangedCallback != null)
        {
            this.ChangedCallback(this.m_SelectedIndex);
        }
    }

    private Quaternion CalculateRotationForIndex(int index)
    {
        return Quaternion.Euler(this.DeltaRotation + (this.Axis * (float)index * (float)(360 / this.m_transforms.Count)));
    }

    #endregion

    #endregion
    #region ValueHolding

    /// <summary>
    /// Degrees the ring must be turned past the selected item on release before the index changes.
    /// </summary>
    public float changeIndexThresholdDegree = 30.0f;  // 閾値
    private bool m_UpdateChildRotation = true;

    #endregion
}
