/// <summary>
/// As in UnitData, Init is skipped when data is null.
/// </summary>
public class DragonData : UnitData
{
    /// <summary>
    /// Init runs here only when data is given.
    /// </summary>
    public DragonData(JSONObject data = null) : base(null)
    {
        if (data != null)
            this.Init(data);
    }

    /// <summary>
    /// The prefab path is DD/Dragon/ plus GetModelName, so enchant 10 or more loads the _10 model.
    /// </summary>
    public override UnityEngine.GameObject GetModelPrefab(int enchant = 0)
    {
        return ResourcesManager.LoadAsset<UnityEngine.GameObject>(AssetManager.AssetBundleType.None, string.Format("DD/Dragon/{0}", this.GetModelName(enchant)));
    }

    /// <summary>
    /// Elements without a case here, including None, fall back to the light effect.
    /// </summary>
    public override string GetDefaultHitEffect()
    {
        switch (this.Elemental)
        {
            case Elemental.Fire:
                return "particleTypeFire";
            case Elemental.Earth:
                return "particleTypeLand";
            case Elemental.Light:
                return "particleTypeLight";
            case Elemental.Water:
                return "particleTypeWater";
            case Elemental.Wind:
                return "particleTypeWind";
            default:
                return "particleTypeLight";
        }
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

    private void setDatas(JSONObject data)
    {
        if (data.Get("ChatColor") != null)
            ChatColor = data.GetString("ChatColor");

        // hitEffect is filled only when it is still null or empty after base.Init or base.Update;
        // for example, a Water dragon with no effect set gets particleTypeWater.
        if (string.IsNullOrEmpty(hitEffect))
            hitEffect = GetDefaultHitEffect();
    }
}
