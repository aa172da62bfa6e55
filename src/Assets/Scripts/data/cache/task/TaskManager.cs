/*
 * Single shared registry for ITaskUpdater listeners; the private constructor allows no others.
 */
namespace com.think.data.cache.task
{
	public interface ITaskUpdater
	{
	}

	public class TaskManager : UpdaterManager<ITaskUpdater>
	{
		private TaskManager(){}
		public static readonly TaskManager instance = new TaskManager();
	}
}
