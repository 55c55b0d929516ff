/*
 * Keeps a rolling log of at most MAX_LINE_COUNT lines in one label. Add appends a line to the log.
 * AddLocal does the same, then shows the text in a floating cell taken from a reusable pool.
 * Before that cell is shown, every cell already showing is moved up.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Chat log of server notices and the player's own gains. Own lines also pop up as LocalChatCells
/// that fade out, newer ones pushing older ones up.
/// </summary>
public class ChatUI : UI_Singleton<ChatUI>
{
    public const int MAX_LINE_COUNT = 30;

    public GameObject m_panel;
    public UILabel m_logLabel;
    public Transform m_localParent;
    public GameObject m_localChatCellPrefab;

    List<string> m_lines = new List<string>();
    List<LocalChatCell> m_localCells = new List<LocalChatCell>();

    public void Show()
    {
        if (m_panel)
        {
            m_panel.SetActive(true);
        }
        refreshLog();
    }

    public void Add(string s)
    {
        m_lines.Add(s);
        // Dropping the oldest line keeps the newest 30, so the 31st Add removes the first line.
        if (MAX_LINE_COUNT < m_lines.Count)
        {
            m_lines.RemoveAt(0);
        }
        refreshLog();
    }

    public void AddLocal(string s)
    {
        Add(s);

        if (!m_localChatCellPrefab)
        {
            return;
        }
        LocalChatCell cell = null;
        // One pass moves up every cell that is showing and picks the first hidden cell for reuse.
        // The new text goes into the picked cell only after this loop, so that cell is not moved
        // up itself.
        foreach (LocalChatCell c in m_localCells)
        {
            if (c.status == LocalChatCell.Status.Show)
            {
                c.UpPosition();
            }
            else if (!cell)
            {
                cell = c;
            }
        }
        if (!cell)
        {
            GameObject obj = Instantiate(m_localChatCellPrefab) as GameObject;
            cell = obj.GetComponent<LocalChatCell>();
            // If the prefab has no LocalChatCell, the text appears only in the log.
            if (!cell)
            {
                return;
            }
            cell.cacheTransform.parent = m_localParent ? m_localParent : transform;
            cell.cacheTransform.localScale = Vector3.one;
            m_localCells.Add(cell);
        }
        cell.Show(s);
    }

    void refreshLog()
    {
        if (m_logLabel)
        {
            // Lines are joined with newlines, oldest first.
            m_logLabel.text = string.Join("\n", m_lines.ToArray());
        }
    }
}
