/// <summary>
/// Sale response: income from the sale and money now held.
/// </summary>
public class ItemSellModel : BaseModel<ItemSellModel>
{
	public int income;		// 売値
	public int money;		// 現在の所持金

}
