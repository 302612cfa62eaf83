using UnityEngine;
using System.Collections.Generic;

/// <summary>
///ShopReceiver
/// </summary>
public class ShopReceiver : Singleton<ShopReceiver>
{
    public ItemPriceSetList ItemPrices;
    private UserMyExtModel m_UserMyExt;

	#region Unity LifeCycle

	protected override void Initialize() {
		Native.GetSkuDetails();

	}
  

    private void Start()
    {
        // Dont Destroy For Singleton
        DontDestroyOnLoad(gameObject);
    }

	#endregion

    #region TestMeothed

    /// <summary>
    /// Connect Native and Unity Call Back when Price info Loaded
    /// </summary>
   
	public void ReceiveItemPriceData(string json)
	{
        // ItemList must already exist, or this throws before the new list replaces it.
        ItemPrices.ItemList.Clear();
        ItemPrices = JSONSerializer.Deserialize<ItemPriceSetList>(json);
	}

    /// <summary>
    /// Search by productId, return SetPrice, otherwise return null
    /// </summary>
    public ItemPriceSet GetItemMarketPriceByProductId(string productId)
    {
        // Returns the first entry whose sku matches. It returns null when none does.
        var itemPriceSet = ItemPrices.ItemList.Find(c => c.sku == productId);
        if (itemPriceSet != null)
        {
            return itemPriceSet; 
        }
        return null;
    }

    public void buyItem(string itemId)
    {
        //もしアイテム更新に成功したら
        if (!string.IsNullOrEmpty(itemId))
        {
            // キャッシュされているガチャデータを削除
            Singleton<LocalCacheManager>.I.MyExt.Clear();
             
            GUIManager.GetMenu<Menu_Face>().OpenPanel("None", true);

         
        }
    }


    #endregion

}

/// <summary>
/// アイテムがハウスされているClass
/// </summary>
[System.Serializable]
public class ItemPriceSetList
{
    public List<ItemPriceSet> ItemList;
   
}
/// <summary>
/// アイテムの集中的にGet
/// </summary>
[System.Serializable]
public class ItemPriceSet {

    public string sku;
    public string price;
    public string title;
    public string description;
}
