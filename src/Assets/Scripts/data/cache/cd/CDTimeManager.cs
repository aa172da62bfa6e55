/*
 * Single shared registry for ICDUpdater listeners; the private constructor allows no others.
 */
namespace com.think.data.cache.cd
{
	public interface ICDUpdater
	{
	}

	public class CDTimeManager : UpdaterManager<ICDUpdater>
	{
		private CDTimeManager(){}
		public static readonly CDTimeManager instance = new CDTimeManager();
	}
}
