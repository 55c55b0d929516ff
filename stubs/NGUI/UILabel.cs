// Stand-in for NGUI's UILabel: holds its text and font; printedSize is estimated from the text.
using UnityEngine;

public class UILabel : UIWidget
{
	// Glyph size the estimate uses, as there is no font to measure.
	const int GlyphSize = 20;

	public string text = "";
	public Font trueTypeFont;

	public Vector2 printedSize
	{
		get
		{
			if (string.IsNullOrEmpty(text)) return Vector2.zero;
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
			return new Vector2(longest * GlyphSize * 0.5f, lines.Length * GlyphSize);
		}
	}
}
