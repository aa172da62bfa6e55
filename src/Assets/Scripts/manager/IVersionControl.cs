/*
 * Loads named text, which the config managers parse as JSON.
 */
namespace com.think.manager
{
	public interface IVersionControl
	{
		string loadText(string name);
	}
}
