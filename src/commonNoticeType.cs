/// <summary>
/// Kinds of common notice: a friend notice or a PvP match.
/// </summary>
public enum commonNoticeType
{
	friend,
	pvpMatch,
}
