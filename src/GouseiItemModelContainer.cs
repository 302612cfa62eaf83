/*
 * Holds one material item, a count and a multiplier for display, and shows them on a model, a
 * rarity icon and two text fields. The setters only store values; Commit pushes them to the
 * visuals and shows them, and Hide turns them all off. Reset writes UNKNOWN into the model's
 * material and rarity, which is what Empty and Equals read back.
 */
using UnityEngine;

public class GouseiItemModelContainer : MonoBehaviour
{
	[SerializeField]
	private PrefabLocator itemMaterialLocator;

	[SerializeField]
	private PrefabLocator raritySpriteLocator;

	[SerializeField]
	private exSpriteFont textCount;

	[SerializeField]
	private exSpriteFont textMultiplier;

	private ItemModel cachedItemModel;

	private int cachedCount;

	private float cachedMultiplier;

	void Start()
	{
		Reset();
	}

	public void Reset()
	{
		var itemMaterial = itemMaterialLocator.GetInstance<ItemMaterial>();

		// Initialize invalid model
		itemMaterial.Rarity = RARITY_TYPE.UNKNOWN;
		// Both fields UNKNOWN is the state Empty treats as holding nothing.
		itemMaterial.MaterialType = MATERIAL_TYPE.UNKNOWN;

		itemMaterial.Commit();

		cachedItemModel = null;
		cachedCount = 0;
		cachedMultiplier = 0;

		Hide();
	}

	public ItemModel GetItemInfo()
	{
		return cachedItemModel;
	}

	public int GetCount()
	{
		return cachedCount;
	}

	public float GetMultiplier()
	{
		return cachedMultiplier;
	}

	public void SetItemInfo(ItemModel itemModel)
	{
		cachedItemModel = itemModel;

		var itemMaterial = itemMaterialLocator.GetInstance<ItemMaterial>();

		// The model's fields change here, so Empty and Equals reflect the new item before Commit,
		// but nothing is drawn until Commit.
		itemMaterial.MaterialType = cachedItemModel.GetMaterialType();
		itemMaterial.Rarity = cachedItemModel.GetRarity();
	}

	public void SetCount(int count)
	{
		cachedCount = count;
	}

	public void AddCount()
	{
		SetCount(cachedCount + 1);
	}

	public void SetMultiplier(float multiplier)
	{
		cachedMultiplier = multiplier;
	}

	public void Commit()
	{
		raritySpriteLocator.gameObject.SetActive(true);

		itemMaterialLocator.gameObject.SetActive(true);
		// The count text shows only when the count is non-zero, and the multiplier only when it is
		// above float.Epsilon.
		textCount.gameObject.SetActive(cachedCount != 0);
		textMultiplier.gameObject.SetActive(cachedMultiplier > float.Epsilon);
		
		// Requires SetItemInfo first; a null cached model has no rarity to read.
		raritySpriteLocator.GetInstance<UIRarityIcon>().SetRarityIconIndex(cachedItemModel.GetRarity());

		var itemMaterial = itemMaterialLocator.GetInstance<ItemMaterial>();
		itemMaterial.RegistLayer(LayerMaskDef.GUIModel);
		itemMaterial.Commit();
		
		textCount.text = "x" + cachedCount.ToString();
		textCount.Commit();

		// A multiplier of 1.5 displays as "1.5".
		textMultiplier.text = cachedMultiplier.ToString();
		textMultiplier.Commit();
	}

	public void Hide()
	{
		itemMaterialLocator.gameObject.SetActive(false);
		raritySpriteLocator.gameObject.SetActive(false);
		textCount.gameObject.SetActive(false);
		textMultiplier.gameObject.SetActive(false);
	}

	public bool Empty()
	{
		var itemMaterial = itemMaterialLocator.GetInstance<ItemMaterial>();

		return (itemMaterial.MaterialType == MATERIAL_TYPE.UNKNOWN && itemMaterial.Rarity == RARITY_TYPE.UNKNOWN);
	}

	public bool Equals(ItemModel itemModel)
	{
		var itemMaterial = itemMaterialLocator.GetInstance<ItemMaterial>();
		
		// Items match on material type and rarity, not on object identity.
		return (itemMaterial.MaterialType == itemModel.GetMaterialType() && itemMaterial.Rarity == itemModel.GetRarity());
	}
}
