/// <summary>
/// Kinds of notice, about enchanting, combining, inspection and messages.
/// </summary>
public enum NoticeType
{
	enchant,
	combineSuccess,
	refreshMessage,
	inspectMessage,
	inspect,
	enchantFailure,
}
