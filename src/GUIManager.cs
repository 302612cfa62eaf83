/*
 * Keeps a registry of UI menu controllers keyed by name, and static helpers open, close, switch
 * and look them up. Menus are created on demand from serialized MenuGroups or Resources paths.
 * Initialize creates the dictionary, registers the common dialog, builds the URL rules and resets
 * currentOpened; Start then hides every registered menu except InitPanel and may open the default
 * panel. A separate stack holds layered panels: pushing disables every panel below, and LateUpdate
 * re-enables the top one each frame. The class also drives the loading-tips, battle-help and
 * connecting displays and keeps a character resource set in sync.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using System;


/// <summary>
/// Initialize keys mURLSetRules by Page, and OpenURL passes Bg to the background transition.
/// </summary>
[Serializable]
public class URLSet
{
    public string Page;
    public string Bg;
    public List<string> Panels;
}

public class GUIManager : Singleton<GUIManager>
{
    private Camera m_GUICamera = null;
    private Camera m_GUIPerspectiveCamera = null;

    /// <summary>
    /// Prefabs and PrefabNames are parallel arrays read at the same index. A null Prefabs slot is
    /// filled by loading the prefab whose name sits at that index. Name is looked up as a child
    /// transform of GUIManager, and instances from the group are parented there.
    /// </summary>
    [Serializable]
    public class MenuGroup
    {
        [SerializeField] string m_Name;
        [SerializeField] GameObject[] m_Prefabs;
        [SerializeField]
        string[] m_PrefabNames;

        public string Name { get { return m_Name; } }
        public GameObject[] Prefabs { get { return m_Prefabs; } }
        public string[] PrefabNames { get { return m_PrefabNames; } }
    }

    [SerializeField]
    private MenuGroup[] m_MenuPrefabs = null;

    /// <summary>
    /// Indexed by casting either WeaponParameter.TYPE or UI_MOTION_TYPE to int, so both enums share
    /// one array and their values must fall below its length (5 by default).
    /// </summary>
    [SerializeField]
    private RuntimeAnimatorController[] m_MenAnimatorContrioller = new RuntimeAnimatorController[5];
    [SerializeField]
    private RuntimeAnimatorController[] m_WomenAnimatorContrioller = new RuntimeAnimatorController[5];

    /// <summary>
    /// Keys are prefab names for the common dialog and for GetMenu&lt;T&gt;, and caller-given names
    /// for RegisterUIResource. Initialize or the MenuDict getter creates the dictionary on first
    /// use.
    /// </summary>
    private Dictionary<string, EX2D_GUIController> m_MenuDict = null;

    [SerializeField]
    private string m_DefaultPanelName = null;

    /// <summary>
    /// The top of this stack is the panel kept enabled; PushStack disables every entry beneath it.
    /// </summary>
    [SerializeField]
    private Stack<EX2D_GUIController> m_LayerPanels = new Stack<EX2D_GUIController>();

    private Dictionary<string, ResourceHolder> m_CharacterResources = new Dictionary<string, ResourceHolder>();

    public static bool isPause = false;

    [SerializeField]
    List<URLSet> m_URLSetList;
    Dictionary<string, URLSet> mURLSetRules = null;

    /// <summary>
    /// Open sets this, Close clears it to empty, and SwitchMenu reads it to decide what to close
    /// first. Being static, it is shared by every call regardless of instance.
    /// </summary>
    private static string currentOpened = null;
    public EX2D_GUIController InitPanel = null;

    [SerializeField]
    private GameObject      m_EquipScrollView_Prefab = null;

    [SerializeField]
    private ConnectingAnimationController m_SlimeConnectingDisp = null;
    private LoadingTipsWindow _LoadingTipsWindowInstance = null;
    /// <summary>
    /// Searches the scene only while the cache is null. When no window exists, it logs and returns
    /// null, so the search and log repeat on the next access.
    /// </summary>
    private LoadingTipsWindow m_LoadingTipsWindow
    {
        get
        {
            if (_LoadingTipsWindowInstance == null)
            {
                _LoadingTipsWindowInstance = FindObjectOfType<LoadingTipsWindow>();
                if (_LoadingTipsWindowInstance == null)
                {
                    Debug.Log("[GUIManager] LoadingTipsWindow doesn't exist in the scene.");
                    return null;
                }
            }

            return _LoadingTipsWindowInstance;
        }
    }

    private BattleHelpWindow _battleHelpWindowInstance = null;
    private BattleHelpWindow m_BattleHelpWindow
    {
        get
        {
            if (_battleHelpWindowInstance == null)
            {
                _battleHelpWindowInstance = FindObjectOfType<BattleHelpWindow>();
                if (_battleHelpWindowInstance == null)
                {
                    Debug.Log("[GUIManager] BattleHelpWindow doesn't exist in the scene.");
                    return null;
                }
            }

            return _battleHelpWindowInstance;
        }
    }

    [SerializeField]
    GameObject      m_CommonDialogPrefab = null;

    [SerializeField]
    Camera          m_CommonDialogCamera = null;

    /// <summary>
    /// The SceneManager callback is invoked last so listeners see a manager with its dictionary,
    /// dialog and URL rules ready. An object named "GUI" must exist, since its camera is read
    /// without a check.
    /// </summary>
    protected override void Initialize()
    {
        m_GUICamera = GameObject.Find("GUI").camera;
        GameObject pGUIPerspectiveCameraObject = GameObject.Find("GUIPerspectiveCamera");
        if (pGUIPerspectiveCameraObject)
        {
            m_GUIPerspectiveCamera = pGUIPerspectiveCameraObject.camera;
        }
        else
        {
            Debug.LogWarning("GUI perspective camera not found in the current scene.", this);
        }

        if (m_MenuDict == null)
        {
            m_MenuDict = new Dictionary<string, EX2D_GUIController>();
        }

        if (m_CommonDialogPrefab != null)
        {
            GameObject dlgObj = Instantiate(m_CommonDialogPrefab) as GameObject;
            if (dlgObj != null)
            {
                EX2D_GUIController controller = dlgObj.GetComponent<EX2D_GUIController>();
                if (controller != null)
                {
                    dlgObj.transform.parent = transform;
                    controller.GUICamera = m_CommonDialogCamera;
                    // Registered under the prefab name rather than the instance name, which
                    // carries a "(Clone)" suffix, and left disabled until opened.
                    m_MenuDict.Add(m_CommonDialogPrefab.name, controller);
                    controller.ControllerEnabled = false;
                }
            }
        }

        mURLSetRules = new Dictionary<string, URLSet>();

        // m_URLSetList must be non-null, and a duplicate Page makes Dictionary.Add throw, aborting
        // the rest of Initialize.
        for (int i = 0; i < m_URLSetList.Count; i++)
        {
            mURLSetRules.Add(m_URLSetList[i].Page, m_URLSetList[i]);
        }

        currentOpened = string.Empty;

        if( Singleton<SceneManager>.I.OnGUIManagerIntialized != null )
        {
            Singleton<SceneManager>.I.OnGUIManagerIntialized();
        }
    }

    /// <summary>
    /// The new controller is enabled and every controller already stacked is disabled before the
    /// push. Example: stack [A], PushStack(B) leaves A disabled and B enabled on top.
    /// </summary>
    public void PushStack( EX2D_GUIController controller )
    {
        controller.ControllerEnabled = true;

        // stackにいるやつらを全員いったん潰す。
        EX2D_GUIController[] menus = m_LayerPanels.ToArray();
        foreach( EX2D_GUIController menu in menus )
        {
            menu.ControllerEnabled = false;
        }

        m_LayerPanels.Push( controller );
    }

    /// <summary>
    /// An empty stack makes this a no-op. A mismatch is only logged: the passed controller is still
    /// disabled, and whatever is on top is popped. The panel beneath is not re-enabled here;
    /// LateUpdate does that on the next frame. Example: [A, B], PopStack(B) disables B, and A is
    /// enabled at the next LateUpdate.
    /// </summary>
    public void PopStack( EX2D_GUIController controller )
    {
        if ( m_LayerPanels.Count <= 0 )
        {
            return;
        }

        if( !controller.Equals( m_LayerPanels.Peek() ) )
        {
            Debug.LogError( "Pop controller is not equal!!! " + controller.gameObject.name + " " + m_LayerPanels.Peek().gameObject.name );
        }

        controller.ControllerEnabled = false;
        m_LayerPanels.Pop();
    }

    /// <summary>
    /// Unlike PopStack, each popped panel is re-enabled, undoing the disabling done by PushStack.
    /// </summary>
    public void ClearStack()
    {
        while (m_LayerPanels.Count > 0)
        {
            EX2D_GUIController menu = m_LayerPanels.Pop();
            if (menu != null)
            {
                menu.ControllerEnabled = true;
            }
        }
    }

    /// <summary>
    /// Running after every Update, this re-asserts the top panel's enabled state each frame, so a
    /// panel exposed by PopStack becomes active again.
    /// </summary>
    private void LateUpdate()
    {
        // GUIカメラを有効にする最後尾のMenuを有効にする。
        if( 0 < m_LayerPanels.Count )
        {
            EX2D_GUIController controller = m_LayerPanels.Peek();
            if (controller != null)
            {
                controller.ControllerEnabled = true;
            }
        }
    }

    /// <summary>
    /// Runs only in edit mode, so m_GUICamera is available in the editor before Initialize has run.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            return;
        }

        m_GUICamera = GameObject.Find("GUI").camera;
    }

    /// <summary>
    /// Requesting Menu_Movie first creates and registers it, so it is deactivated by the loop below
    /// with the rest. The default panel is opened only when the scene has no SceneSettingModel.
    /// </summary>
    private void Start()
    {
        GetMenu<Menu_Movie>();
        foreach (EX2D_GUIController controller in m_MenuDict.Values)
        {
            if( controller == InitPanel )
            {
                continue;
            }
            controller.gameObject.SetActive( false );
        }

        if (m_MenuDict.ContainsKey(m_DefaultPanelName) && Singleton<SceneManager>.I.SceneSettingModel == null)
        {
            m_MenuDict[m_DefaultPanelName].OpenPanel("None");
        }
    }

    /// <summary>
    /// Every registered controller gets Close with the "None" transition.
    /// </summary>
    public static void CloseAllPanel()
    {
        GUIManager instance = GUIManager.GetInstance();

        foreach (string panel in instance.m_MenuDict.Keys)
        {
            EX2D_GUIController ctrl = instance.m_MenuDict[panel];

            // アニメーションを再生する場合には、panel名ではなく、
            // ボタンに対応したトランジション名を指定する必要がある。
            ctrl.Close("None");   
        }
    }

    /// <summary>
    /// An unknown URL or a null rule is ignored. Otherwise the background transitions to the rule's
    /// Bg, and the callback closes each panel on the layer stack. It iterates a copy, so the loop
    /// is unaffected if closing a panel changes the stack.
    /// </summary>
    public static void OpenURL(string url, int value = 0)
    {
        GUIManager instance = GUIManager.GetInstance();

        if (!instance.mURLSetRules.ContainsKey(url) || instance.mURLSetRules[url] == null) return;

        
        Singleton<GUIBgManager>.I.Transition(null, null,
            () =>
            {
                EX2D_GUIController[] panels = instance.m_LayerPanels.ToArray();
                foreach (EX2D_GUIController panel in panels)
                {
                    panel.ClosePanel("None");
                }
            },
            () =>
            {
            },
            instance.mURLSetRules[url].Bg, false, true
         );
    }

    /// <summary>
    /// An unregistered name returns early, leaving currentOpened unchanged.
    /// </summary>
    public static void Open(string name, string animationName)
    {
        GUIManager instance = GUIManager.GetInstance();
        if (!instance.m_MenuDict.ContainsKey(name))
        {
            return;
        }

        currentOpened = name;

        instance.m_MenuDict[name].Open( animationName);
    }

    //指定クラスをオープン
    public static void Open<T>(string animationName)
    {
        GUIManager instance = GUIManager.GetInstance();

        string menuName = string.Empty;
        foreach (var pair in instance.m_MenuDict)
        {
            if (pair.Value.GetType() == typeof(T))
            {
                menuName = pair.Key;
                currentOpened = menuName;
                pair.Value.Open(animationName);
                break;
            }
        }
    }


    /// <summary>
    /// currentOpened is cleared whether or not name was the current menu.
    /// </summary>
    public static void Close(string name, string animationName)
    {
        GUIManager instance = GUIManager.GetInstance();
        if (!instance.m_MenuDict.ContainsKey(name))
        {
            return;
        }

        currentOpened = string.Empty;

        instance.m_MenuDict[name].Close( animationName);
    }

    /// <summary>
    /// Uses the same exact-type matching as Open&lt;T&gt;. If no registered menu matches, nothing
    /// happens and currentOpened is kept.
    /// </summary>
    public static void Close<T>(string animationName)
    {
        GUIManager instance = GUIManager.GetInstance();

        foreach (var pair in instance.m_MenuDict)
        {
            if (pair.Value.GetType() == typeof(T))
            {
                currentOpened = string.Empty;
                pair.Value.Close(animationName);
                break;
            }
        }
    }

    /// <summary>
    /// メニューの切り替え
    /// </summary>
    /// <param name="toName">トランジションして表示するメニュー</param>
    public static void SwitchMenu(string toName, string animationName)
    {
        GUIManager instance = GUIManager.GetInstance();
        if (!instance.m_MenuDict.ContainsKey(toName))
        {
            return;
        }

        //とりあえず同じメニュー対策
        if (currentOpened.Equals(toName))
        {
            return;
        }

        //先に閉じるメニューがあれば閉じておく
        if (currentOpened != string.Empty)
        {
            Close(currentOpened, "Default");
        }

        Open(toName, animationName);

        return;
    }

    /// <summary>
    /// 対象メニューの取得
    /// </summary>
    /// <param name="menuName">取得するメニューの名前</param>
    /// <returns>EX2D_GUIController</returns>
    public static EX2D_GUIController GetMenu(string menuName)
    {
        GUIManager instance = GUIManager.GetInstance();
        if (!instance.m_MenuDict.ContainsKey(menuName))
        {
            return null;
        }

        return instance.m_MenuDict[menuName];
    }

    /// <summary>パネル取得</summary>
    public static T GetMenu<T>() where T : EX2D_GUIController
    {
        GUIManager pInstance = GUIManager.GetInstance();
        foreach (KeyValuePair<string, EX2D_GUIController> item in pInstance.MenuDict)
        {
            if (item.Value.GetType() == typeof(T))
            {
                return item.Value as T;
            }
        }

        for (int i = 0; i < pInstance.m_MenuPrefabs.Length; i++)
        {
            if (pInstance.m_MenuPrefabs[i] == null)
            {
                continue;
            }

            MenuGroup pGroup = pInstance.m_MenuPrefabs[i];
            // If no child has the group's name this is null, and the instances are parented at the
            // scene root.
            Transform pParent = pInstance.transform.FindChild(pGroup.Name);

            for (int j = 0; j < pGroup.Prefabs.Length; j++)
            {
                GameObject pPrefab = pGroup.Prefabs[j];
                if (pPrefab == null)
                {
                    // Example: GetMenu<Menu_Footer>() with a null slot named "Menu_Footer" loads
                    // "Prefabs/UI/Menu/Menu_Footer", then falls back to
                    // "Prefabs/UI/InGame/Menu_Footer". PrefabNames must be at least as long as
                    // Prefabs.
                    if (string.IsNullOrEmpty(pGroup.PrefabNames[j]) == false && pGroup.PrefabNames[j].Equals(typeof(T).ToString()))
                    {
                        GameObject pLoadPrefab = Resources.Load("Prefabs/UI/Menu/" + pGroup.PrefabNames[j]) as GameObject;

                        // ロードに失敗したらinGameのディレクトリもチェックする
                        if( pLoadPrefab == null )
                        {
                            pLoadPrefab = Resources.Load("Prefabs/UI/InGame/" + pGroup.PrefabNames[j]) as GameObject;
                        }

                        if (pLoadPrefab != null)
                        {
                            pPrefab = pLoadPrefab;
                            // Writing the loaded prefab back into the group lets later calls skip
                            // Resources.Load.
                            pGroup.Prefabs[j] = pLoadPrefab;
                        }
                        else
                        {
                            Debug.LogError("Load error.[Name:" + pGroup.PrefabNames[j] + "] -> [Type:" + typeof(T).ToString() + "]");
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }

                // Prefabs whose component is not T, including prefabs already loaded for other
                // types, are skipped here.
                if (pGroup.Prefabs[j].GetComponent<T>() == null)
                {
                    continue;
                }

                // The key comes from the prefab rather than the instance, so it carries no
                // "(Clone)" suffix.
                string name = pPrefab.name;
                GameObject pMenuObject = Instantiate(pPrefab) as GameObject;
                if (pMenuObject == null)
                {
                    continue;
                }

                // Deactivated before parenting, so the new menu stays hidden until it is opened.
                pMenuObject.SetActive(false);
                pMenuObject.transform.parent = pParent;

                EX2D_GUIController pMenu = pMenuObject.GetComponent<EX2D_GUIController>();
                if (name != string.Empty && pMenu != null)
                {
                    pMenu.GUICamera = pInstance.m_GUICamera;
                    pInstance.m_MenuDict.Add(name, pMenu);
                    pMenu.ControllerEnabled = false;
                    return pMenu as T;
                }
            }
        }

        return null;
    }

    //ダイアログリソースの登録
    static public void RegisterUIResource(string name, string path)
    {
        GUIManager instance = GUIManager.GetInstance();

        if (!instance.m_MenuDict.ContainsKey(name))
        {
            try
            {
                GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(path));
                // The position and rotation are zeroed while the object has no parent, which sets
                // its world pose. Assigning the parent afterwards keeps that world pose rather
                // than the local one.
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.parent = instance.gameObject.transform;
                // Only the root object is moved to the GUI layer; children keep their own layers.
                obj.layer = LayerMask.NameToLayer("GUI");

                //nameが省略されるケース
                obj.name = obj.name.Replace("(Clone)", string.Empty);

                obj.SetActive(false);

                EX2D_GUIController EX2D_GUIController = obj.GetComponent<EX2D_GUIController>();
                if (EX2D_GUIController != null)
                {
                    EX2D_GUIController.GUICamera = instance.GUICamera;
                    EX2D_GUIController.ControllerEnabled = false;
                    instance.m_MenuDict.Add(name, EX2D_GUIController);
                }
            }
            catch (Exception ex)
            {
                Debug.Log("UI Load Failed : " + ex.Message);
            }
        }
    }


    //ダイアログリソースの破棄
    static public void UnRegisterUIResource(string name)
    {
        GUIManager instance = GUIManager.GetInstance();

        if (instance.m_MenuDict.ContainsKey(name))
        {
            EX2D_GUIController controller = instance.m_MenuDict[name];
            GameObject.Destroy(controller.gameObject);
            controller = null;

            instance.m_MenuDict.Remove(name);
        }
    }

    /// <summary>
    /// Goes through GetMenu&lt;T&gt;, so this may create the footer on first use.
    /// </summary>
    public static void SetFooterKey(string key)
    {
        Menu_Footer menu_footer = GetMenu<Menu_Footer>();
        if (menu_footer != null)
        {
            menu_footer.TipsKey = key;
        }
    }

    /// <summary>
    /// フッターの開放
    /// </summary>
    public static void OpenFooter(EX2D_GUIController owner, Action back = null, Action home = null)
    {
        OpenFooter(owner, LayerMaskDef.GUI, back, home);
    }

    /// <summary>
    /// フッターの開放
    /// </summary>
    public static void OpenFooter(EX2D_GUIController owner, LayerMaskDef forceLayer, Action back = null, Action home = null)
    {
        Menu_Footer menu_footer = GetMenu<Menu_Footer>();

        if (menu_footer != null)
        {
            menu_footer.ControllerEnabled = false;
            menu_footer.gameObject.SetLayer(forceLayer);

            menu_footer.SetButtonShow(Menu_Footer.BUTTON.BACK, back != null ? true : false);
            menu_footer.SetButtonShow(Menu_Footer.BUTTON.HOME, home != null ? true : false);

            System.Action<EX2D_Button> backAction = (back_button) =>
                                                    {
                                                        if(back != null)
                                                        {
                                                            back();
                                                        }
                                                    };


            menu_footer.SetOwner( owner );
            menu_footer.AddButtonEvent(Menu_Footer.BUTTON.BACK, backAction);

            System.Action<EX2D_Button> homeAction = (home_button) =>
                                                    {
                                                        if (home != null)
                                                        {
                                                            home();
                                                        }
                                                    };

            menu_footer.AddButtonEvent(Menu_Footer.BUTTON.HOME, homeAction);
            menu_footer.Open();
        }
    }

    // scrollviewとかだとownerの設定が面倒だから
    public static void OpenFooterForLayer(Action<EX2D_Button> back = null, Action<EX2D_Button> home = null)
    {
        Menu_Footer menu_footer = GetMenu("Menu_Footer") as Menu_Footer;
        if (menu_footer != null)
        {
            menu_footer.SetButtonShow(Menu_Footer.BUTTON.BACK, back != null ? true : false);
            menu_footer.SetButtonShow(Menu_Footer.BUTTON.HOME, home != null ? true : false);
            menu_footer.AddButtonEvent(Menu_Footer.BUTTON.BACK, back);
            menu_footer.AddButtonEvent(Menu_Footer.BUTTON.HOME, home);
            menu_footer.Open();
        }
    }

    /// <summary>
    /// フッターのクローズ
    /// </summary>
    public static void CloseFooter()
    {
        Menu_Footer menu_footer = GetMenu("Menu_Footer") as Menu_Footer;
        if (menu_footer != null)
        {
            menu_footer.Close();
        }
    }


    public Equip_ScrollView CreateEquipScrollView( Transform parent, EX2D_ScrollView_Parameter param = null )
    {
        return CreateEquipScrollView( parent, param, Vector3.zero );
    }

    /// <summary>
    /// The new view is parented and its local transform reset before Z is set to -1. A null param
    /// is replaced by a default EX2D_ScrollView_Parameter. Returns null only if Instantiate yields
    /// no GameObject.
    /// </summary>
    public Equip_ScrollView CreateEquipScrollView( Transform parent, EX2D_ScrollView_Parameter param, Vector3 offset )
    {
        GameObject pEquipScrollView = (GameObject)Instantiate( m_EquipScrollView_Prefab );
        if( pEquipScrollView != null )
        {
            Equip_ScrollView pScrollView = pEquipScrollView.GetComponent<Equip_ScrollView>();

            Transform pTransform = pEquipScrollView.transform;
            pTransform.parent = parent;
            pTransform.ClearLocal();
            pTransform.SetZ( -1f );

            pScrollView.SetOffset( offset );

            if( param == null )
            {
                param = new EX2D_ScrollView_Parameter();
            }

            pScrollView.scrollView.Helper.SetParam( param );            

            return pScrollView;
        }

        return null;
    }

    /// <summary>
    /// 演出の生成器を取得する。GUIManagerのオブジェクトに無ければ付け足す。
    /// </summary>
    public static T GetSpawner<T>() where T : Component
    {
        GUIManager pInstance = GUIManager.GetInstance();
        T spawner = pInstance.GetComponent<T>();
        if (spawner == null)
        {
            spawner = pInstance.gameObject.AddComponent<T>();
        }
        return spawner;
    }

    /// <summary>
    /// The enum value is used directly as an array index, so a value outside the array throws
    /// IndexOutOfRangeException.
    /// </summary>
    public RuntimeAnimatorController GetUIMotion(WeaponParameter.TYPE type, bool isMan)
    {
        if (isMan)
            return m_MenAnimatorContrioller[(int)type];

        return m_WomenAnimatorContrioller[(int)type];
    }

    public RuntimeAnimatorController GetUIMotion(UI_MOTION_TYPE motionType, bool isMan)
    {
        if (isMan)
            return m_MenAnimatorContrioller[(int)motionType];

        return m_WomenAnimatorContrioller[(int)motionType];
    }

    public Camera GUICamera
    {
        get
        {
            return m_GUICamera;
        }
    }

    public Camera GUIPerspectiveCamera
    {
        get
        {
            return m_GUIPerspectiveCamera;
        }
    }

    /// <summary>接続中のディスプレイを表示</summary>
    public void DispConnecting(bool show = true, bool withBgMaskCollider=false, LayerMaskDef colliderLayer = LayerMaskDef.Default)
    {
        if (m_SlimeConnectingDisp == null)
        {
            return;
        }

        if (show == true)
        {
            m_SlimeConnectingDisp.EnableBgMaskCollider(withBgMaskCollider, colliderLayer);
            m_SlimeConnectingDisp.Play(GUICamera);
        }
        else
        {
            m_SlimeConnectingDisp.EnableBgMaskCollider(false, LayerMaskDef.GUIOverClip);
            m_SlimeConnectingDisp.Stop();
        }
    }

    /// <summary>ロード中のTIPSウィンドウの表示</summary>
    public void DispLoadingTips(bool show, string tipsKey = null)
    {
        if (m_LoadingTipsWindow == null)
        {
            return;
        }

        if (show)
        {
            if (string.IsNullOrEmpty(tipsKey))
            {
                return;
            }

            var faceType = (UICharaFace.FACE_TYPE)Singleton<LocalCacheManager>.I.FaceId;
            if (faceType == UICharaFace.FACE_TYPE.NONE)
            {
                faceType = (UICharaFace.FACE_TYPE)Singleton<UserSettings>.I.AdviceCharacterFaceID;
            }

            m_LoadingTipsWindow.Show(tipsKey, faceType);
        }
        else
        {
            m_LoadingTipsWindow.Hide();
        }
    }

    /// <summary>
    /// Showing with a negative questId (the default -1) does nothing. Hiding clears the text before
    /// hiding the window.
    /// </summary>
    public void DispBattleHelp(bool show, 
        UICharaFace.FACE_TYPE faceType = UICharaFace.FACE_TYPE.BORIS_NORMAL, 
        int questId = -1, 
        string helpImagePath = "", 
        Action onImageLoadFailed = null,
        bool withSpeechText = true
        )
    {
        if (m_BattleHelpWindow == null)
        {
            return;
        }


        if (show)
        {
            if (questId < 0)
            {
                return;
            }

            m_BattleHelpWindow.Open(faceType, questId, helpImagePath, withSpeechText, onImageLoadFailed);
        }
        else
        {
            m_BattleHelpWindow.ClearText();
            m_BattleHelpWindow.Hide();
        }
    }

    public BattleHelpWindow BattleHelpWindow
    {
        get
        {
            return m_BattleHelpWindow;
        }
    }

    /// <summary>
    /// Creates the dictionary on first access, so callers may use it before Initialize has run.
    /// </summary>
    public Dictionary<string, EX2D_GUIController> MenuDict
    {
        get
        {
            if (m_MenuDict == null)
            {
                m_MenuDict = new Dictionary<string, EX2D_GUIController>();
            }

            return m_MenuDict;
        }
    }

    /// <summary>
    /// Keys missing from resources are removed, and new keys are added. Keys in both keep their
    /// existing value. Example: current {a:1, b:2} with incoming {b:3, c:4} gives {b:2, c:4}.
    /// Removals are gathered first because removing from a dictionary while enumerating it throws.
    /// </summary>
    public void UpdateCharacterResources(Dictionary<string, ResourceHolder> resources)
    {
        List<string> removeKeys = new List<string>();

        List<string> resourceKeys = resources.Keys.ToList();
        foreach (var key in m_CharacterResources.Keys)
        {
            if (resourceKeys.IndexOf(key) < 0)
            {
                removeKeys.Add(key);
            }
        }

        foreach (var key in removeKeys)
        {
            m_CharacterResources.Remove(key);
        }

        foreach (var resource in resources)
        {
            if (!m_CharacterResources.ContainsKey(resource.Key))
            {
                m_CharacterResources.Add(resource.Key, resource.Value);
            }
        }
    }
}
