/*
 * Builds and drives a character's weapon model. CreateWeapon takes a resource name, an asset
 * bundle's main asset or an object, instantiates the prefab in place of any earlier weapon,
 * removes its Animator and finds the named locator children. When the left, middle and right sling
 * locators all exist, it adds two LineRenderer string halves, then attaches the model to the bone
 * and reassigns shaders by name. Each Update redraws the string lines and moves the middle locator
 * to the player's hand while IsDrawingBowstring is set, or back to its recorded default otherwise.
 */
using UnityEngine;

public class WeaponControl : Logic_Character_Base
{
    //----------field------------------
    public bool IsDrawingBowstring=false;
    
    /// <summary>
    /// Child names searched for in the instantiated model; a match fills the matching locator
    /// property.
    /// </summary>
    private const string SLING_CENTER = "POS_SLING";
    private const string SLING_LEFT = "POS_SLING_L";
    private const string SLING_RIGHT = "POS_SLING_R";
    private const string TOP_NULL = "Top_null";
    private const int HIT_EFFECT_BUFFERING_NUM = 5;
    
    /// <summary> 矢を真ん中に引き戻すときにスムーズに戻すため、デフォルトの位置を記録しておく </summary>
    private Vector3 _defaultMiddleBowstringLocatorPosition;

    //----------inspector--------------
    [SerializeField]
    GameObject m_Weapon=null;
    private Transform m_ParentBone=null;
    private Transform m_EffectCenterBone;
    //----------property---------------
    /// <summary>
    /// 矢の軸になる位置を得る。
    /// ここを Bulletインスタンス生成時の座標を渡し、矢の方向等もこの座標を参照する。
    /// </summary>
    public Vector3 BulletFiringPoint {
        get {
            // Returns the midpoint of the two string roots; e.g. left (0,1,0) and right (0,3,0)
            // give (0,2,0). Without both roots it falls back to the weapon root's position.
            if(LeftBowstringLocator!=null && RightBowstringLocator!=null) {
                var pos = (LeftBowstringLocator.position + RightBowstringLocator.position)/2f;
                return pos;
            } else {
                return Weapon.transform.position;
            }
        }
    }
    
    /// <summary>
    /// 左矢付根の座標Transform
    /// </summary>
    public Transform LeftBowstringLocator { get; set; }
    
    /// <summary>
    /// 矢の座標Transform
    /// </summary>
    public Transform MiddleBowstringLocator { get; set;}
    
    /// <summary>
    /// 右矢付根の座標Transform
    /// </summary>
    public Transform RightBowstringLocator { get; set; }
    
    /// <summary>
    /// 矢先の座標Transform
    /// </summary>
    public Transform TopLocator { get; set; }
    
    /// <summary> 武器タイプの取得 </summary>
    public WeaponParameter.TYPE Type { get { return Parameter.GetWeaponType(); } }
    
    /// <summary>
    /// 武器オブジェクトを取得する。
    /// Scale情報もここから取得する。
    /// </summary>
    public GameObject Weapon{ get{return m_Weapon;} }

    /// <summary>
    /// 武器パラメータの取得、設定。
    /// </summary>
    public WeaponParameter Parameter {
        get { return m_Parameter; }
        set { m_Parameter = value;}
    }

    [SerializeField] WeaponParameter m_Parameter;

    private LineRenderer m_SlingEffect;
    private LineRenderer m_SlingEffect2;
    
    

    //----------public-----------------
    public override void Init(CharacterParameter param)
    {
    }

    /// <summary>
    /// 武器を作成する。
    /// </summary>
    public void CreateWeapon(string weaponName, Transform parent) {
        // Finds the prefab by name through the ResourceManager singleton, then takes the same path
        // as the Object overload.
        Object weapon = Singleton<ResourceManager>.I.GetResource(weaponName).Resource;       
        CreateWeapon(weapon, parent);           
    }

    /// <summary>
    /// 武器を作成する。 
    /// </summary>
    public void CreateWeapon(AssetBundle weaponBundle, Transform parent) {                
        CreateWeaponFromPrefab(weaponBundle.mainAsset, parent);               
    }

    /// <summary>
    /// 武器を作成する。 
    /// </summary>
    public void CreateWeapon(Object weapon, Transform parent)
    {
        CreateWeaponFromPrefab(weapon, parent);
    }

