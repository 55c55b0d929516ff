/// <summary>
/// Compose menu entries Message, Collect and Firend; Message is the default value.
/// </summary>
public enum ComposeMenuType
{
	Message,
	Collect,
	Firend,
}
