/*
 * Home-screen model view. Awake places a map-home instance under its locator. Data loading
 * refreshes the lightmap and shows the leader character, and closing hides it again. Horizontal
 * drags rotate the leader around the vertical axis, except during a Menu_Home tutorial step or
 * while the login bonus is not at rest.
 */
using UnityEngine;


public class Menu_Model : EX2D_GUIController
{
	public GameObject MapHomePrefab;
	public GameObject MapHomeLocator;

	public GameObject LeaderCharaLocator;
	
	public LightMapController LightMap;

	private GameObject m_MapHomeInstance;
	

	public GameObject MapHomeLightPrefab;
	private GameObject m_MapHomeLightInstance;

	public GameObject MapPBoxPrefab;
	private GameObject m_MapPBoxInstance;
	
	protected void Awake ()
	{
		// Resets local position and scale after reparenting, so the prefab sits exactly on the
		// locator.
		m_MapHomeInstance = Instantiate(MapHomePrefab) as GameObject;
		m_MapHomeInstance.transform.parent = MapHomeLocator.transform;
		m_MapHomeInstance.transform.localPosition = Vector3.zero;
		m_MapHomeInstance.transform.localScale = Vector3.one;
		m_MapHomeInstance.SetLayer(LayerMaskDef.GUIModel);
	}
	
	protected override void OnLoadedData()
	{
		base.OnLoadedData();

		LightMap.UpdateLightmap();

		LeaderCharaLocator.SetActive(true);
	}

	public override void Close(string animationName)
	{
		LeaderCharaLocator.SetActive(false);
		base.Close(animationName);
	}

	/// <param name="animationName"></param>
	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}
	
	protected override bool OnTouchMoved( Vector3 inputPosition, Vector3 aDeltaPosition )
	{
		// While the tutorial targets Menu_Home, drags are consumed without rotating.
		if( Singleton<UITutorialManager>.I != null
		&&  Singleton<UITutorialManager>.I.IsMatchMenu( GUIManager.GetMenu<Menu_Home>().GetType() ) )
		{
			return true;
		}

		if (!GUIManager.GetMenu<Menu_LoginBonus>().IsRest())
		{
			return true;
		}

		// Dragging right turns the leader the other way. For example, a delta x of 10 gives −10
		// degrees about up.
		LeaderCharaLocator.transform.Rotate(Vector3.up, aDeltaPosition.x * -1);

		// Always reports the touch as handled.
		return true;
	}

	/// <summary>
	/// ボタン押下.
	/// </summary>
	/// <param name="iButton"></param>
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		Debug.Log(iButton.name);
		switch ( iButton.name )
		{
			default:
				break;
		}
	}
}
