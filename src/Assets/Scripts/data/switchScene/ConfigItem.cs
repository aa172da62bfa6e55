/*
 * Base config entry pairing an id with a Resources path.
 */
namespace com.think.data.switchScene
{
	//配置项: id和prefab的路径
	public class ConfigItem
	{
		public int Id { get; set; }
		public string Path { get; set; }
	}
}
