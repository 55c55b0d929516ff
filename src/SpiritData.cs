/*
 * Holds one spirit row on top of InventoryEntity. It reads the element, grade, model and skin
 * names, background grade, and decompose and release numbers. From the model and skin names it
 * derives the Spine skeleton asset path and the front skin name.
 */
using UnityEngine;
using Spine.Unity;

public class SpiritData : InventoryEntity
{
    public Elemental Elemental { get; protected set; }
    public int grade { get; protected set; }
    public string model { get; protected set; }
    public string skin { get; protected set; }
    public int BgGrade { get; protected set; }
    public int DecomposeExpPoint { get; protected set; }
    public int ReleasePrice { get; protected set; }

    public SpiritData(JSONObject data = null) : base(null)
    {
        if (data != null)
            Init(data);
    }

    public override void Init(JSONObject data)
    {
        base.Init(data);
        setDatas(data);
    }

    public override void Update(JSONObject data)
    {
        base.Update(data);
        setDatas(data);
    }

    void setDatas(JSONObject data)
    {
        // Elemental changes only when the column has text, so an empty or missing value keeps the
        // previous element. The other fields are overwritten on every call.
        if (!string.IsNullOrEmpty(data.GetString("Elemental")))
        {
            this.Elemental = Util.Parse<Elemental>(data.GetString("Elemental"));
        }
        grade = data.GetInt("Grade");
        model = data.GetString("Model");
        skin = data.GetString("Skin");
        BgGrade = data.GetInt("BgGrade");
        DecomposeExpPoint = data.GetInt("DecomposeExpPoint");
        ReleasePrice = data.GetInt("ReleasePrice");
    }

    public SkeletonDataAsset GetSpineData()
    {        
        // For example, model "fox" loads SpiritFront/fox_front/skeleton_SkeletonData with no asset
        // bundle type.
        return ResourcesManager.LoadAsset<SkeletonDataAsset>(AssetManager.AssetBundleType.None, string.Format("SpiritFront/{0}_front/skeleton_SkeletonData", model));
    }

    public string ForntSkin
    {
        // Appends _front to the skin name, so skin "fox" gives "fox_front".
        get { return string.Format("{0}_front", skin); }
    }
}
