/// <summary>
/// Version entry of a downloadable table or asset bundle: name, source url and version text.
/// </summary>
public class PatchInfo
{
    public AssetType patchType;
    public string name;
    public string url;
    public string version;
}
