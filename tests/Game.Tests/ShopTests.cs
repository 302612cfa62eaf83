using UnityEngine;
using Xunit;

public class ShopTests
{
	[Fact]
	public void APurchaseTheStoreAnswersUnpaidLeavesTheGoldTheShopShowed()
	{
		UnityHost.Reset();
		UnityHost.RegisterScene("UIScene", () => {
			Scenes.Add<LocalCacheManager>(Scenes.Obj("LocalCacheManager"));
			Scenes.Add<ShopReceiver>(Scenes.Obj("ShopReceiver"));
		});
		UnityHost.LoadFirstScene("UIScene");
		// The gold the shop's item list answer left in the cache.
		LocalCacheManager.I.MyExt.Update(new UserMyExtModel(new MyExtModel { gold = 50 }));
		UnityHost.RunFrame();

		// What Menu_Shop.RequestPurchase does once /gold/canpurchase allows it.
		Native.RequestPurchase("gold100", Property.BundleIdentifier + ".gold100", "purchase");
		UnityHost.RunFrames(2);

		// A paid answer would drop the cached gold so that the new total is fetched, and open the face panel again.
		var cached = LocalCacheManager.I.MyExt.GetClone();
		Assert.NotNull(cached);
		Assert.Equal(50, cached.myExt.gold);
	}
}
