/*
 * Holds a single character model under this transform for the map UI. SetCharacterGenerator
 * destroys any model already held, adopts the given object, parents it here, sets a uniform scale
 * of 180, moves it to the GUI layer and activates it. DestryCharacterGenerator destroys the
 * current model and drops both references.
 */
using UnityEngine;

public class QuestMapCharacter : MonoBehaviour 
{
    // ↑生成したオブジェクト
    private GameObject m_Character = null;
    private Transform  m_ChacheTrans = null; //プレハブLocal
    private UIPlayer m_UIPlayer = null;


    /// <summary>
    /// キャラクター側からセットする場合はこちらでセットする
    /// </summary>
    public void SetCharacterGenerator(GameObject obj, bool isCopy = false)
    {
        if (m_Character != null)
        {
            Destroy(m_Character);
            m_Character = null;
        }

        // キャラクタGameObject.Instance
        m_Character = obj;
        // キャラクタ子オブジェクト.Transform参照
        m_ChacheTrans = obj.transform;
        // プレハブの親
        m_ChacheTrans.parent = this.transform;
        // 座標情報初期化
        m_ChacheTrans.ClearLocal();
        m_ChacheTrans.localScale = Vector3.one * 180f;

        // OrthographicCamera映し
        GameObjectExtension.SetLayer(m_Character, LayerMaskDef.GUI);
        // 強制表示
        m_Character.SetActive(true);
    }

    /// <summary>
    /// 生成モデルの破棄
    /// </summary>
    public void DestryCharacterGenerator()
    {
        Destroy(m_Character);
        m_ChacheTrans = null;
        m_Character = null;
    }
}
