/*
 * Draws a trajectory along the assigned ICurve as a pool of point effects plus an end marker,
 * refreshed each LateUpdate. While Curve is set, LateUpdate builds the pool once through
 * CreateTrajectory. It then samples curve parameters spaced by DistanceBetweenPoints with
 * GetCurvePositionByDistance and shifts them by a time-based offset, so the points scroll along
 * the curve and wrap. Once Curve is null, DestroyTrajectory returns the effects to EffectManager,
 * destroys the root and clears the flag, so a later curve rebuilds the pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrajectoryDrawer : MonoBehaviour
{
    /// <summary>
    /// Parameter step used when measuring arc length; a smaller step measures distance more finely
    /// but costs more Evaluate calls per point.
    /// </summary>
    private const float deltaPosition = 0.01f;
    private const float scrollSpeed = 5f;
    public int MaxPointCount = 15;
    public float DistanceBetweenPoints = 1f;
    public Color NearColor = Color.white;
    public Color FarColor = Color.cyan;
    public bool IsBillboard = true;
    private bool _created;
    private ICurve _curve;
    private Transform _root;
    private List<TrajectoryPoint> _points;
    private TrajectoryPoint _endPoint;

    public ICurve Curve {
        get {
            return this._curve;
        }
        set {
            this._curve = value;
        }
    }

    public bool ShowTrajectoryPoints {
        get;
        set;
    }

    public bool ShowEndPoint {
        get;
        set;
    }

    public void SetColor(Color nearColor, Color farColor) {
        this.NearColor = nearColor;
        this.FarColor = farColor;
    }

    /// <summary>
    /// Walks forward in deltaPosition steps, summing straight-line lengths between successive curve
    /// samples, and returns the first parameter where the sum exceeds distance, or 1 once the walk
    /// reaches the end. On a curve 10 units long with even speed and distance 1, each call advances
    /// the parameter by about 0.1.
    /// </summary>
    private static float GetCurvePositionByDistance(ICurve curve, float position, float distance, float deltaPosition) {
        float num = 0.0f;
        while (true) {
            float curPosition = position + deltaPosition;
            if (curPosition >= 1.0) {
                return 1f;
            }
            num += (curve.Evaluate(curPosition) - curve.Evaluate(position)).magnitude;
            if (num > (double)distance) {
                return curPosition;
            }
            position = curPosition;
        }
    }

    private void Awake() {
        this.ShowTrajectoryPoints = true;
    }

    private void LateUpdate() {
        if (this._curve == null) {
            this.DestroyTrajectory();
        } else {
            this.CreateTrajectory();
            if (this.ShowTrajectoryPoints) {
                List<float> positionList = new List<float>();
                positionList.Add(0.0f);
                // Each result below 1 is strictly larger than the one before, and the helper
                // returns exactly 1 at the end, so the list always ends with 1.0 and the loop
                // terminates.
                while (positionList.Last() < 1.0) {
                    positionList.Add(GetCurvePositionByDistance(this.Curve, positionList.Last(), this.DistanceBetweenPoints, deltaPosition));
                }
                // Offset added to every parameter so the points slide over time; with 11
                // parameters and Time.time at 1 it is 5 / 11 ≈ 0.45, and the modulo below wraps
                // results back into 0..1.
                float num1 = scrollSpeed * Time.time / positionList.Count;
                int num2 = 0;
                // Pool slot 0 is moved to the bare offset but left hidden; visible points start at
                // slot 1.
                if (num2 < this._points.Count) {
                    this._points[num2].IsBillboard = this.IsBillboard;
                    this._points[num2].transform.position = this.Curve.Evaluate(num1 % 1f);
                    this._points[num2].gameObject.SetActive(false);
                }
                ++num2;
                // Parameter i goes to pool slot i + 1; parameters beyond the pool size are
                // dropped.
                foreach (float num3 in positionList) {
                    if (num2 >= this._points.Count) {
                        break;
                    }
                    this._points[num2].IsBillboard = this.IsBillboard;
                    // The second argument falls with the slot index: with MaxPointCount 15, slot 1
                    // gets (1 - 1/15) * 2 ≈ 1.87 and slot 14 about 0.13.
                    this._points[num2].Initialize(1f, (1f - num2 / (float)this.MaxPointCount) * 2f, 0.7f, Color.white);
                    this._points[num2].transform.position = this.Curve.Evaluate((num3 + num1) % 1f);
                    this._points[num2].gameObject.SetActive(true);
                    ++num2;
                }
                // Hides pooled points left over when the curve yields fewer parameters than the
                // pool holds.
                for (; num2 < this._points.Count; ++num2) {
                    this._points[num2].gameObject.SetActive(false);
                }
            }
            if (this.ShowEndPoint) {
                this._endPoint.Initialize(1f, 0.0f, 0.9f, this.FarColor);
                this._endPoint.transform.position = this.Curve.Evaluate(1f);
                this._endPoint.transform.position = Vector3Utils.MergeY(this._endPoint.transform.position, 0.0f);
                // Tilts the marker by -90 degrees about X relative to this object's Euler angles.
                this._endPoint.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles + Vector3.left * 90.0f);
                this._endPoint.gameObject.SetActive(true);
            }
            // The root is created inactive and is shown only after the points are placed.
            this._root.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Runs once per curve because of _created; the pool size is fixed from MaxPointCount here, so
    /// later changes to that field take effect only after DestroyTrajectory clears the flag.
    /// </summary>
    private void CreateTrajectory() {
        if (this._created) {
            return;
        }
        this._root = new GameObject("Trajectory").transform;
        this._root.parent = this.transform;
        this._root.transform.localPosition = Vector3.zero;
        this._root.gameObject.SetActive(false);
        this._points = new List<TrajectoryPoint>();
        for (int index = 0; index < this.MaxPointCount; ++index) {
            // Each point is spawned 1000 units below the origin, hidden, then parented to the
            // root.
            TrajectoryPoint component = UnityUtils.GetComponent<TrajectoryPoint>(Singleton<EffectManager>.I.CreateEffect(Singleton<EffectManager>.I.EffectParam.SlingSkill_TrajectoryPoint, Vector3.down * 1000f), true);
            component.gameObject.SetActive(false);
            component.transform.parent = this._root;
            component.transform.localRotation = Quaternion.identity;
            this._points.Add(component);
        }
        this._endPoint = UnityUtils.GetComponent<TrajectoryPoint>(Singleton<EffectManager>.I.CreateEffect(Singleton<EffectManager>.I.EffectParam.SlingSkill_ImpactPoint, Vector3.down * 1000f), true);
        this._endPoint.gameObject.SetActive(false);
        this._endPoint.transform.parent = this._root;
        this._endPoint.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles + Vector3.left * 90f);
        this._created = true;
    }

    /// <summary>
    /// Every step is null-guarded, so repeated calls while Curve stays null only reset fields.
    /// </summary>
    private void DestroyTrajectory() {
        if (this._points != null) {
            foreach (Component point in this._points) {
                Singleton<EffectManager>.I.DestroyEffect(point.GetComponent<EffectBase>());
            }
            this._points = null;
        }
        if (this._endPoint) {
            Singleton<EffectManager>.I.DestroyEffect(this._endPoint.GetComponent<EffectBase>());
            this._endPoint = null;
        }
        if (this._root != null) {
            Object.Destroy(this._root.gameObject);
            this._root = null;
        }
        this.Curve = null;
        // Clearing the flag lets the next non-null Curve rebuild the pool.
        this._created = false;
    }
}
