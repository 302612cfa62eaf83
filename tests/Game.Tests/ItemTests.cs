using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Items (J34) and recipes (J35): from the home screen's equipment button to the item list and the recipe list,
// against the server stand-in.
public class ItemTests
{
	/// <summary>Home → equipment → the item list; then taps the cell of the item with that id.</summary>
	static Menu_ItemDetail OpenItem(int id)
	{
		Play.Home();
		Play.Press("SoubiButton");
		Play.Press("ButtonItemList");
		Play.Wait<Menu_ItemList>();
		UnityHost.RunFor(0.5f);
		var cell = Object.FindObjectsOfType(typeof(ListItemEquipment)).Cast<ListItemEquipment>().First(c => c.item != null && c.item.id == id);
		Play.Press(cell.name, b => b == cell.GetComponent<EX2D_Button>());
		return Play.Wait<Menu_ItemDetail>();
	}

	[Fact]
	public void SellingItemsSendsTheCountAndKeepsTheServersMoney()
	{
		Play.Server();
		var detail = OpenItem(501);
		Assert.Equal("5", Play.Field<TextMesh>(detail, "textItemCountValue").text);
		Play.Press("ButtonItemCountPlus");
		Play.Press("ButtonItemCountPlus");
		Play.Press("ButtonSell");

		var sale = Play.Requests().Find(r => r.StartsWith("item/sell items=501:2 token="));
		Assert.NotNull(sale);
		Play.Shown("MESSAGE_ITEM_SELL_RESULT");
		Assert.Equal(1500, LocalCacheManager.I.My.GetClone().my.money);
		// Reloaded from the server after the sale.
		Assert.Contains("item/list apv=1.0.0", ShopPlay.After(sale));
	}

	[Fact]
	public void ARareItemAsksFirstAndNoSellsNothing()
	{
		Play.Server();
		OpenItem(503);
		Play.Press("ButtonItemCountPlus");
		Play.Press("ButtonSell");
		Play.Shown("MESSAGE_ITEM_SELL_RARE");
		Play.Press("ButtonNo");

		Assert.DoesNotContain(Play.Requests(), r => r.StartsWith("item/sell"));
	}

	[Fact]
	public void NoCountChosenSellsNothing()
	{
		Play.Server();
		OpenItem(501);
		Play.Press("ButtonSell");

		Assert.DoesNotContain(Play.Requests(), r => r.StartsWith("item/sell"));
	}

	[Fact]
	public void ARefusedSaleShowsWhyAndLeavesTheItems()
	{
		Play.Server();
		Play.Answer("item/sell", "{\"error\": [\"8003\", \"already sold\"]}");
		OpenItem(501);
		int money = LocalCacheManager.I.My.GetClone().my.money;
		Play.Press("ButtonItemCountPlus");
		Play.Press("ButtonSell");

		Play.Shown("already sold");
		Assert.Equal(5, LocalCacheManager.I.Items.GetClone().items.First(i => i.id == 501).count);
		Assert.Equal(money, LocalCacheManager.I.My.GetClone().my.money);

		// Once the reason is read, the item can be sold again.
		Play.Reply("already sold", "ButtonOK");
		Play.Press("ButtonSell");
		Play.Until(() => Play.Requests().Count(r => r.StartsWith("item/sell")) == 2, 10f, "no second sale");
	}

	[Fact]
	public void AReloadThatFailsAfterTheSaleReturnsToTheTitle()
	{
		Play.Server();
		OpenItem(501);
		Play.Answer("item/list", "{\"error\": [\"8003\", \"busy\"]}");
		Play.Press("ButtonItemCountPlus");
		Play.Press("ButtonSell");

		// An item list's error is unknown to the game, so it starts again from the title.
		Play.Wait<Menu_Opening>();
	}

	[Fact]
	public void TheRecipeListShowsEachStoneWithItsPieces()
	{
		Play.Server();
		Play.Home();
		Play.Press("SoubiButton");
		Play.Press("ButtonRecipe");
		Play.Wait<Menu_Recipe>();
		UnityHost.RunFor(0.5f);

		var rows = Object.FindObjectsOfType(typeof(ListItemRecipe)).Cast<ListItemRecipe>().OrderBy(r => r.recipe.id).ToList();
		Assert.Equal(new[] { 1, 2 }, rows.Select(r => r.recipe.id));
		Assert.Equal("2/4", rows[0].TextInfo.text);
		Assert.Equal(" ？？？", rows[0].TextTitle.text);
		Assert.Equal("Iron Cap", rows[1].TextTitle.text);
		Assert.True(Play.Field<GameObject>(rows[1], "m_ImgComplete").activeSelf && !rows[1].TextInfo.gameObject.activeSelf);
	}

	[Fact]
	public void ARecipesDetailShowsTheOwnedPiecesAndItsHintOnATap()
	{
		Play.Server();
		Play.Home();
		// The quest map's town shows its dungeon's recipe.
		Play.Press("QuestButton");
		Play.Press("ButtonDungeon");
		Play.Press("ButtonRecipe");
		var detail = Play.Wait<Menu_RecipeDetail>();

		var pieces = Play.Field<GameObject>(detail, "m_PiecesModel").transform;
		Assert.Equal(new[] { true, true, false, false }, Enumerable.Range(0, 4).Select(i => pieces.GetChild(i).renderer.enabled));
		Assert.Equal("2/4", Play.Field<TextMesh>(detail, "m_TextInfo").text);
		var advice = Play.Field<PrefabLocator>(detail, "_uIAdviceCharacterWindowLocator");
		Assert.False(advice.GetInstance<UIAdviceCharacterWindow>().gameObject.activeSelf);

		var at = detail.GUICamera.WorldToScreenPoint(advice.transform.position);
		UnityHost.Tap(new Vector2(at.x, at.y));
		UnityHost.RunFor(0.5f);
		var window = advice.GetInstance<UIAdviceCharacterWindow>();
		Assert.True(window.gameObject.activeSelf);
		Assert.Equal("Found in the\nforest.", Play.Field<TextMesh>(window, "textMessage").text);
	}
}
