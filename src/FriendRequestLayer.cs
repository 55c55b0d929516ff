/*
 * Pending friend-request panel built on the base list layer. Rows come from
 * FriendManager.FriendRequestList, and the row count and count label come from FriendRequestDict.
 * An empty marker is shown when that dictionary holds no entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendRequestLayer : FriendLayer
{
    public override void OnUpdateItem(int index, GameObject go)
    {
        List<KeyValuePair<int, Friend>> list = FriendManager.Instance.FriendRequestList;

        // Rows are filled only when the list has entries, and index is used directly against that
        // list.
        if (0 < list.Count)
        {
            FriendRequestCell cell = go.GetComponent<FriendRequestCell>();

            if (cell)
            {
                cell.Show(list[index].Value, this);
            }
        }
    }

    public override int OnGetItemCount()
    {
        return FriendManager.Instance.FriendRequestDict.Count;
    }

    public override void UpdateCountText()
    {
        base.UpdateCountText();

        if (m_countLabel)
        {
            m_countLabel.text = string.Format(LangPack.Get("FriendRequestCount"), FriendManager.Instance.FriendRequestDict.Count);
        }

        if (m_emptyObject)
        {
            m_emptyObject.SetActive(0 >= FriendManager.Instance.FriendRequestDict.Count);
        }
    }
}
