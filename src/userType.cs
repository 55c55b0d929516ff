/// <summary>
/// Account kinds a user can have, with None as the first value.
/// </summary>
public enum userType
{
	None,
	guest,
	facebook,
	google,
	apple,
}