    private void CreateWeaponFromPrefab(Object weaponPrefab, Transform weaponParent) {
        // A null prefab leaves the current weapon and locators unchanged.
        if(weaponPrefab==null) return;

        // The old model is destroyed before the reference is replaced, so this component holds one
        // weapon object at a time.
        if(m_Weapon)
            Destroy(m_Weapon);
        m_Weapon = (Instantiate(weaponPrefab) as GameObject);
        
        
        //コピーしてきた武器モデルがAnimatorアタッチされてたら剥奪する。
        Animator am = m_Weapon.GetComponent<Animator>();
        if(am) 
            Destroy(am);

        //矢座標Transform(POS_SLING)を取得する。
        Transform[] childTrs = m_Weapon.GetComponentsInChildren<Transform>();
        // GetComponentsInChildren includes the root itself, and when several children share a name
        // the last one visited wins.
        foreach(Transform tr in childTrs)
        {
            if(tr.name==SLING_CENTER)
            {
                MiddleBowstringLocator = tr;
                // Stored as a local position at creation time, so Update can return the middle
                // locator to it after drawing has moved it.
                _defaultMiddleBowstringLocatorPosition = MiddleBowstringLocator.localPosition;
            }
            else if(tr.name==SLING_RIGHT)
            {
                RightBowstringLocator = tr;
            }
            else if(tr.name==SLING_LEFT)
            {
                LeftBowstringLocator = tr;
            }
            else if(tr.name==TOP_NULL)
            {
                TopLocator = tr;
            }
        }
        
        // The string needs all three points. Each line has two vertices, vertex 0 at a side root
        // and vertex 1 at the centre, and stays inactive until UpdateEffect shows it.
        if(MiddleBowstringLocator && LeftBowstringLocator && RightBowstringLocator) {
            var o1 = new GameObject("Bowstring1");
            o1.transform.parent = m_Weapon.transform;
            o1.transform.localPosition = Vector3.zero;
            
            this.m_SlingEffect = o1.AddComponent<LineRenderer>();
            this.m_SlingEffect.SetVertexCount(2);
            this.m_SlingEffect.SetWidth(0.2f, 0.2f);
            this.m_SlingEffect.gameObject.SetActive(false);
            
            var o2 = new GameObject("Bowstring2");
            o2.transform.parent = m_Weapon.transform;
            o2.transform.localPosition = Vector3.zero;
            
            this.m_SlingEffect2 = o2.AddComponent<LineRenderer>();
            this.m_SlingEffect2.SetVertexCount(2);
            this.m_SlingEffect2.SetWidth(0.2f, 0.2f);
            this.m_SlingEffect2.gameObject.SetActive(false);
            
            var materialName = "Effects/Materials/eff_0000";
            if(!string.IsNullOrEmpty(materialName)) {
                var m = UnityEngine.Resources.Load(materialName) as Material;
                // If the material is not found, both lines keep their default material.
                if(m != null) {
                    this.m_SlingEffect.sharedMaterial = m;
                    this.m_SlingEffect2.sharedMaterial = m;
                }
            }
        }

        // Runs after the lines are built; since the lines are children of the weapon, they follow
        // it to the bone.
        SetParent(weaponParent);
        
        //武器データのシェーダーを名前から再設定する。
        MeshRenderer wepenRenderer = m_Weapon.GetComponentInChildren<MeshRenderer>();
        // Only the first MeshRenderer under the weapon is handled, and its shared materials are
        // changed in place, so every user of those materials sees the new shader.
        if(wepenRenderer!=null && wepenRenderer.sharedMaterials!=null)
        {
            Material[] materials = wepenRenderer.sharedMaterials;
            for(int matIndex=0;matIndex<materials.Length;matIndex++)
            {
                Material mat = materials[matIndex];
                mat.shader = Shader.Find(mat.shader.name);
            }
        }
    }

    /// <summary>
    /// 親Boneを設定する。
    /// </summary>
    public void SetParent(Transform parent) {
        // Does nothing until a weapon has been created.
        if(m_Weapon != null) {
            //親Boneが指定したBoneに入れ替わる。
            m_Weapon.transform.parent = parent;            

            //武器を持たせるボーンの座標に初期化する。
            m_Weapon.transform.ClearLocal();
        }
    }
    
    /// <summary>
    /// Null, the default, hides both string halves in UpdateEffect; a bone shows them stretched to
    /// that bone.
    /// </summary>
    public void SetEffectCenter(Transform center = null) {
        this.m_EffectCenterBone = center;
    }

    void Update() {
        UpdateEffect();

        if(MiddleBowstringLocator) {
            if(IsDrawingBowstring) {
                // The locator follows the hand only when Owner is a Player; for any other owner it
                // stays where it is while drawing.
                var player = this.Owner as Player;
                if(player)
                    MiddleBowstringLocator.position = player.PrimaryHand.position;
            }
            else {
                MiddleBowstringLocator.localPosition = _defaultMiddleBowstringLocatorPosition;
            }
        }
    }

    void UpdateEffect() {
        if(this.m_SlingEffect == null)
            return;
        
        if(LeftBowstringLocator==null || MiddleBowstringLocator==null || RightBowstringLocator==null)
            return;
        
        this.m_SlingEffect.SetPosition(0, LeftBowstringLocator.position);
        this.m_SlingEffect2.SetPosition(0, RightBowstringLocator.position);

        // With no centre bone both halves are hidden, though their end points are still kept at
        // the middle locator.
        if(this.m_EffectCenterBone == null) {
            this.m_SlingEffect2.gameObject.SetActive(false);
            this.m_SlingEffect.gameObject.SetActive(false);
            this.m_SlingEffect.SetPosition(1, MiddleBowstringLocator.position);
            this.m_SlingEffect2.SetPosition(1, MiddleBowstringLocator.position);
        } else {
            this.m_SlingEffect2.gameObject.SetActive(true);
            this.m_SlingEffect.gameObject.SetActive(true);
            this.m_SlingEffect.SetPosition(1, this.m_EffectCenterBone.position);
            this.m_SlingEffect2.SetPosition(1, this.m_EffectCenterBone.position);
        }
    }
}
