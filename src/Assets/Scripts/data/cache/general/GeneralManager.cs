/*
 * Single shared registry for IGeneralUpdater listeners; the private constructor allows no others.
 */
namespace com.think.data.cache.general
{
	public interface IGeneralUpdater
	{
	}

	public class GeneralManager : UpdaterManager<IGeneralUpdater>
	{
		private GeneralManager(){}
		public static readonly GeneralManager instance = new GeneralManager();
	}
}
