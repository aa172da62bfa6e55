/*
 * Finds UI component prefab settings by id. The first lookup reads PrefabComponentConfig through
 * the version controller and parses it with LitJson; later lookups scan the cached list, the first
 * match wins and unknown ids give null. GetPrefabComponent loads the matched Path from Resources.
 */
using System.Collections.Generic;
using com.think.data.switchScene;
using LitJson;
using UnityEngine;

namespace com.think.data.prefab
{
	//界面组件的prefab配置
	public class PrefabComponentManager
	{
		private PrefabComponentManager(){}
		public static readonly PrefabComponentManager instance = new PrefabComponentManager();
		private static readonly string JSON_FILE_NAME = "PrefabComponentConfig";
		private List<ComponentConfigItem> items = null;

		public class ComponentConfigItem : ConfigItem
		{
			//1: 场景关闭后保留, 给下一个场景用
			public int Keep { get; set; }
		}

		public ComponentConfigItem GetPrefabComponentConfig(int id)
		{
			// Needs SceneManager.Instance with versionController set; if parsing throws, items
			// stays null and the next call reads the text again.
			if (items == null)
			{
				string text = SceneManager.Instance.versionController.loadText(JSON_FILE_NAME);
				items = JsonMapper.ToObject<List<ComponentConfigItem>>(text);
			}
			foreach (ComponentConfigItem item in items)
			{
				if (item.Id == id)
				{
					return item;
				}
			}
			return null;
		}

		public Object GetPrefabComponent(int id)
		{
			ComponentConfigItem config = GetPrefabComponentConfig(id);
			return config == null ? null : Resources.Load(config.Path);
		}
	}
}
