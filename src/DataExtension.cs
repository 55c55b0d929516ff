/*
 * These extension methods on UnitData build asset paths and names, switching to the "_10" variant
 * once enchant reaches 10. The Spine loaders format a path under DragonFront and load it through
 * ResourcesManager with AssetBundleType.None, and the string helpers apply the same suffix rule.
 * DragonData.GetModelPrefab builds its prefab path from GetModelName.
 */
using UnityEngine;

public static class DataExtension
{
    public static Spine.Unity.SkeletonDataAsset GetSpineData(this UnitData unitData, int enchant = 0)
    {
        // Enchant 9 loads DragonFront/{model}/skeleton_SkeletonData, while enchant 10 or 15 loads
        // the {model}_10 folder; negative values also take the base branch.
        if (enchant < 10)
            return ResourcesManager.LoadAsset<Spine.Unity.SkeletonDataAsset>(AssetManager.AssetBundleType.None, string.Format("DragonFront/{0}/skeleton_SkeletonData", unitData.model));
        else
            return ResourcesManager.LoadAsset<Spine.Unity.SkeletonDataAsset>(AssetManager.AssetBundleType.None, string.Format("DragonFront/{0}_10/skeleton_SkeletonData", unitData.model));
    }

    public static Spine.Unity.SkeletonDataAsset GetSpineData_Front(this UnitData unitData, int enchant = 0)
    {
        if (enchant < 10)
            return ResourcesManager.LoadAsset<Spine.Unity.SkeletonDataAsset>(AssetManager.AssetBundleType.None, string.Format("DragonFront/{0}_front/skeleton_SkeletonData", unitData.model));
        else
            return ResourcesManager.LoadAsset<Spine.Unity.SkeletonDataAsset>(AssetManager.AssetBundleType.None, string.Format("DragonFront/{0}_10_front/skeleton_SkeletonData", unitData.model));
    }

    public static string GetModelName(this UnitData unitData, int enchant = 0)
    {
        if (enchant < 10)
            return unitData.model;
        else
            return string.Format("{0}_10", unitData.model);
    }

    public static string GetSkinName(this UnitData unitData, int enchant = 0)
    {
        if (enchant < 10)
            return string.Format("{0}", unitData.skin);
        else
            return string.Format("{0}_10", unitData.skin);
    }

    /// <summary>
    /// For the front variant, the _10 suffix goes before _front, so skin "x" at enchant 12 gives
    /// "x_10_front".
    /// </summary>
    public static string GetSkinName_Front(this UnitData unitData, int enchant = 0)
    {
        if (enchant < 10)
            return string.Format("{0}_front", unitData.skin);
        else
            return string.Format("{0}_10_front", unitData.skin);
    }

    public static string GetIconName(this UnitData unitData, int enchant = 0)
    {
        if (enchant < 10)
            return unitData.IconFileName;
        else
            return string.Format("{0}_10", unitData.IconFileName);
    }
}
