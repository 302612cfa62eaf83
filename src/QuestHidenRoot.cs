/*
 * Builds and reveals piece markers along hidden quest routes described by UIQuestHidenRootParam.
 * SetRootObjects destroys earlier pieces, then, for each route with a prefab name, loads the
 * prefab from Resources, creates a parent object at the route's base position and places one
 * instance per listed position. The pieces are recorded in m_PieceList under the route name plus
 * prefab name. OpenRoot later finds the pieces by that same key and tweens their Quad and
 * Quad_road children in one after another, spawning the open particle as each piece starts.
 * DestroyRoot removes one route's parent object and its entry, so SetRootObjects must run before
 * OpenRoot or DestroyRoot can find anything.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエストルート隠しオブジェクト
/// </summary>
public class QuestHidenRoot : MonoBehaviour
{
    // 羅列したデータ
    [SerializeField]
    private UIQuestHidenRootParam m_CurrentRootParam = null;

    // 開始時オブジェクト生成スパン率
    private float m_OpenSpanSec = 0.1f;

    // ルートの開放エフェクト
    private GameObject m_OpenParticle = null;

    // 生成オブジェクトリスト
    private Dictionary<string, List<GameObject>> m_PieceList = new Dictionary<string, List<GameObject>>();

    void Start()
    {
    }

    void Update()
    {
        // テスト用コード
        if (Application.loadedLevelName.Equals("MapTest"))
        {
            // Only in the MapTest scene: the Fire2 button removes all routes, rebuilds them
            // without a particle and opens them in index order.
            if (Input.GetButtonDown("Fire2"))
            {
                // テスト用
                DestroyRootAll();

                SetRootObjects(null);

                System.Action<int> Open = null;

                // Open recurses through the callback. OpenRoot calls it right after scheduling its
                // first piece, so every route is triggered in the same frame. The chain stops at
                // the first index where OpenRoot returns without calling back.
                Open = (id) =>
                {
                    OpenRoot(id, 0.5f, () =>
                    {
                        Open(id + 1);
                    });
                };

                Open(0);
            }
        }
    }

    //****************************************
    // プロパティ
    #region property

    public UIQuestHidenRootParam CurrentRootParam
    {
        get { return m_CurrentRootParam; }
    }

    #endregion

    //****************************************
    // 関数
    #region function

    /// <summary>
    /// ルートオブジェクトを生成する
    /// </summary>
    /// <param name="openParticle">開放エフェクト</param>
    public void SetRootObjects(GameObject openParticle)
    {
        // Without route data, nothing is cleared or built and the particle reference is left as it
        // was.
        if (CurrentRootParam == null)
            return;

        // Kept for OpenRoot, which clones it onto each piece when that piece's tween starts.
        this.m_OpenParticle = openParticle;

        // オブジェクト存在する場合、削除する
        if (m_PieceList.Count > 0)
        {
            var keys = m_PieceList.Keys;
            foreach (var key in keys)
            {
                var ptList = new List<GameObject>();
                if (m_PieceList.TryGetValue(key, out ptList))
                {
                    ptList.ForEach(obj =>
                    {
                        if (obj != null)
                            Destroy(obj);
                    });
                }
            }

            m_PieceList.Clear();
        }

        // 生成ルート数分ループ
        foreach (var root in CurrentRootParam.HidenRootList)
        {
            // プレハブ存在しない
            if (string.IsNullOrEmpty(root.PrefabName))
                continue;

            // プレハブオブジェクトロード
            var prefabObj = Resources.Load("Prefabs/UI/Quest/" + root.PrefabName) as GameObject;

            if (prefabObj != null)
            {
                // ルートに紐づけるオブジェクト生成
                var rootObj = new GameObject("Hiden_" + root.RootName);
                rootObj.transform.parent = this.transform;
                rootObj.transform.ClearLocal();
                rootObj.transform.localPosition = root.RootBasePos;

                // The key joins RootName and PrefabName; "A" and "Piece" give "APiece".
                // DestroyRoot and OpenRoot rebuild the key the same way to find these pieces.
                var key = root.RootName + root.PrefabName;
                var ptList = new List<GameObject>();
                // If an earlier route in this call produced the same key, its list is extended
                // here and the Add below then throws on the duplicate key.
                if (!m_PieceList.TryGetValue(key, out ptList))
                {
                    ptList = new List<GameObject>();
                }

                // ルートに配置するオブジェクト生成
                foreach (var pos in root.RootPosList)
                {
                    var pt = Instantiate(prefabObj) as GameObject;
                    // A failed instantiate stops filling this route, but the pieces made so far
                    // are still registered.
                    if (pt == null)
                        break;

                    // コピー登録
                    var ptTransform = pt.transform;
                    // The count is read before the Add, so names run RootPiece_00, RootPiece_01
                    // and so on within a route.
                    ptTransform.name = "RootPiece_" + ptList.Count.ToString("D2");
                    ptTransform.parent = rootObj.transform;
                    ptTransform.ClearLocal();
                    ptTransform.localPosition = pos;
                    // Every piece in a route gets the same tilt around X from the route data.
                    ptTransform.localRotation = Quaternion.Euler(root.PieceLocalRotateX, 0, 0);

                    ptList.Add(pt);
                }

                m_PieceList.Add(key, ptList);
            }
        }
    }

    /// <summary>
    /// 生成しているルートを破棄する
    /// </summary>
    public void DestroyRoot(int idx)
    {
        if (CurrentRootParam == null)
            return;

        // Out-of-range indices, routes without a prefab name and routes never built are all
        // ignored.
        if (idx < 0 || idx >= CurrentRootParam.HidenRootList.Count)
            return;

        var root = CurrentRootParam.HidenRootList[idx];
        {
            // プレハブ存在しない
            if (string.IsNullOrEmpty(root.PrefabName))
                return;

            var key = root.RootName + root.PrefabName;
            var ptList = (List<GameObject>)null;

            if (!m_PieceList.TryGetValue(key, out ptList))
                return;

            // ルート毎にTransform削除
            var ptListTrfm = ptList[0].transform.parent.gameObject;

            if (ptListTrfm != null)
                Destroy(ptListTrfm);

            m_PieceList.Remove(key);

            ptList = null;
        }
    }

    /// <summary>
    /// 生成しているルートの総てを削除
    /// </summary>
    public void DestroyRootAll()
    {
        // Tries every configured index. DestroyRoot quietly skips routes that have no built
        // pieces.
        for (int i = 0; i < CurrentRootParam.HidenRootList.Count; i++)
            DestroyRoot(i);
    }

    /// <summary>
    /// ルート表示
    /// </summary>
    /// <param name="idx">対象ルートID</param>
    public void OpenRoot(int idx, float time, System.Action callback)
    {
        // Unlike DestroyRoot, this reads CurrentRootParam without a null test.
        if (idx < 0 || idx >= CurrentRootParam.HidenRootList.Count)
            return;

        var root = CurrentRootParam.HidenRootList[idx];
        {
            // プレハブ存在しない
            if (string.IsNullOrEmpty(root.PrefabName))
                return;

            var key = root.RootName + root.PrefabName;
            var ptList = (List<GameObject>)null;
            if (!m_PieceList.TryGetValue(key, out ptList))
                return;

            // アニメーション
            var delay = 0.0f;
            // When time is positive, pieces start in list order, each m_OpenSpanSec (0.1 s) after
            // the previous one; the fourth piece waits 0.3 s.
            ptList.ForEach(obj =>
            {
                var quad = obj.transform.FindChild("Quad");
                var quad_road = obj.transform.FindChild("Quad_road");

                // Quad存在した
                Renderer quad_rndr = null;
                if (quad != null)
                {
                    // renderer is the component-access property on the Quad's Transform.
                    quad_rndr = quad.renderer;
                }

                // At value v the Quad grows from 300 to 300*(1+v), reaching 600 at 1, while its
                // alpha fades from 1 to 1-v. Quad_road grows from 0 to 50*v. The clamp keeps alpha
                // from going below zero.
                System.Action<float> AppearRootPoint = (value) =>
                {
                    // ルートの大きさ
                    quad.localScale = new Vector3(300 * (1.0f + value), 300 * (1.0f + value), 1);
                    var color = quad_rndr.material.color;
                    color.a = 1.0f - value;
                    if (color.a < 0.0f)
                        color.a = 0.0f;
                    quad_rndr.material.color = color;

                    // ルートの大きさ
                    if (quad_road != null)
                    {
                        quad_road.localScale = new Vector3(50 * value, 50 * value, 1);
                    }
                };

                // イージングなし
                if (time <= 0)
                {
                    // With no tween time the end state is applied at once. That leaves the Quad
                    // fully transparent at double size and Quad_road at 50, and it spawns no
                    // particle.
                    AppearRootPoint(1.0f);
                }
                else
                {
                    // イージングする
                    iTween.ValueTo(obj, iTween.Hash(
                        "from", 0f,
                        "to", 1f,
                        "time", time,
                        "delay", delay,
                        "onstart", (System.Action)(() =>
                        {
                            // onstart fires when each delayed tween actually begins, so each
                            // piece's particle appears in step with its own reveal.
                            if (m_OpenParticle != null)
                            {
                                var ptOpen = Instantiate(m_OpenParticle) as GameObject;
                                if(ptOpen != null)
                                {
                                    ptOpen.SetActive(true);
                                    var ptOpenTrnsfm = ptOpen.transform;
                                    ptOpenTrnsfm.parent = obj.transform;
                                    ptOpenTrnsfm.localPosition = Vector3.zero;
                                }
                            }
                        }),
                        "onupdate", new System.Action<float>((float value) =>
                        {
                            AppearRootPoint(value);
                        })
                    ));
                }

                //周期の遅延
                if (time > 0)
                    delay += m_OpenSpanSec;

                // Clearing the callback after its first call means it runs once per OpenRoot with
                // a non-empty piece list, right away, before any tween has played.
                if (callback != null)
                {
                    callback();
                    callback = null;
                }
            });
        }
    }

    #endregion
}
