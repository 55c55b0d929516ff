/*
 * Result of a PvP battle: either win or lose.
 */
namespace Lorneren
{
	public enum PVPResult
	{
		win,
		lose,
	}
}
