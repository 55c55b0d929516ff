/// <summary>
/// Kinds of loadable asset: a table or an asset bundle.
/// </summary>
public enum AssetType
{
	Table,
	AssetBundle,
}
