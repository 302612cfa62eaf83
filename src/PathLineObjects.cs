/*
 * Links a chain of child points with stretched copies of a template object, one copy for each
 * consecutive pair. Start calls SetLines once. SetLines collects the children named with the
 * suffix, an underscore and a number, sorts them by that number, destroys earlier copies and
 * creates Count-1 new ones, then calls UpdateLines to place them. Update repeats UpdateLines every
 * frame only while m_IsUpdateAlways is set. The two lists share an index: copy i spans point i to
 * point i+1.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 始点、終点の間に置いたオブジェクトを線結びするプログラム（線をまたがせて、その部分を拡大させてる）
/// </summary>
public class PathLineObjects : MonoBehaviour
{
	/// <summary>
	/// 中継地店(まず子オブジェクトから探してくる)
	/// </summary>
	public List<Transform> m_PointList;

	/// <summary>
	/// 拡大用オブジェクト
	/// </summary>
	public Transform m_ScalingObjct;
	/// <summary>
	/// 拡大用オブジェクトのリスト
	/// </summary>
	public List<Transform> m_ScalingList = new List<Transform>();

    /// <summary>
    /// 検索用サフィックス
    /// </summary>
    public string m_Suffix = string.Empty;

	/// <summary>
	/// 毎フレームのアップデート
	/// </summary>
	public bool m_IsUpdateAlways;

	void Start ()
	{
		// 線ラインのセットアップ
		SetLines();
	}

	void Update ()
	{
		// 毎フレームアップデートか
		if (m_IsUpdateAlways) {
			// This refreshes positions only. The point list is rebuilt solely by SetLines, so
			// children added or renamed after Start are not picked up.
			UpdateLines();
		}
	}
	
	/// <summary>
	/// 線ラインの作成
	/// </summary>
	private void SetLines()
	{
		// 一旦初期化してないか
		if (m_PointList != null) {
			m_PointList.Clear();
			m_PointList = null;
		}
		m_PointList = new List<Transform>();
        foreach(Transform trans in transform) {
            // With suffix "P", a child named "P_3" passes this test and parses to 3. "P_a" also
            // passes here but fails TryParse below and is skipped.
            if (!trans.name.Contains(m_Suffix)) {
                continue;
            }

            int num = 0;
            if (!int.TryParse(trans.name.Replace(m_Suffix + "_", string.Empty), out num)) {
                continue;
            }
            m_PointList.Add(trans);
        }

        // Sorting on the parsed number keeps "P_10" after "P_2". int.Parse cannot throw here
        // because every entry already passed TryParse.
        m_PointList.Sort((a, b) => {
            return int.Parse(a.name.Replace(m_Suffix + "_", string.Empty)) - int.Parse(b.name.Replace(m_Suffix + "_", string.Empty));
        });
		
		// 一旦初期化してないか
		if (m_ScalingList.Count > 0) {
			m_ScalingList.ForEach(trans => {
				if (trans != null) Destroy(trans.gameObject);
			});
			m_ScalingList.Clear();
		}
		
		// 接続の数だけ拡大用オブジェクトを作成する
		for (int i = 0; i < this.m_PointList.Count-1; ++i) {

			Transform obj = Instantiate(m_ScalingObjct) as Transform;
			// オブジェクトの親を指定して、マトリクス初期化
			obj.parent = this.transform;
			// Both indices are padded to two digits, so the copy between points 3 and 4 is named
			// "Point_0304".
			obj.name = "Point_" + i.ToString("D2") + (i+1).ToString("D2");
			obj.ClearLocal();
			
			// 大きさを指定しておく
			obj.localScale = new Vector3(40f, 40f, 10f);

			// アクティブにしておく
			obj.gameObject.SetActive(true);
			
			// リストに追加しておく
			this.m_ScalingList.Add(obj);
		}

		// ラインの更新
		UpdateLines();
	}

	/// <summary>
	/// 線ラインの更新
	/// </summary>
	private void UpdateLines()
	{
		// nullチェックと中身のチェック
		if (m_PointList == null || m_PointList.Count == 0) return;
		
		// 矢印の個数だけ回転させたり、位置を合わせたりします
		for (int i = 0; i < this.m_PointList.Count-1; ++ i) {

			//　始点と終点を並びに格納
			Transform start = m_PointList[i];
			// Example: points at (0,0,0) and (0,0,4) give a path of length 4. The copy sits at
			// (0,0,2) with Y scale 40 and texture Y scale 0.4. LookRotation aims its Z axis along
			// the path, and the added 90 degrees about X turns its Y axis, the one scaled by
			// length, onto the path.
			Transform end = m_PointList[i+1];

			//　始点から終点のベクトルを計算
			Vector3 path = end.position - start.position;
			
			// 線オブジェ位置を更新
			this.m_ScalingList[i].position = start.position + path / 2;
			// サイズの変更（Yは長さ1つを100fにしたいので10fかけておく
			this.m_ScalingList[i].localScale = new Vector3(40f, path.magnitude * 10, 1f);

			// ベクトルから角度算出
			this.m_ScalingList[i].rotation = Quaternion.LookRotation(path);
			// パスオブジェを90'回転
			this.m_ScalingList[i].rotation = Quaternion.Euler(this.m_ScalingList[i].eulerAngles + new Vector3(90f, 0f, 0f));

			// UVの更新
			this.m_ScalingList[i].renderer.material.mainTextureScale = new Vector2(1f, path.magnitude / 10f);

		}
	}
}
