// Stands in for Android Native's Google Play connection result.
public enum GP_ConnectionResultCode
{
	SUCCESS = 0,
	SIGN_IN_REQUIRED = 4,
	NETWORK_ERROR = 7,
	CANCELED = 13
}

public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code = GP_ConnectionResultCode.SUCCESS;

	public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}
