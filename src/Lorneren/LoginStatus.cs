/*
 * Stages of a login attempt, from Loging through success, failure or a version mismatch.
 */
namespace Lorneren
{
	public enum LoginStatus
	{
		None,
		Loging,
		Login,
		Success,
		Fail,
		DifferentVersion,
	}
}
