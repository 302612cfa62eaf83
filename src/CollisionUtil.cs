using UnityEngine;

/// <summary>
/// 当たり判定を作成するクラス
/// </summary>
public static class CollisionUtil {

    /// <summary> 当たり判定データ </summary>
    [System.Serializable]
    public class CollisionInfomation {
        /// <summary> 正面の当たり判定位置 </summary>
        [SerializeField] private float m_Forward;
        /// <summary> 右の当たり判定位置 </summary>
        [SerializeField] private float m_Right;
        /// <summary> 当たり判定のサイズ </summary>
        [SerializeField] private float m_Radius = 1.0f;
        /// <summary> コライダー </summary>
        private SphereCollider m_Collider = null;

        //---------property-----------
        /// <summary> 当たり判定のサイズ </summary>
        public float Radius { get { return m_Radius; } set { m_Radius = value; } }
        /// <summary> 正面の当たり判定 </summary>
        public float Foward { get { return m_Forward; } set { m_Forward = value; } }
        /// <summary> 右の当たり判定 </summary>
        public float Right { get { return m_Right; } set { m_Right = value; } }
        /// <summary> 当たり判定 </summary>
        public SphereCollider Collider { get { return m_Collider; } set { m_Collider = value; } }
    };
    
    /// <summary>
    /// 子ノードに追加する
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject collision_prefab)
    {
        // Returns null when either argument is missing. Otherwise the copy sits at its parent's
        // origin with no rotation.
        if(parent==null || collision_prefab==null) return null;

        var collision = (GameObject)GameObject.Instantiate(collision_prefab);
        if(collision == null) return null;
        
        collision.transform.parent = parent.transform;
        collision.transform.localPosition = Vector3.zero;
        collision.transform.localRotation = Quaternion.identity;
        
        return collision;
    }
}
