/*
 * Shows one item's details and lets the player sell it. SetItemInfo only caches the item, the coin
 * amount and the sold callback. ShowViews pushes that cached data into the caption, the selling
 * panel, the two text meshes and the 3D material preview; it runs from OnLoadedData and again
 * through UpdateViews after a sale, so SetItemInfo must be called first. Initialize runs from
 * LoadAPIData and resets the tweens, the flags and the close button wiring. isSellPanelOpening
 * decides whether touches go to the selling panel or rotate the model, and whether back closes
 * only the sell panel or the whole menu.
 */
using UnityEngine;
using System.Text;

public class Menu_ItemDetail : EX2D_GUIController
{
	[SerializeField]
	private PrefabLocator _equipmentDetailWindowCaptionLocator;

	[SerializeField]
	private TextMesh textItemDescription;
	[SerializeField]
	private TextMesh textItemCountValue;
	[SerializeField]
	private SellingItemPanel sellingItemPanel;
	
	[SerializeField]
	private PrefabLocator _itemMaterialLocator;
	private EquipmentDetailWindowCaption equipmentDetailWindowCaption { get { return _equipmentDetailWindowCaptionLocator.GetInstance<EquipmentDetailWindowCaption>(); } }
	private ItemMaterial itemMaterial { get { return _itemMaterialLocator.GetInstance<ItemMaterial>(); } }

	[SerializeField]
	private ToggleColorTweener bgMaskTween;
	[SerializeField]
	private ToggleTransformTweener buttonCloseTween;
	[SerializeField]
	private ToggleTransformTweener mainTween;
	[SerializeField]
	private ToggleTransformTweener itemModelTween;

	[SerializeField]
	private ToggleTransformTweener windowTween;
	[SerializeField]
	private ToggleTransformTweener sellPanelTween;
	
	[SerializeField]
	private EX2D_Button buttonClose;
	
	// cache
	private bool m_soldButtonLock;

	/// <summary>
	/// Set from outside this class; while true, OnButtonSellPressed ignores every sell press, which
	/// keeps a second sale from starting before the first has finished.
	/// </summary>
	public bool SoldButtonLock { get { return m_soldButtonLock; } set { m_soldButtonLock = value; } }

	/* temporary cache model datas */
	private System.Action<ItemModel, int> onItemSold;
	private ItemModel cachedItemModel;
	private int cachedOwnCoin;

	private bool isSellPanelOpening;
	private bool isClosing;

	/// <summary>
	/// Nothing is shown here; the values take effect only when ShowViews runs. If onItemSold is
	/// null, sell presses are accepted but nothing happens.
	/// </summary>
	public void SetItemInfo(ItemModel itemModel, int ownCoin, System.Action<ItemModel, int> onItemSold)
	{
		cachedItemModel = itemModel;
		cachedOwnCoin = ownCoin;
		this.onItemSold = onItemSold;
	}

	public void UpdateViews()
	{
		// Resets the selling panel before ShowViews refills it with the newly cached item and coin
		// amount.
		sellingItemPanel.Init();
		ShowViews();
	}

	private void Initialize()
	{
		sellingItemPanel.Init();
		itemMaterial.Init();

		bgMaskTween.Init();
		buttonCloseTween.Init();
		itemModelTween.Init();
		mainTween.Init();

		windowTween.Init();
		sellPanelTween.Init();

		// Initialize runs on every load, so this re-adds the delegate that OnButtonClosePressed
		// removes.
		buttonClose.SetOnPressedDelegate(OnButtonClosePressed);

		m_soldButtonLock = false;
		isClosing = false;
		// The menu starts with the sell panel counted as open, so the first back press closes only
		// that panel, and touches go to the selling panel rather than the model.
		isSellPanelOpening = true;
	}
	
	private void ShowViews()
	{
		// set items datas
		equipmentDetailWindowCaption.SetItemInfo(cachedItemModel);
		sellingItemPanel.SetItemInfo(cachedItemModel, OnButtonSellPressed);
		sellingItemPanel.SetOwnCoin(cachedOwnCoin);

		// set description && materialCount
		textItemDescription.text = cachedItemModel.desc;
		textItemCountValue.text = cachedItemModel.count.ToString();

		// set item material model
		itemMaterial.MaterialType = cachedItemModel.GetMaterialType();
		itemMaterial.Rarity = cachedItemModel.GetRarity();
		itemMaterial.Commit();
		// Puts the material model on this menu's GameObject layer so it renders together with the
		// rest of the menu.
		itemMaterial.RegistLayer((LayerMaskDef)gameObject.layer);
	}

	private void StartOpeningAnimation()
	{
		bgMaskTween.PlayTween("Show", null);
		buttonCloseTween.PlayTween("Show", null);
		mainTween.PlayTween("Show", null);
		
		itemModelTween.PlayTween("Show", null);
	}

