/*
 * Static loader over Resources that caches atlases by name. LoadAtlas reuses a cached atlas unless
 * Unity has since destroyed it. UnloadAtlasTexture drops the entry and asks Unity to free assets
 * nothing references.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads assets from Resources and keeps loaded atlases until their texture is unloaded.
/// </summary>
public static class ResourcesManager
{
	static Dictionary<string, UIAtlas> s_atlases = new Dictionary<string, UIAtlas>();

	public static T LoadAsset<T>(AssetManager.AssetBundleType type, string path) where T : Object
	{
		// type is ignored here, so every asset comes from Resources.
		return Resources.Load(path, typeof(T)) as T;
	}

	public static UIAtlas LoadAtlas(string name)
	{
		UIAtlas atlas;
		// The Unity null check also catches a cached atlas whose object was destroyed, forcing a
		// reload.
		if (false == s_atlases.TryGetValue(name, out atlas) || atlas == null)
		{
			atlas = LoadAsset<UIAtlas>(AssetManager.AssetBundleType.None, name);
			if (atlas != null)
			{
				// Failed loads are not cached, so the next call tries again.
				s_atlases[name] = atlas;
			}
		}
		return atlas;
	}

	public static void UnloadAtlasTexture(string name)
	{
		if (s_atlases.Remove(name))
		{
			Resources.UnloadUnusedAssets();
		}
	}
}
