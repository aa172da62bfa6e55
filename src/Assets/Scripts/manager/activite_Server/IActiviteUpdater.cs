/*
 * Callback for listeners, given one hint item and whether it was added or deleted.
 */
namespace com.think.manager.activite_Server
{
	public interface IActiviteUpdater
	{
		void UpdateActiviteUpdate(SkipHintItem item, ActiviteType type);
	}
}