	private void StartClosingAnimation(System.Action onAnimationFinished)
	{
		// Set before any tween starts so that OnBackButtonPressed ignores further back presses
		// while closing; only Initialize clears it again.
		isClosing = true;
		// Stops any sell-panel tween still running so it does not keep moving while the menu
		// closes.
		windowTween.StopCurrentTween();
		sellPanelTween.StopCurrentTween();

		bgMaskTween.PlayTween("Initial", null);
		buttonCloseTween.PlayTween("Initial", null);
		itemModelTween.PlayTween("Initial", null);

		// The callback waits only on mainTween reaching "Initial"; the other tweens are not
		// awaited.
		mainTween.PlayTween("Initial", (obj) =>
		{
			if (onAnimationFinished != null)
			{
				onAnimationFinished();
			}
		});
	}
	
	private void StartShowSellPanelAnimation()
	{
		windowTween.PlayTween("ShowSell", null);
		sellPanelTween.PlayTween("ShowSell", null);
		isSellPanelOpening = true;

		buttonCloseTween.PlayTween("ShowSell", (obj) =>
		{
			
		});
	}
	
	private void StartCloseSellPanelAnimation()
	{
		windowTween.PlayTween("Initial", null);
		sellPanelTween.PlayTween("Initial", null);
		isSellPanelOpening = false;
		
		buttonCloseTween.PlayTween("Show", (obj) =>
		{
			
		});
	}

	#region EX2D_Controller
	protected override void LoadAPIData()
	{
		Initialize();
	}

	protected override void OnLoadedData()
	{
		ShowViews();
	}

	public override void OnOpened()
	{
		base.OnOpened();
		StartOpeningAnimation();
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch (iButton.name)
		{
		default:
			break;
		}
	}

	protected override bool OnTouchBegan(Vector3 inputPosition)
	{
		if (isSellPanelOpening)
		{
			sellingItemPanel.TouchBegan(inputPosition);	
		}

		return base.OnTouchBegan(inputPosition);
	}
	
	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		if (isSellPanelOpening)
		{
			sellingItemPanel.TouchUpdated(inputPosition);
		}
		else
		{
			// With the sell panel closed, a horizontal drag spins the item preview around the
			// world up axis. A drag of deltaPosition.x = 10 turns it by -10 degrees.
			_itemMaterialLocator.transform.Rotate(Vector3.up, deltaPosition.x * -1f, Space.World);
		}
		
		return base.OnTouchMoved(inputPosition, deltaPosition);
	}
	
	protected override bool OnTouchEnded(Vector3 inputPosition)
	{
		if (isSellPanelOpening)
		{
			sellingItemPanel.TouchReleased(inputPosition);
		}

		return base.OnTouchEnded(inputPosition);
	}
	
	public override void OnEscape()
	{
		OnBackButtonPressed();
	}
	
	private void OnBackButtonPressed()
	{
		// Back presses are ignored once closing has started, so the close animation and its
		// callback run only once.
		if (isClosing)
		{
			return;
		}

		// Back works in two stages: first it closes the sell panel, then a later press closes the
		// whole detail menu.
		if (isSellPanelOpening)
		{
			StartCloseSellPanelAnimation();
		}
		else
		{
			StartClosingAnimation(delegate()
			{
				ClosePanel("None");
			});
		}
	}
	
	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}
	
	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}
	
	public override void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		base.OnOrientationChanged(orientation);
	}
	#endregion
	
	private void OnButtonShowSellPanelPressed(EX2D_Button btn)
	{
		// Toggles the sell panel based on the current isSellPanelOpening value, which each
		// animation method updates.
		if (!isSellPanelOpening)
		{
			StartShowSellPanelAnimation();
		}
		else
		{
			StartCloseSellPanelAnimation();
		}
	}

	/// <summary>
	/// 販売ボタンが押された時。
	/// </summary>
	/// <param name="itemModel">Item model.</param>
	/// <param name="soldCount">Sold count.</param>
	private void OnButtonSellPressed(ItemModel itemModel, int soldCount)
	{
		// Counts of zero or less are dropped before any other check.
		if (soldCount <= 0)
		{
			return;
		}
		
		if (SoldButtonLock)
		{
			return;
		}

		// Relies on the enum order of RARITY_TYPE: SS and every higher value need a confirmation
		// dialog before the sale goes through.
		if (itemModel.GetRarity() >= RARITY_TYPE.SS)
		{
			// UR/SURなら確認ダイアログを出す。
			var message = GameString.GetString(Message.Common_msg.MESSAGE_ITEM_SELL_RARE);

			Dialog.Open("ScaleIn", message, EX2D_DialogType.YESNO,
			            (EX2D_DialogButtonType btnType) =>
			            {
				// Only YES or OK forwards the sale; any other button cancels it silently.
				switch(btnType)
				{
				case EX2D_DialogButtonType.YES:
				case EX2D_DialogButtonType.OK:
					if (onItemSold != null)
					{
						onItemSold(itemModel, soldCount);	
					}
					break;
				default:
					break;
				}
			});
		}
		else
		{
			if (onItemSold != null)
			{
				onItemSold(itemModel, soldCount);	
			}
		}
	}

	private void OnButtonClosePressed(EX2D_Button btn)
	{
		// Removed first so that another tap during the close animation cannot start a second
		// close.
		buttonClose.RemoveOnPressedDelegate(OnButtonClosePressed);
		StartClosingAnimation(delegate()
		                      {
			Close("None");
		});
	}
}
