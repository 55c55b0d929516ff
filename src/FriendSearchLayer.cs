/*
 * Friend search panel whose rows and count come from FriendManager's search results, while the
 * text input drives a clear button and submits searches. Submit calls FindFriend with the typed
 * text and, on success, refreshes the list and hides the count label; Clear shows that label
 * again. A submit is acted on only after the input has changed at least once.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendSearchLayer : FriendLayer
{
    public GameObject m_removeObject;

    [Header("Input")]
    public UIInput m_input;
    

    /// <summary>
    /// Set by the first onChangeInput call and never reset here; until then onSubmitInput ignores
    /// every submission.
    /// </summary>
    bool isFirstInputChange = false;

    public override void OnUpdateItem(int index, GameObject go)
    {
        List<KeyValuePair<int, Friend>> list = FriendManager.Instance.FriendSearchList;

        if (0 < list.Count)
        {
            FriendSearchCell cell = go.GetComponent<FriendSearchCell>();

            if (cell)
            {
                cell.Show(list[index].Value, this);
            }
        }
    }

    public override int OnGetItemCount()
    {
        return FriendManager.Instance.FriendSearchDict.Count;
    }

    public override void UpdateCountText()
    {
        base.UpdateCountText();

        if (m_countLabel)
        {
            m_countLabel.text = string.Format(LangPack.Get("FriendRecommendCount"), FriendManager.Instance.FriendSearchDict.Count);
        }

        if (m_emptyObject)
        {
            m_emptyObject.SetActive(0 >= FriendManager.Instance.FriendSearchDict.Count);
        }
    }

    public override void Clear()
    {
        base.Clear();

        if (m_countLabel)
        {
            m_countLabel.cachedGameObject.SetActive(true);
        }
    }

    public void onChangeInput()
    {
        if (isFirstInputChange == false)
        {
            isFirstInputChange = true;
        }

        if(m_removeObject)
        {
            // The clear button is visible only while the input holds text.
            m_removeObject.SetActive(0 < m_input.value.Length);
        }
    }

    public void onSubmitInput()
    {
        if(isFirstInputChange == true)
        {
            // Empty text sends no search.
            if (0 < m_input.value.Length)
            {
                Debug.Log(m_input.value);

                FriendManager.Instance.FindFriend(m_input.value, delegate(bool success)
                {
                    if(success)
                    {
                        Refresh();

                        if (m_countLabel)
                        {
                            // The count label stays hidden while search results are shown, until
                            // Clear turns it back on.
                            m_countLabel.cachedGameObject.SetActive(false);
                        }
                    }
                }
                );
            }
        }
    }

    public void onClickRemove()
    {
        if (m_input)
        {
            // Only empties the input field; the result list and count label are left as they are.
            m_input.value = string.Empty;
        }
    }
}
