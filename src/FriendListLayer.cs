/*
 * Friends-list panel that fills each row from FriendManager's FriendList and shows the friend
 * count and an empty marker. It enables a send-to-all button when FriendManager reports that
 * points can be sent. The send-to-all click collects the ids of friends whose ValidSendPoint is
 * true and posts them in one request, then refreshes the panel when the server answers with
 * success 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendListLayer : FriendLayer
{
    public dhUIButton m_allSendButton;

    public override void OnUpdateItem(int index, GameObject go)
    {
        List<KeyValuePair<int, Friend>> list = FriendManager.Instance.FriendList;

        // The row count comes from FriendListDict while rows read FriendList; index is used
        // directly, so it has to stay below FriendList.Count.
        if (0 < list.Count)
        {
            FriendListCell cell = go.GetComponent<FriendListCell>();

            if (cell)
            {
                cell.Show(list[index].Value, this);
            }
        }
    }

    public override int OnGetItemCount()
    {
        return FriendManager.Instance.FriendListDict.Count;
    }

    public override void UpdateCountText()
    {
        base.UpdateCountText();

        if (m_countLabel)
        {
            m_countLabel.text = string.Format(LangPack.Get("FriendListCount"), FriendManager.Instance.FriendListDict.Count);
        }

        if(m_emptyObject)
        {
            // The marker is shown only when the dictionary count is zero or less.
            m_emptyObject.SetActive(0 >= FriendManager.Instance.FriendListDict.Count);
        }

        if(m_allSendButton)
        {
            m_allSendButton.Enabled = FriendManager.Instance.ValidFriendPoints();
        }
    }

    public void onClickAllSendPoint()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        // Nothing is sent when Config.isServer is false, and no request goes out when no friend
        // passes ValidSendPoint.
        if (Config.isServer)
        {
            if (0 < FriendManager.Instance.FriendListDict.Count)
            {
                List<int> friends = new List<int>();

                foreach (KeyValuePair<int, Friend> kvp in FriendManager.Instance.FriendListDict)
                {
                    if (kvp.Value.ValidSendPoint())
                    {
                        friends.Add(kvp.Value.id);
                    }
                }

                if(0 < friends.Count)
                {
                    DDWWW.Instance.Post(Config.URL_FRIEND_SEND_POINT, new Dictionary<string, object>() { { "friendIds", friends } }, (DDWWW.HttpStatus httpStatus, JSONObject data) =>
                    {
                        if (data.GetInt("success") == 1)
                        {
                            JSONObject result = data.GetJSONObject("result");
                            // Refresh redraws the rows and reruns UpdateCountText, which also
                            // re-evaluates the send-to-all button.
                            Refresh();
                        }
                    });
                }
            }
        }
    }
}
