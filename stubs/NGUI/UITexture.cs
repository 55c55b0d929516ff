// Stand-in for NGUI's UITexture: a widget showing a texture (nothing is drawn).
public class UITexture : UIWidget
{
}
