// Stands in for 2D Toolkit's text mesh: holds its text; bounds estimated from the character count.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = string.Empty;
	public float characterWidth = 0.1f;
	public float lineHeight = 0.15f;

	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = (str ?? string.Empty).Split('\n');
		int width = 0;
		foreach (string line in lines)
		{
			width = Mathf.Max(width, line.Length);
		}
		return new Bounds(Vector3.zero, new Vector3(width * characterWidth, lines.Length * lineHeight, 0f));
	}
}
