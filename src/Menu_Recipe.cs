/*
 * A recipe menu that builds its scroll view in Awake from a prefab and a static layout, then
 * fetches "/recipe/list". A successful response is stored and pushed to the local cache, and the
 * piece textures are prefetched. Once loading completes, the face panel is hidden, the title is
 * raised and the footer opened, and the recipes are fed into the scroll view. Escape and load
 * failure both move to the equipment menu; after a failure the transition starts from black.
 */
using UnityEngine;

public class Menu_Recipe : EX2D_GUIController
{
	/// <summary>
	/// Shared static layout handed to the scroll view helper in Awake; changing it affects every
	/// Menu_Recipe instance.
	/// </summary>
	public static EX2D_ScrollView_Parameter RecipeItem_DefaultParam = new EX2D_ScrollView_Parameter(
		width:              145,
		height:             90,
		margin_width:       128,
		margin_height:      66,
		head_margin:        40,
		tail_margin:        10,
		line:               4,
		ofsx:               -1,
		ofsy:               -40,
		ofsz:               0
	);

	public EX2D_ScrollView ScrollView;
	
	private RecipeModels             m_Recipes;
	private Recipe_ScrollView        m_ScrollViewInstance;

	[SerializeField] private GameObject  m_ScrollViewPrefab;
	[SerializeField] private GameObject  m_RecipeScrollView_Prefab;

	void Awake()
	{
		//  Instantiate and set the parameters of the "ScrollViewContent"
		m_ScrollViewInstance = CreateRecipeScrollView(transform, RecipeItem_DefaultParam);
	}

	private void ReqTexture(string textureName)
	{
		// Names already in the image cache are skipped; a successful load needs no handling here,
		// so only errors are logged.
		if (HTTPRequest2.I.isImageCache(textureName) == true) return;
		HTTPRequest2.I.LoadImage(textureName,
			null,
			(www) =>
			{
				Debug.Log("LoadImage() encountered error : " + www.error);
			}
		);
	}

	protected override void LoadAPIData()
	{
		// APIでデータ準備
		m_ConnectCount++;

		// m_ConnectCount rises once per request, but m_LoadSuccessCount only when the response has
		// no error; errors go to LoadingErrorOccured instead.
		HTTPRequest2.I.RequestAPI<RecipeModels>("/recipe/list", 
			(items) =>
			{
				if (items.IsError() == false)
				{
					// 成功処理
					m_Recipes = items;

					LocalCacheManager.I.Recipes.Update(m_Recipes);

					// Two texture requests per recipe, so 3 recipes start up to 6 loads, fewer
					// when cached.
					for (int i=0 ; i<m_Recipes.recipes.Count ; i++)
					{
						ReqTexture(m_Recipes.recipes[i].pieceTexture);
						ReqTexture(m_Recipes.recipes[i].pieceSideTexture);
					}

					m_LoadSuccessCount++;
				}
				else
				{
					LoadingErrorOccured(items);
				}
			}
		);
	}

	protected override bool OnLoadDataFailed()
	{
		GoEquipment(true);
		return true;
	}

	protected override void OnLoadedData()
	{
		// 顔消す
		GUIManager.GetMenu<Menu_Face>().Close(animationName:"None");
		
		GUIManager.GetMenu<Menu_Title>().SetPositionUpper();
		
		GUIManager.OpenFooter(this, OnEscape,
			delegate
			{
				ShowHome();
			}
		);
		GUIManager.SetFooterKey("Recipe");
		
		// The instance is null when prefab instantiation returned null.
		if (m_ScrollViewInstance != null)
		{
			m_ScrollViewInstance.Open(this, true, true, true);
			m_ScrollViewInstance.LoadRecipe(m_Recipes);
		}
	}

	private Recipe_ScrollView CreateRecipeScrollView(UnityEngine.Transform parent, EX2D_ScrollView_Parameter param)
	{
		UnityEngine.GameObject obj = UnityEngine.GameObject.Instantiate(m_RecipeScrollView_Prefab) as UnityEngine.GameObject;
		if(obj != null)
		{
			// Recipe_ScrollView
			Recipe_ScrollView ret = obj.GetComponent<Recipe_ScrollView>();

			// Transform
			UnityEngine.Transform t = obj.transform;
			// Parents the instance under the menu, then resets its local transform before setting
			// Z, so prefab offsets do not carry over.
			t.parent = parent;
			t.ClearLocal();
			t.SetZ(-1);

			ret.SetOffset(Vector3.zero);
			ret.Helper.SetParam(param);

			return ret;
		}
		return null;
	}

	public override void Close(string animationName)
	{

		if(m_ScrollViewInstance != null)
		{
			// Closes the scroll view with recycling, then calls _ClosePanel rather than
			// base.Close.
			m_ScrollViewInstance.Close(recycle:true);
		}
		
		_ClosePanel();
	}

	public override void OnEscape()
	{
		GoEquipment();
	}

	public override void OnOpened()
	{
		base.OnOpened();

		// Sizes the views and clipper once the panel is open; orientation changes resize again.
		m_ScrollViewInstance.ResizeViews();
		m_ScrollViewInstance.UpdateClipper();

	}

	public override void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		m_ScrollViewInstance.ResizeViews();
		base.OnOrientationChanged(orientation);
	}

	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		// Move same as scrolling
		m_ScrollViewInstance.Helper.ScrollView.Scroll(inputPosition, deltaPosition);

		// Every drag is forwarded to the scroll view and reported as handled.
		return true;
	}

	private void GoEquipment(bool startFromBlack = false)
	{
		// The completion callback lowers the title and shows the face again, reversing what
		// OnLoadedData did.
		GUIBgManager.I.Transition(this, 
			GUIManager.GetMenu<Menu_Equipment>(), 
			(startFromBlack) ? 1 : 0, () =>
		{
			// タイトル、中段
			GUIManager.GetMenu<Menu_Title>().SetPositionLower();
			// 顔出す
			GUIManager.GetMenu<Menu_Face>().OpenPanel(animation:"None");

		}, null, "bg_party", false, true);
	}
}
