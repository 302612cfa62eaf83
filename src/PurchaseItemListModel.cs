/*
 * Purchase list: gold products with id, gold granted, price, message, plus extended user data.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PurchaseItemListModel : BaseModel<PurchaseItemListModel>
{
	public List<PurchaseItemModel> goldItems;	// ゴールド(課金)アイテム一覧
	public MyExtModel myExt;
}

[Serializable]
public class PurchaseItemModel
{
	public string productId;	// 商品ID
	public int goldCount;	// 付与ゴールド数
	public int price;		// 値段 円単位
	public string message;
}
