/*
 * Chooses the app language, using the inspector override if one is set and otherwise the device
 * language. On initialization it loads the matching exAtlas and material textures. Japanese gets
 * the Japanese atlas and textures; every other language, including Chinese and Korean, gets the
 * English ones. GameString calls GetSystemLanguage to pick its message files.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LocalizationManager : Singleton<LocalizationManager>
{	
	/// <summary>
	/// Resources paths: the UIScene atlas and the atlas for any other scene, each in a Japanese and
	/// an English form.
	/// </summary>
	static readonly string UISCENE_ATLAS = "Localize";
	static readonly string INGAME_ATLAS = "Ingame";

	static readonly string UISCENE_ATLAS_EN = "Localize_en";
	static readonly string INGAME_ATLAS_EN = "Ingame_en";

    [SerializeField]
    exAtlas m_LocalizeAtlas;
    [SerializeField]
    exAtlas m_LocalizeAtlasEn;


    [SerializeField]
    private List<string> m_TextureNameSuffixList;

    public List<string> TextureNameSuffixList{ get{ return m_TextureNameSuffixList;}}

	[SerializeField]
	Material[] m_MaterialsJp;
	[SerializeField]
	Material[] m_MaterialsEn;
	[SerializeField]
	Material[] m_MaterialsKr;
	[SerializeField]
	Material[] m_MaterialsCh;

    /// <summary>
    /// MAX_NUM means no override; any other value replaces the device language.
    /// </summary>
    [SerializeField]
    Language m_LanguageOverride = Language.MAX_NUM;
		
    protected override void Initialize()
    {
        // If an atlas is already assigned, for example in the inspector, no loading or unloading
        // happens.
        if (m_LocalizeAtlas != null) return;

        Language current_language = GetSystemLanguage();

        switch (current_language)
        {
            case Language.JA:
                // Only the scene named exactly "UIScene" gets the UI atlas; any other loaded scene
                // gets the in-game one.
                if (Application.loadedLevelName == "UIScene")
                {
                    m_LocalizeAtlas = (exAtlas)Resources.Load(UISCENE_ATLAS, typeof(exAtlas));
                }
                else
                {
                    m_LocalizeAtlas = (exAtlas)Resources.Load(INGAME_ATLAS, typeof(exAtlas));
                }

                LoadTexture(m_MaterialsJp);
                UnloadTexture(m_MaterialsEn);
                break;

            default:
                if (Application.loadedLevelName == "UIScene")
                {
                    m_LocalizeAtlas = (exAtlas)Resources.Load(UISCENE_ATLAS_EN, typeof(exAtlas));
                }
                else
                {
                    m_LocalizeAtlas = (exAtlas)Resources.Load(INGAME_ATLAS_EN, typeof(exAtlas));
                }

                LoadTexture(m_MaterialsEn);
                UnloadTexture(m_MaterialsJp);
                break;
        }

        // A null level name makes UnloadMaterial clear every entry in both arrays, so this
        // component no longer holds those materials before unused assets are released.
        UnloadMaterial(null, m_MaterialsJp);
        UnloadMaterial(null, m_MaterialsEn);

        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public exAtlas GetLocalizedAtlas()
    {
        return m_LocalizeAtlas;
    }



	/// <summary>
	/// Device languages other than Japanese, Chinese and Korean map to EN.
	/// </summary>
	public Language GetSystemLanguage()
	{
        if (m_LanguageOverride != Language.MAX_NUM)
        {
            return m_LanguageOverride;
        }

		switch( Application.systemLanguage)
		{
			case SystemLanguage.Japanese:
				return Language.JA;
			
			case SystemLanguage.Chinese:
				return Language.CH;
			
			case SystemLanguage.Korean:
				return Language.KR;
			
			default:
				return Language.EN;
		}
	}
	
	public void LoadTexture(Material[] materials)
	{
		foreach(Material mat in materials)
		{
			// Each texture is loaded from Resources under the material's own name and set as
			// _MainTex.
			Texture tex = Resources.Load(mat.name, typeof(Texture2D)) as Texture2D;
			mat.SetTexture("_MainTex", tex);
		}
	}
	
	public void UnloadTexture(Material[] materials)
	{
		foreach(Material mat in materials)
		{
			if( mat.mainTexture == null) continue;
			
			Resources.UnloadAsset(mat.mainTexture);
			mat.mainTexture = null;
		}
		materials = null;
	}
	
	/// <summary>
	/// For "UIScene", keeps entries whose name contains "Localize"; for "Battle", keeps those
	/// containing "InGame"; nulls the rest in place. The match is case-sensitive. Any other level
	/// name clears the whole array.
	/// </summary>
	public void UnloadMaterial(string levelName,Material[] materials)
	{
		for(int i = 0; i < materials.Length; i++)
		{
			if(levelName == "UIScene")
			{
				if(materials[i].name.IndexOf("Localize") < 0)
				{
					materials[i] = null;
				}
			}
			else if(levelName == "Battle")
			{
				if(materials[i].name.IndexOf("InGame") < 0)
				{
					materials[i] = null;
				}
			}
			else
			{
				materials[i] = null;
			}
		}
	}
}
