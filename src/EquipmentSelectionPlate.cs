/*
 * Shows one equipment slot to pick from: a list item with a press callback, a type icon, a
 * scrolling name, and cost and level values. Init puts the list item in its empty state and sets
 * up the name scroller, while SetEquipmentInfo fills everything from an EquipmentModel. For plain
 * equipment the name, cost and level are hidden again after being filled.
 */
using UnityEngine;
using System;

using Message;


public class  EquipmentSelectionPlate: MonoBehaviour {
	[SerializeField]
	private PrefabLocator _iconEquipmentTypeLocator;
	private IconEquipmentType iconEquipmentType {
		get {
			return _iconEquipmentTypeLocator.GetInstance<IconEquipmentType>();
		}
	}

	[SerializeField]
	private PrefabLocator _listItemEquipmentLocator;
	private ListItemEquipment listItemEquipment {
		get {
			return _listItemEquipmentLocator.GetInstance<ListItemEquipment>();
		}
	}

	[SerializeField]
	private TextMesh textEquipmentName;
	/// <summary>
	/// Looked up from the name TextMesh on first use and cached after that.
	/// </summary>
	private         TextMeshScroller _textEquipmentNameScroller    = null;
	private TextMeshScroller textEquipmentNameScroller
	{
		get
		{
			if( _textEquipmentNameScroller == null )
			{
				_textEquipmentNameScroller    = textEquipmentName.GetComponent<TextMeshScroller>();	
			}

			return _textEquipmentNameScroller;
		}
	}

	[SerializeField]
	private PrefabLocator _costIconTextLocator;
	private EquipmentStatusIconText costIconText {
		get {
			return _costIconTextLocator.GetInstance<EquipmentStatusIconText>();
		}
	}

	[SerializeField]
	private PrefabLocator _levelIconTextLocator;
	private EquipmentStatusIconText levelIconText {
		get {
			return _levelIconTextLocator.GetInstance<EquipmentStatusIconText>();
		}
	}


	public void Init() {
		listItemEquipment.SetNoText();
		listItemEquipment.SetCountText( string.Empty );
		listItemEquipment.SetSynergy( false );
		listItemEquipment.SetEmptyEquipment();
		textEquipmentNameScroller.Init();
	}

	public void SetEquipmentInfo( EquipmentModel equipmentModel,
		Action< EquipmentModel > onSelected
	) {
		// Plainならば非表示用処理を通す.
		textEquipmentName.gameObject.SetActive( true );
		// Reactivated on every call so a plate reused after showing plain equipment shows these
		// values again.
		costIconText.gameObject.SetActive( true );
		levelIconText.gameObject.SetActive( true );

		// Clearing old delegates first means a reused plate calls only the newest onSelected.
		listItemEquipment.RemoveAllDelegate();
		listItemEquipment.SetEquipmentData( equipmentModel );
		listItemEquipment.SetOnPressedDelegate( onSelected );

		iconEquipmentType.SetEquipmentIconIndex( equipmentModel.GetEquipmentType() );
		textEquipmentName.text = equipmentModel.name;
		// Called after the text is set, so the scroller works on the new name.
		textEquipmentNameScroller.CheckAndStartScroll();
		costIconText.SetIconIndex( StatusIconIndex.COST );
		costIconText.SetText( equipmentModel.cost.ToString() );
		levelIconText.SetIconIndex( StatusIconIndex.LEVEL );
		// Built as "level/max", for example "5/20", so SetText shows it as min and max parts
		// around a slash.
		levelIconText.SetText( equipmentModel.level.ToString() + "/" + equipmentModel.maxLevel.ToString() );

		if ( equipmentModel.IsPlain() ) {
			textEquipmentName.gameObject.SetActive( false );
			costIconText.gameObject.SetActive( false );
			levelIconText.gameObject.SetActive( false );
		}
	}
}
