/*
 * Fills one present row with texts from a PresentModel, a receive button that passes that model
 * back, and one of two image views chosen by reward type. The equipment view and the icon view
 * each come from a PrefabLocator instance, read through the private properties.
 */
using System;
using UnityEngine;

public class ListItemPresent : MonoBehaviour
{
	/// <summary>
	/// 獲得した装備を表示するためのプレハブをインスタンシエートするためのロケーター
	/// </summary>
	[SerializeField]
	private PrefabLocator _listItemEquipmentLocator;
	/// <summary>
	/// 獲得したアイテムを表示するためのプレハブをインスタンシエートするためのロケーター
	/// </summary>
	[SerializeField]
	private PrefabLocator _presentIconLocator;

	/// <summary>
	/// Gets the list item equipment.
	/// </summary>
	/// <value>The list item equipment.</value>
	private ListItemEquipment listItemEquipment { get { return _listItemEquipmentLocator.GetInstance<ListItemEquipment> () ; } }
	/// <summary>
	/// Gets the present icon.
	/// </summary>
	/// <value>The present icon.</value>
	private UIPresentIcon presentIcon { get { return _presentIconLocator.GetInstance<UIPresentIcon> () ; } }

	[SerializeField]
	private TextMesh       textPresentDescription;

	[SerializeField, AutoSet]
	private AutoNewLineTextMesh       textMessage;

	[SerializeField]
	private TextMesh       textRecievedTime;

	[SerializeField]
	private EX2D_Button    buttonReceive;

	/// <summary>
	/// プレゼント情報を入れ込むメソッド
	/// </summary>
	/// <param name="presentModel">Present model.</param>
	/// <param name="onButtonRecievePressed">On button recieve pressed.</param>
	public void SetPresentInfo (PresentModel presentModel, Action<PresentModel> onButtonRecievePressed)
	{
		// プレゼント名称
		this.textPresentDescription.text = GameString.DecodeString( presentModel.GetItemDescriptionText() );
		// プレゼントメッセージ
		this.textMessage.text			= GameString.DecodeString( presentModel.GetMessagetext() );
		// 受領した時の経過時間テキスト（○ヶ月前とか）
		this.textRecievedTime.text		= presentModel.GetElapsedTimeText();
		// 画像設定
		this.SetupImage (presentModel);
		// 受取ボタンイベント
		this.buttonReceive.SetOnPressedDelegate ((EX2D_Button btn)=> 
		                                          {
			// The handler captures this call's presentModel and does nothing when no callback was
			// given.
			if (onButtonRecievePressed != null)
				onButtonRecievePressed(presentModel);
		});
	}

	private void SetupImage (PresentModel presentModel)
	{
		var type = presentModel.GetRewardType ();

		// Equipment and items are drawn with the ListItemEquipment view, and any other reward type
		// uses the icon view.
		var isItem = type == RewardModel.TYPE.EQUIP || type == RewardModel.TYPE.ITEM;

		this.listItemEquipment.gameObject.SetActive (isItem);
		this.presentIcon.gameObject.SetActive (!isItem);

		// A type not listed here leaves the icon view active, showing whatever type it was last
		// given.
		switch (type)
		{
		case RewardModel.TYPE.COIN	: this.presentIcon.SetType (PresentIconType.COIN); break;
		case RewardModel.TYPE.GEM	: this.presentIcon.SetType (PresentIconType.GEM); break;
		case RewardModel.TYPE.MATE	: this.presentIcon.SetType (PresentIconType.MATE); break;
		case RewardModel.TYPE.EQUIP	: this.listItemEquipment.SetEquipmentData (presentModel.GetEquipmentModel ()); break;
		case RewardModel.TYPE.ITEM	: this.listItemEquipment.SetItemData (presentModel.GetItemModel ()); break;
		}

		// These run for every type, even when the equipment view is hidden, so its number, count
		// and synergy marks are always blank when it appears.
		this.listItemEquipment.SetNoText ();
		this.listItemEquipment.SetCountText (string.Empty);
		this.listItemEquipment.SetSynergy (false);
	}
}
