/// <summary>
/// Where an asset comes from; every asset of this build ships under Resources.
/// </summary>
public class AssetManager
{
	public enum AssetBundleType
	{
		None,
	}
}
