/*
 * Shows a head and body on a UI player model. The resources named by the two assigned objects are
 * loaded through the ResourceManager. The UIPlayer is instantiated from its prefab on first use
 * and cached. A flag turns away new Check calls while a load is pending.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugCustomize : MonoBehaviour
{
	private bool m_IsDownloading;

	public GameObject m_Head;

	public GameObject m_Body;

	private UIPlayer m_UIPlayer = null;
	private UIPlayer ui_player
	{
		get
		{
			if( m_UIPlayer == null )
			{
				GameObject obj = Instantiate( Resources.Load( CharacterGenerator.UIPlayerPrefabPath ) as GameObject ) as GameObject;
				if ( obj != null )
				{
					m_UIPlayer = obj.GetComponent<UIPlayer>();
				}
			}

			return m_UIPlayer;
		}
	}

	// Use this for initialization
	void Awake () 
	{
		m_IsDownloading = false;
	}

	public void Check () 
	{
		// Repeated calls are ignored until the completion callback clears the flag.
		if( m_IsDownloading )
		{
			return;
		}

		if( m_Head != null && m_Body != null )
		{
			m_IsDownloading = true;

			var list = new List<LoadCommand>();
			list.Add(new LoadCommand(m_Head.name, 1, false));
			list.Add(new LoadCommand(m_Body.name, 1, false));

			Singleton<ResourceManager>.I.Load(
				list,
				(holders) => {
					// Results are looked up by the same object names that built the request list.
					ui_player.Init( holders[ m_Body.name ].Resource, holders[ m_Head.name ].Resource, null, WeaponParameter.TYPE.BLADE, LayerMaskDef.GUIModel, true );
					m_IsDownloading = false;
				},
				null,
				null
			);
		}
	}
}
