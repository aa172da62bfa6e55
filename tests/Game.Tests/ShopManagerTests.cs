/*
 * Starts a game whose update index is missing, so ShopManager holds the bundled shop menu config:
 * version 1.0.0 with menu types 5 to 8. Calling test() then swaps in built defaults: version 0.0.1
 * with four named menus, the first selected and the second not.
 */
using Xunit;

public class ShopManagerTests
{
	[Fact]
	public void Shop_menus_come_from_the_config_then_test_builds_the_defaults()
	{
		using (Game game = new Game())
		{
			game.Serve("checktest.txt", "version=9.9.9").Start();

			ShopManager.ShopMenuConfig config = ShopManager.instance.ShopMenuConfigValue;
			Assert.Equal("1.0.0", config.version);
			Assert.Equal(new byte[] { 5, 6, 7, 8 }, config.shopMenuList.ConvertAll(menu => menu.shopMenuType));
			Assert.Equal("热卖商品", config.shopMenuList[0].shopMenuName);

			ShopManager.instance.test();
			config = ShopManager.instance.ShopMenuConfigValue;
			Assert.Equal("0.0.1", config.version);
			Assert.Equal(new[] { "热卖商品", "限时抢购", "铜钱商品", "打折专区" }, config.shopMenuList.ConvertAll(menu => menu.shopMenuName));
			Assert.True(config.shopMenuList[0].selection);
			Assert.False(config.shopMenuList[1].selection);
		}
	}
}
