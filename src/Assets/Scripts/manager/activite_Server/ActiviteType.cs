/*
 * Tells a hint listener whether an item was added or deleted.
 */
namespace com.think.manager.activite_Server
{
	public enum ActiviteType
	{
		Add,
		Del
	}
}
