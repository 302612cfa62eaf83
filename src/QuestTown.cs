/*
 * Holds a town's scene parts and re-textures them from a texture dictionary. SetTexture walks the
 * parts listed in a UITownPartsParam and finds the Transform in TransList with the same name. It
 * takes that part's renderer shared material, or falls back to ObjMaterialList by name, and
 * assigns the texture stored under townId plus the part's TextureName. A part whose texture key is
 * missing has its renderer disabled. Start, Update, SetParam and LoadTexture have empty bodies.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestTown : MonoBehaviour
{
    // タウンNo
    public int m_TownNum;

    // ワールド親子情報
    public UIWorldPartsParam m_WorldPartsParam;

    // 各アトラス情報
    public UITownPartsParam m_Param;

    // 参照
    [SerializeField]
    private List<Transform> m_TransList = new List<Transform>();

    [SerializeField]
    private List<Material> m_ObjMaterialList = new List<Material>();

    // エリア番号(隣接エリアを絵肉予定なので今の所1で固定する)
    public int m_AreaNum = 1;

    // 参照
    private Dictionary<string, Texture2D> m_TownTextureDict = new Dictionary<string, Texture2D>();

    //*********************************
    // プロパティ
    #region property

    // パーツ
    public List<Transform> TransList
    {
        get { return m_TransList; }
    }

    // マテリアル
    public List<Material> ObjMaterialList
    {
        get { return m_ObjMaterialList; }
    }

    // テクスチャ辞書登録
    public Dictionary<string, Texture2D> TownTextureDict
    {
        get { return m_TownTextureDict; }
    }

    #endregion
    
    //*********************************
    // 関数
    #region function

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// タウン情報設定する
    /// </summary>
    /// <param name="param"></param>
    public void SetParam(UITownPartsParam param)
    {
    }

    /// <summary>
    /// テクスチャの貼り付け
    /// </summary>
    public void SetTexture(Dictionary<string, Texture2D> texDict, string townId, UITownPartsParam param)
    {
        if (param == null)
            return;

        // 張り替え
        param.ObjList.ForEach(obj =>
        {
            // Matching is by exact Transform name; listed parts with no matching Transform are
            // skipped.
            var trans = TransList.Find(t => t.name.Equals(obj.Name));
            {
                // 参照物体を見つけました！
                if (trans != null)
                {
                    // マテリアル解決
                    var mat = (Material)null;
                    {
                        // Setting mainTexture on a shared material changes every renderer that
                        // uses it, not just this part.
                        var materialObj = trans.renderer.sharedMaterial;
                        if (materialObj != null)
                        {
                            mat = materialObj;
                        }
                        else
                        {
                            // 対象マテリアル検索
                            mat = ObjMaterialList.Find(mt =>
                            {
                                // The fallback matches a material whose name, with "Town" removed,
                                // equals the part name; TownGate matches a part named Gate.
                                return mt.name.Replace("Town", string.Empty).Equals(trans.name);
                            });
                        }
                    }

                    // 対象テクスチャ
                    var tex = (Texture2D)null;
                    // The lookup key is townId followed by TextureName; "01" and "roof" give
                    // "01roof".
                    var isResult = texDict.TryGetValue(townId + obj.TextureName, out tex);
                    // A missing texture hides the part rather than keeping its previous texture.
                    if (isResult)
                    {
                        // テクスチャ変更
                        mat.mainTexture = tex;
                    }
                    else
                    {
                        // テクスチャ参照無し、オブジェクト表示非表示
                        trans.renderer.enabled = false;
                    }
                }
            }
        });
    }


    /// <summary>
    /// テクスチャ参照
    /// </summary>
    public void LoadTexture()
    {
    }

    #endregion
}
