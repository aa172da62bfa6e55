/*
 * Finds scene settings by id: SceneConfig is read through the version controller and parsed once
 * on first use, then scanned in order; the first matching id wins and unknown ids give null.
 */
using System.Collections.Generic;
using LitJson;

namespace com.think.data.switchScene
{
	//场景配置
	public class SceneSwitchManager
	{
		private SceneSwitchManager(){}
		public static readonly SceneSwitchManager instance = new SceneSwitchManager();
		private static readonly string JSON_FILE_NAME = "SceneConfig";
		private List<SceneItem> items = null;

		public SceneItem GetSceneItem(int id)
		{
			if (items == null)
			{
				string text = SceneManager.Instance.versionController.loadText(JSON_FILE_NAME);
				items = JsonMapper.ToObject<List<SceneItem>>(text);
			}
			foreach (SceneItem item in items)
			{
				if (item.Id == id)
				{
					return item;
				}
			}
			return null;
		}
	}
}
