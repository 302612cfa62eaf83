/*
 * Spawns a copy of a prefab as a child of this object, with zero local position, identity rotation
 * and unit scale, and runs in the editor too because of ExecuteInEditMode. The source is a
 * Resources path when one is set, otherwise the assigned prefab. OnEnable calls Init when no
 * instance exists, and GetInstance<T> calls it lazily as well. Init first deletes any scene object
 * with the placeholders name. It then optionally copies this layer, applies the assigned name and
 * header, passes the header on to nested locators and calls OnInstanceCreated, the hook for
 * subclasses.
 */
using UnityEngine;

[ExecuteInEditMode()]
[System.Serializable]
public class PrefabLocator : MonoBehaviour
{
    // ================================================================================
    // constant members
    // --------------------------------------------------------------------------------
    private const string placeholdersName = "PrafabLocator Placeholders (This will be deleted automatically)";


    // ================================================================================
    // class member 
    // --------------------------------------------------------------------------------

    public static GameObject holder;


    // ================================================================================
    // member
    // --------------------------------------------------------------------------------

    [SerializeField]
    private GameObject prefab;

    [SerializeField]
    private string resourcesPath;

    /// <summary>
    /// Holds one component. Its type is compared exactly with T, so asking for another type,
    /// including a base type, fetches it again.
    /// </summary>
    private object __componentCache;

    private GameObject __instance;


    // ================================================================================
    // property 
    // --------------------------------------------------------------------------------

    [SerializeField]
    private bool useLocatorLayer;

    [SerializeField]
    private string m_AssignName = string.Empty;

    [SerializeField]
    private string m_AssignNameHeader = string.Empty;

    // ================================================================================
    // finction 
    // --------------------------------------------------------------------------------

    public T GetInstance<T>() where T : UnityEngine.Component
    {
        if (instance == null)
        {
            Init();
            // Init leaves the instance null when no source is set or the Resources load fails, and
            // null is returned.
            if (instance == null)
            {
                return null;
            }
        }

        if (__componentCache == null || __componentCache.GetType() != typeof(T))
        {
            __componentCache = instance.GetComponent<T>();
        }

        return __componentCache as T;
    }

    protected GameObject instance
    {
        get {
            return __instance;
        }
        // Clearing the instance also clears the cache, so a component of a destroyed instance is
        // never returned.
        set {
            __instance = value;
            if (__instance == null)
            {
                __componentCache = null;
            }
        }
    }

    protected string AssignNameHeader
    {
        set
        {
            m_AssignNameHeader = value;

            // The header is prepended only if the name does not already start with it. Header "A_"
            // turns "Enemy" into "A_Enemy", and setting it again leaves "A_Enemy" unchanged.
            if (instance != null &&
                !string.IsNullOrEmpty(value) &&
                instance.name.IndexOf(value) != 0)
            {
                instance.name = value + instance.name;
            }
        }
    }

    void Awake()
    {
    }

    void OnEnable()
    {
        // load self when created
        if (instance == null)
        {
            Init();
        }
    }

    void Init()
    {
        DestroyPlaceholdersInScene();

        var source = GetObjectSource();
        if (source == null) {
            return;
        }

        if (instance != null)
        {
            // The old copy is destroyed first so that only one instance stays under this locator.
            DestroyImmediate(instance);
        }

        instance = Instantiate(source) as GameObject;
        instance.transform.parent = this.transform;
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localRotation = Quaternion.identity;
        instance.transform.localScale = Vector3.one;

        if (useLocatorLayer)
        {
            instance.SetLayer(gameObject.layer);
        }

        if (!string.IsNullOrEmpty(m_AssignName)){
            instance.name = m_AssignName;
        }

        // The header goes in front of the assigned name, so name "Boss" with header "S1_" gives
        // "S1_Boss". Nested locators in the new copy then receive the same header through the
        // setter.
        if( !string.IsNullOrEmpty( m_AssignNameHeader ) ){
            instance.name = m_AssignNameHeader + instance.name;
			
			var findPrefabLocators = instance.GetComponentsInChildren<PrefabLocator>();
			foreach (var prefabLocator in findPrefabLocators)
			{
				prefabLocator.AssignNameHeader = m_AssignNameHeader;
			}
        }

        OnInstanceCreated();
    }

    void DestroyInstance()
    {
        // In play mode this returns at once, so it removes objects only in the editor. The static
        // holder is removed once it has no children.
        if (Application.isPlaying) {
            return;
        }

        if (instance != null)
        {
            DestroyImmediate(instance);
            instance = null;
        }
        
        if (holder != null && holder.transform.childCount == 0)
        {
            DestroyImmediate(holder);
            holder = null;
        }
    }
    
    void DestroyPlaceholdersInScene()
    {
        var placeholders = GameObject.Find(placeholdersName);
        if (placeholders != null)
        {
            DestroyImmediate(placeholders);
        }
    }

    GameObject GetObjectSource()
    {
        // When both are set, the Resources path wins. A failed load logs an error and returns
        // null.
        if (prefab == null && string.IsNullOrEmpty(resourcesPath)) {
            return null;
        }

        GameObject source = null;
        if (string.IsNullOrEmpty(resourcesPath))
        {
            source = prefab;
        }
        else
        {
            source = Resources.Load(resourcesPath) as GameObject;
            if (source == null)
            {
                Debug.LogError("[PrefabLocator] Can't find in Resources folders : " + resourcesPath);
                return null;
            }
        }

        return source;
    }

    protected virtual void OnInstanceCreated()
    {
        
    }

    protected virtual void OnDrawGizmosImpl( ) {

    }

    public bool loadFromResources
    {
        get
        {
            return !string.IsNullOrEmpty(resourcesPath);
        }
    }

    public void ForceUnloadPrefab()
    {
        if (prefab == null)
        {
            return;
        }
        // Passing true allows DestroyImmediate to destroy the referenced prefab asset itself, not
        // a spawned copy.
        DestroyImmediate(prefab, true);
    }
}
