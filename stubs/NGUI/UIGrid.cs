// Stand-in for NGUI's UIGrid: Reposition lays the active children out in cells, in sibling order.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	// Cells per row (Horizontal) or column (Vertical); 0 = one line.
	public int maxPerLine;

	protected void Start()
	{
		Reposition();
	}

	public virtual void Reposition()
	{
		Transform t = transform;
		int x = 0;
		int y = 0;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(cellWidth * x, -cellHeight * y, child.localPosition.z);
			if (arrangement == Arrangement.Horizontal)
			{
				if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
			}
			else
			{
				if (++y >= maxPerLine && maxPerLine > 0) { y = 0; ++x; }
			}
		}
	}
}
