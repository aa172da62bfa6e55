/*
 * Singleton that holds the shop menu configuration, loaded lazily on first access from a JSON text
 * file through SceneManager.Instance.versionController and mapped by LitJson into ShopMenuConfig
 * and ShopMenu. test() instead builds a fixed four-menu configuration in place of the loaded one.
 */
using System.Collections.Generic;
using LitJson;

public class ShopManager
{
	private ShopMenuConfig mShopMenuConfig = null;
	
	private ShopManager(){}
	public static readonly ShopManager instance = new ShopManager ();
	private static readonly string JSON_FILE_NAME = "ShopMenuConfig";
	
	public ShopMenuConfig ShopMenuConfigValue {
		get {
			// Loads and parses only once; later reads return the cached object, including any
			// config test() has set.
			if(mShopMenuConfig == null)
			{
				string text = SceneManager.Instance.versionController.loadText(JSON_FILE_NAME);
				mShopMenuConfig = JsonMapper.ToObject<ShopMenuConfig>(text);				
			}	
			return mShopMenuConfig;
		}
	}
	
	/// <summary>
	/// Property names must match the JSON keys for LitJson to map them.
	/// </summary>
	public class ShopMenuConfig
	{
		public ShopMenuConfig(){}
		public string version{ get; set; }
		public List<ShopMenu> shopMenuList{ get; set; }
	}
	
	public class ShopMenu
	{
		public ShopMenu(){}
		public byte shopMenuType{ get; set; }
		public string shopMenuName{ get; set; }
		public int shopMenuIcon{ get; set; }
		public bool selection{ get; set; }
	}
	
	/// <summary>
	/// Overwrites the config with menu types 5 to 8 and four fixed names, with icon 0 and only the
	/// first entry selected.
	/// </summary>
	public void test()
	{
		byte[] idxs = new byte[]{5,6,7,8};
		string[] names = new string[]{"热卖商品","限时抢购","铜钱商品","打折专区"};
		
		List<ShopMenu> shopMenuList = new List<ShopMenu>();
		for(int i=0;i<idxs.Length;i++)
		{
			ShopMenu shopMenu = new ShopMenu();
			shopMenu.shopMenuIcon = 0;
			shopMenu.shopMenuType = idxs[i];
			shopMenu.shopMenuName = names[i];
			if(i==0)
			{
				shopMenu.selection = true;
			}
			shopMenuList.Add(shopMenu);
		}
		mShopMenuConfig = new ShopMenuConfig();
		mShopMenuConfig.version = "0.0.1";
		mShopMenuConfig.shopMenuList = shopMenuList; 
	}
}
