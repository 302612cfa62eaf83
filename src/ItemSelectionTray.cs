/*
 * Manages a fixed set of item containers, each taken from a PrefabLocator, to which items are
 * added one at a time. AddItem reuses the container that already holds the item or else the first
 * empty one, sets the item on it and raises its count by one, optionally after ShootItem creates
 * an ItemMaterial model. GetSelectedItems waits in a coroutine while isAnimationPlaying is set,
 * then reports the total count of each item, merging containers that hold the same model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ex2D;
using Message;

/// <summary>
/// アイテム選択トレイ
/// </summary>
public class ItemSelectionTray : MonoBehaviour {

	/// <summary>
	/// PrefabLocatorリスト
	/// </summary>
	[SerializeField]
	private PrefabLocator[] locators;

	[SerializeField]
	private ModelShooter itemShooter;

	[SerializeField]
	private ItemMaterial itemMaterialPrefab;

	/// <summary>
	/// While true, GetSelectedItemsImpl waits one frame at a time before reading the containers.
	/// </summary>
	private bool isAnimationPlaying = false;

	// Use this for initialization
	void Start () {
		Reset();
	}
	
	public void Reset()
	{
		isAnimationPlaying = false;

		foreach (PrefabLocator l in locators)
		{
			GouseiItemModelContainer container = l.GetInstance<GouseiItemModelContainer>();
			container.Reset();
		}
	}
	
	public void SetGUIController(EX2D_GUIController controller)
	{
		foreach (PrefabLocator l in locators)
		{
			GouseiItemModelContainer container = l.GetInstance<GouseiItemModelContainer>();
			container.GetComponent<EX2D_Button>().CallBackClass = controller.gameObject;
		}
	}

	public void GetSelectedItems(Action<Dictionary<ItemModel, int>> onModelsSelected)
	{
		// The result arrives through the callback, during this same call when no animation is
		// playing, since a coroutine runs until its first yield.
		StartCoroutine(GetSelectedItemsImpl(onModelsSelected));
	}

	private IEnumerator GetSelectedItemsImpl(Action<Dictionary<ItemModel, int>> onModelsSelected)
	{
		while (isAnimationPlaying)
		{
			yield return null;
		}

		Dictionary<ItemModel, int> ret = new Dictionary<ItemModel, int>();
		foreach (PrefabLocator l in locators)
		{
			GouseiItemModelContainer container = l.GetInstance<GouseiItemModelContainer>();

			ItemModel model = container.GetItemInfo();
			int count = container.GetCount();

			// モデル情報がまだ無いものは除外
			if (model == null)
			{
				continue;
			}

			// Containers holding the same model are summed; for example, counts 2 and 3 give 5.
			if (!ret.ContainsKey(model))
			{
				ret.Add(model, count);
			}
			else
			{
				ret[model] += count;
			}
		}

		if (onModelsSelected != null)
		{
			onModelsSelected(ret);
		}
	}

	public GouseiItemModelContainer AddItem(ItemModel itemModel, bool shootAnimationEnable = false)
	{
		// 同一アイテムコンテナを探す
		GouseiItemModelContainer targetContainer = null;
		// A container that already holds the item takes priority so counts stack. When none
		// matches and none is empty, null is returned and nothing changes.
		targetContainer = GetSameItemContainer(itemModel);

		// 同一アイテムコンテナが無い場合
		if (targetContainer == null)
		{
			// 空のコンテナを探す
			targetContainer = GetEmptyContainer();

			if (targetContainer == null)
			{
				return null;
			}
		}

		// アイテム情報とアイテム数をセットする(アニメーション後にコンテナへセット）
		targetContainer.SetItemInfo(itemModel);

		// With animation, the count is raised in the completion callback rather than directly
		// here.
		if (shootAnimationEnable)
		{
			// 射出アニメ（終了したらコンテナNGUI側に加算表示
			ShootItem(targetContainer, itemModel, () => {
				AddItemImpl(targetContainer);
			});
		}
		else
		{
			AddItemImpl(targetContainer);
		}

		return targetContainer;
	}

	// アイテムを加算
	private void AddItemImpl(GouseiItemModelContainer targetContainer)
	{
		// 加算して反映
		int count = targetContainer.GetCount() + 1;
		// The count is read back from the container and raised by one, so 2 becomes 3.
		targetContainer.SetCount(count);//アイテムの加算
		targetContainer.SetMultiplier(0f);//アイテムの倍率増加なし
		targetContainer.Commit();//加算内容の反映
	}

	public void RemoveItem(ItemModel itemModel)
	{
		// Every container that matches the model is reset, not only the first.
		GouseiItemModelContainer[] containers = System.Array.ConvertAll(locators,
			(l)=>{
				return l.GetInstance<GouseiItemModelContainer>();
		});
		GouseiItemModelContainer[] targetContainers = System.Array.FindAll(containers,
			(c) => {
				return c.Equals(itemModel);
		});

		foreach (GouseiItemModelContainer container in targetContainers)
		{
			container.Reset();
		}
	}

	private void ShootItem(GouseiItemModelContainer targetContainer, ItemModel itemModel, Action onAnimationFinished)
	{
		this.isAnimationPlaying = true;
		// The instance gets the material type, rarity and GUIModel layer; its Start, when it runs,
		// calls Commit to build the model.
		ItemMaterial itemMaterialInstance = (ItemMaterial)Instantiate(itemMaterialPrefab);
		itemMaterialInstance.MaterialType = itemModel.GetMaterialType();
		itemMaterialInstance.Rarity = itemModel.GetRarity();
		itemMaterialInstance.RegistLayer(LayerMaskDef.GUIModel);
		this.isAnimationPlaying = false;
		if (onAnimationFinished != null)
		{
			// The callback runs before ShootItem returns, so AddItem's count update is done by the
			// time AddItem returns.
			onAnimationFinished();
		}
	}

	private GouseiItemModelContainer GetSameItemContainer(ItemModel itemModel)
	{
		// Array.Find returns the first locator whose container matches, or null.
		PrefabLocator locator = Array.Find(locators,
			delegate(PrefabLocator l)
			{
				GouseiItemModelContainer container = l.GetInstance<GouseiItemModelContainer>();
				return container.Equals(itemModel);
			});

		if (locator != null)
		{
			return locator.GetInstance<GouseiItemModelContainer>();
		}
		return null;
	}

	private GouseiItemModelContainer GetEmptyContainer()
	{
		foreach (PrefabLocator l in locators)
		{
			GouseiItemModelContainer container = l.GetInstance<GouseiItemModelContainer>();
			// Returns the first empty container in locator order.
			if (container.Empty())
			{
				return container;
			}
		}
		return null;
	}
}
