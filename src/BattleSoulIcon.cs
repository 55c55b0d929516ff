/*
 * Shows soul icons in a row. Each id that has table data gets a sprite made from its model
 * texture. Icons are spaced 0.3 apart and centred when there are two or three, and slots past the
 * last valid id are cleared, so icon needs at least as many entries as valid ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleSoulIcon : MonoBehaviour
{
	public SpriteRenderer[] icon;

	public void ShowIcon(List<int> soulIds)
	{
		int count = 0;
		for (int i = 0; i < soulIds.Count; i++) {
			SpiritData data = SpiritTable.GetData(soulIds[i]);
			if (data != null) {
				Texture2D texture = ResourcesManager.LoadAsset<Texture2D>(AssetManager.AssetBundleType.None, string.Format("DD/Soul/{0}", data.model));
				icon[count].sprite = Sprite.Create(texture,
				                                   new Rect(0, 0, texture.width, texture.height),
				                                   new Vector2(0.5f, 0.5f));
				count++;
			}
		}

		float size = 0.3f;
		float pos = 0;

		// A count of 3 starts at -0.3, giving -0.3, 0 and 0.3; a count of 2 gives -0.15 and 0.15;
		// any other count starts at 0.
		if (count == 2) {
			pos = size * -0.5f;

		} else if (count == 3) {
			pos = size * -1f;
		}

		for (int i = 0; i < icon.Length; i++) {
			icon[i].transform.localPosition = new Vector3(pos, 0, 0);
			pos += size;

			if (i >= count) {
				icon[i].sprite = null;
			}
		}
	}
}
