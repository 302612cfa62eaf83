/*
 * Keeps session-wide settings and one LocalCache per user API path on an object that survives
 * scene loads. Each cache fetches from its path on first get. ClearCache maps a name to its cache
 * and empties it, and ClearAllCaches passes every known name.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalCacheManager : Singleton<LocalCacheManager>
{
	Language m_Language = Language.EN;
    public Language Language { get{return m_Language;} set{m_Language = value;} }

    Locale m_Locale = Locale.EN;
    public Locale Locale { get { return m_Locale; } set { m_Locale = value; } }

    int m_TutorialFlag = 0;
    public int TutorialFlag { get { return m_TutorialFlag; } set { m_TutorialFlag = value; } }

    /// <summary>
    /// Starts at -1 and holds whatever a caller assigns.
    /// </summary>
    int m_FaceId = -1;
    public int FaceId { get { return m_FaceId; } set { m_FaceId = value; } }

    ServerDateModel m_ServerDate;
	public ServerDateModel ServerDate { get{return m_ServerDate;} set{m_ServerDate = value;} }

	/// <summary>
	/// Each cache is built with its own API path, and nothing is requested until its get is called.
	/// </summary>
	LocalCache<UserMyModel> m_My = new LocalCache<UserMyModel>("/user/my");
	public LocalCache<UserMyModel> My { get{return m_My;} }

	LocalCache<UserMyExtModel> m_MyExt = new LocalCache<UserMyExtModel>("/user/myext");
	public LocalCache<UserMyExtModel> MyExt { get{return m_MyExt;} }

	LocalCache<CharaModels> m_UserChara = new LocalCache<CharaModels>("/chara/list");
	public LocalCache<CharaModels> UserChara { get{return m_UserChara;} }

	LocalCache<EquipmentsModel> m_Equipments = new LocalCache<EquipmentsModel>("/equipment/list");
	public LocalCache<EquipmentsModel> Equipments { get{return m_Equipments;} }

	LocalCache<ItemModels> m_Items = new LocalCache<ItemModels>("/item/list");
	public LocalCache<ItemModels> Items { get{return m_Items;} }
	
	LocalCache<RecipeModels> m_Recipes = new LocalCache<RecipeModels>("/recipe/list");
	public LocalCache<RecipeModels> Recipes { get{return m_Recipes;} }

    LocalCache<UserSettingModel> m_UserSettings = new LocalCache<UserSettingModel>("/usersetting/my");
	public LocalCache<UserSettingModel> UserSettings { get { return m_UserSettings; } }

	LocalCache<UserHomeModel> m_UserHome = new LocalCache<UserHomeModel>("/user/home");
	public LocalCache<UserHomeModel> UserHome { get{return m_UserHome;} }

    LocalCache<TipsListModel> m_TipsModel = new LocalCache<TipsListModel>("/user/tips");
	public LocalCache<TipsListModel> Tips { get{return m_TipsModel;} }

	protected override void Initialize()
	{
		// Keeps this object, and so every cached model, alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}

	public void ClearAllCaches()
	{
		// These names must match the ClearCache case labels exactly. A cache that is missing from
		// this list is not cleared here.
		List<string> modelList = new List<string>{"My", "MyExt", "UserChara", "Equipments", "Items", "Recipes", "UserSettings", "UserHome", "Tips"};
		modelList.ForEach((model) =>{
			ClearCache(model);
		});
	}

	public void ClearCache(string modelName)
	{
		Debug.Log("[LocalCacheManager] ClearCache : " + modelName );
		// An unknown name matches no case, so it is only logged and nothing is cleared.
		switch(modelName)
		{
			case "My":
				if( My != null) My.Clear();
				break;
			case "MyExt":
				if( MyExt != null) MyExt.Clear();
				break;
			case "UserChara":
				if( UserChara != null) UserChara.Clear();
				break;
			case "Equipments":
				if( Equipments != null) Equipments.Clear();
				break;
			case "Items":
				if( Items != null) Items.Clear();
				break;
			case "Recipes":
				if( Recipes != null) Recipes.Clear();
				break;
			case "UserSettings":
                if (UserSettings != null) UserSettings.Clear();
				break;
			case "UserHome":
				if( UserHome != null) UserHome.Clear();
				break;
			case "Tips":
				if( Tips != null) Tips.Clear();
				break;
		}
	}
}
