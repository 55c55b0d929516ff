using UnityEngine;

/// <summary>
/// Lays its active children out in rows of m_maxPerLine cells; scrollViewItem is the cell template
/// callers instantiate under it.
/// </summary>
public class ScrollViewGrid : RHMonoBehaviour
{
    public GameObject scrollViewItem;
    public float m_cellWidth = 100f;
    public float m_cellHeight = 100f;
    public int m_maxPerLine = 5;

    public void reposition()
    {
        int i = 0;
        for (int c = 0; c < cacheTransform.childCount; ++c)
        {
            Transform child = cacheTransform.GetChild(c);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            int perLine = Mathf.Max(1, m_maxPerLine);
            child.localPosition = new Vector3((i % perLine) * m_cellWidth, -(i / perLine) * m_cellHeight, 0f);
            ++i;
        }
    }
}
