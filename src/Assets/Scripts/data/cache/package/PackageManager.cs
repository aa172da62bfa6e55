/*
 * Single shared registry for IPackageUpdater listeners; the private constructor allows no others.
 */
namespace com.think.data.cache.package
{
	public interface IPackageUpdater
	{
	}

	public class PackageManager : UpdaterManager<IPackageUpdater>
	{
		private PackageManager(){}
		public static readonly PackageManager instance = new PackageManager();
	}
}
