// Stand-in for NGUI's UISprite: holds its atlas and sprite name; blank atlases keep the widget's size.
public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	public UISpriteData GetAtlasSprite()
	{
		UISpriteData data = atlas != null ? atlas.GetSprite(spriteName) : null;
		return data ?? new UISpriteData { name = spriteName, width = width, height = height };
	}

	public override void MakePixelPerfect()
	{
		UISpriteData data = GetAtlasSprite();
		width = data.width;
		height = data.height;
	}
}
