// Stand-in for NGUI's UIScrollView: content bounds from its child widgets, kept inside its panel's clip region.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public OnDragNotification onDragFinished;
	UIPanel mPanel;

	public UIPanel panel
	{
		get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; }
	}

	// Box of the active widgets below this object, in this object's space (widgets centred on their position).
	public Bounds bounds
	{
		get
		{
			bool any = false;
			Vector3 min = Vector3.zero, max = Vector3.zero;
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
			{
				if (w.gameObject == gameObject) continue;
				Vector3 pos = Vector3.zero;
				Vector3 scale = Vector3.one;
				for (Transform t = w.transform; t != null && t != transform; t = t.parent)
				{
					pos = Vector3.Scale(pos, t.localScale) + t.localPosition;
					scale = Vector3.Scale(scale, t.localScale);
				}
				Vector3 half = new Vector3(w.width * scale.x * 0.5f, w.height * scale.y * 0.5f, 0f);
				Vector3 lo = pos - half, hi = pos + half;
				min = any ? new Vector3(Mathf.Min(min.x, lo.x), Mathf.Min(min.y, lo.y), 0f) : lo;
				max = any ? new Vector3(Mathf.Max(max.x, hi.x), Mathf.Max(max.y, hi.y), 0f) : hi;
				any = true;
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public bool shouldMoveVertically
	{
		get { return panel == null || bounds.size.y > panel.finalClipRegion.w - panel.clipSoftness.y * 2f; }
	}

	// Moves the content so it covers the clip region (or sits inside it when smaller); true if it moved.
	public bool RestrictWithinBounds(bool instant)
	{
		if (panel == null) return false;
		Bounds b = bounds;
		Vector4 r = panel.finalClipRegion;
		Vector2 soft = panel.clipping == UIDrawCall.Clipping.SoftClip ? panel.clipSoftness : Vector2.zero;
		Vector2 offset = new Vector2(
			Offset(b.min.x, b.max.x, r.x - r.z * 0.5f + soft.x, r.x + r.z * 0.5f - soft.x),
			Offset(b.min.y, b.max.y, r.y - r.w * 0.5f + soft.y, r.y + r.w * 0.5f - soft.y));
		if (offset.magnitude < 0.1f) return false;
		Vector3 to = transform.localPosition + new Vector3(offset.x, offset.y, 0f);
		if (instant)
		{
			transform.localPosition = to;
			panel.clipOffset -= offset;
		}
		else
		{
			SpringPanel.Begin(gameObject, to, 13f);
		}
		return true;
	}

	// Content smaller than the area is moved inside it; larger content is moved so it leaves no gap at an edge.
	static float Offset(float min, float max, float areaMin, float areaMax)
	{
		if (max - min <= areaMax - areaMin) return min < areaMin ? areaMin - min : (max > areaMax ? areaMax - max : 0f);
		if (min > areaMin) return areaMin - min;
		if (max < areaMax) return areaMax - max;
		return 0f;
	}
}
