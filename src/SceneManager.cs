/*
 * Loads scenes asynchronously, remembers which scene last finished loading and carries a settings
 * model across the load. A UIScene load adds callbacks for the GUI managers to invoke once they
 * initialise; loading any other scene clears them.
 */
using System.Collections;
using UnityEngine;

public class SceneManager : Singleton<SceneManager>
{
    public enum Scene
    {
        Splash,
        UIScene,
        Battle,
    }
    #region public
	public bool  m_LoadedUISceneFromBattle;
	public bool  m_IsCleared;

	public SceneManager.Scene m_CurrentScene = Scene.UIScene;

	public void Load(Scene name, SceneSettingModel model = null)
    {
        Debug.Log("start scene load " + name);
        StartCoroutine(coroutine(name));
		// The model is stored after the coroutine starts but before the asynchronous load
		// finishes, so it is in place when the new scene runs.
		if (model != null)
			m_SceneSettingModel = model;
    }

    #endregion
    #region private
	
	protected override void Initialize() {
	}

    protected void Start()
    {
        DontDestroyOnLoad(gameObject);
        m_CurrentScene = Scene.UIScene;
    }

    private void Update()
    {
    }

    private IEnumerator coroutine(Scene name)
    {
        // Set on every load, whatever the target scene.
        m_LoadedUISceneFromBattle = true;
        if (name == Scene.UIScene)
        {
            // GUIBgManager intialized delay
            OnGUIBgManagerIntialized += () =>
            {
				GUIBgManager.I.FadeOut4Quest();
            };

            // GUIManager intialized delay
            OnGUIManagerIntialized += () =>
            {
                StartCoroutine(OnGUIManagerIntializedImpl());
            };
        }
		else
        {
            // reset flag
            OnGUIBgManagerIntialized = null;
            OnGUIManagerIntialized = null;
        }
        
        AsyncOperation async = Application.LoadLevelAsync(name.ToString());
        yield return async;
        // Updated only after the asynchronous load completes, so code that runs during loading
        // still sees the previous scene.
        m_CurrentScene = name;
    }

	public SceneSettingModel SceneSettingModel { get { return m_SceneSettingModel; } }

	public void ClearSceneSettingModel() {
		m_SceneSettingModel = null;
	}

	public System.Action OnGUIBgManagerIntialized;
	public System.Action OnGUIManagerIntialized;

	private SceneSettingModel m_SceneSettingModel;
  

	IEnumerator OnGUIManagerIntializedImpl() {
		
		// Waits for the end of the frame between the fade and opening the panel.
		Singleton<GUIBgManager>.I.FadeOut4Quest ();
		yield return new WaitForEndOfFrame();
		GUIManager.GetMenu<Menu_Opening>().OpenPanel("None", true);
		yield return new WaitForEndOfFrame ();
		
	}
    #endregion
}
