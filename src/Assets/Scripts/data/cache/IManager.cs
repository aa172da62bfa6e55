/*
 * Per-type registries of listener objects: regist adds an object once, unregist removes it, and
 * both throw when the object is not a T.
 */
using System.Collections.Generic;

namespace com.think.data.cache
{
	public interface IManager
	{
		void regist(object updater);
		void unregist(object updater);
	}

	//数据管理器: 保存注册的界面
	public class UpdaterManager<T> : IManager
	{
		public readonly List<T> updaters = new List<T>();

		public void regist(object updater)
		{
			if (!updaters.Contains((T)updater))
			{
				updaters.Add((T)updater);
			}
		}

		public void unregist(object updater)
		{
			updaters.Remove((T)updater);
		}
	}
}
