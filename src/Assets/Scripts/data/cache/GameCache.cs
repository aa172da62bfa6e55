/*
 * Static scene state shared across scenes: the scene and tab a task jump asked for, and each
 * scene's saved tab.
 */
using System.Collections.Generic;

namespace com.think.data.cache
{
	public class GameCache
	{
		//从任务跳转来的场景: {场景id, 标签页}
		public static int[] cachedSceneInfoFromTask = null;
		//各场景的标签页
		public static Dictionary<int, byte> SceneNavipaneIndexs = new Dictionary<int, byte>();
	}
}
