/*
 * Kinds of event; only None is defined.
 */
namespace Lorneren
{
	public enum EventType
	{
		None,
	}
}
