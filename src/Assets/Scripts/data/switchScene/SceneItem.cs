/*
 * Scene config entry adding help text to the id and path.
 */
namespace com.think.data.switchScene
{
	public class SceneItem : ConfigItem
	{
		//帮助文字
		public string Help { get; set; }
	}
}
