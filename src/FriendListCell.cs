/*
 * Shows one friend row with info, a send-point button, and actions to view the friend's
 * collection, delete the friend or send points. Delete and send post to the server only when
 * Config.isServer is set. On a success flag of 1 they ask the owning layer to refresh the list,
 * and send also re-checks this row's button.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendListCell : MonoBehaviour
{
    public FriendInfoUI m_friendInfoUI;

    public dhUIButton m_sendButton;

    private Friend m_friend = null;
    private FriendLayer m_layer = null;

    public void Show(Friend friend, FriendLayer layer)
    {
        m_friend = friend;
        m_layer = layer;

        if (m_friendInfoUI)
            m_friendInfoUI.Show(friend);

        Refresh();
    }

    public void Refresh()
    {
        if (m_friend && m_sendButton)
        {
            // The button is enabled only while the friend reports that points can be sent.
            m_sendButton.Enabled = m_friend.ValidSendPoint();
        }
    }

    public void onClickInfo()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        if (m_friend)
        {
            FriendManager.ShowFriendCollect(m_friend.userId);
        }
    }

    public void onClickDelete()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        if (Config.isServer && m_friend)
        {
            Dictionary<string, object> parms = new Dictionary<string, object>();
            parms.Add("friendId", m_friend.id);

            DDWWW.Instance.Post(Config.URL_FRIEND_DELETE, parms, (httpStatus, data) =>
            {
                // Anything other than success == 1 leaves the UI unchanged.
                if (data.GetInt("success") == 1)
                {
                    JSONObject result = data.GetJSONObject("result");

                    if (m_layer)
                        m_layer.Refresh();
                }
            }, true);
        }
    }

    public void onClickSend()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        if (Config.isServer && m_friend)
        {
            // The endpoint takes an array of friend ids, so a single id is wrapped.
            int[] ids = new int[] {m_friend.id};

            Dictionary<string, object> parms = new Dictionary<string, object>();
            parms.Add("friendIds", ids);

            DDWWW.Instance.Post(Config.URL_FRIEND_SEND_POINT, parms, (httpStatus, data) =>
            {
                if (data.GetInt("success") == 1)
                {
                    JSONObject result = data.GetJSONObject("result");

                    if (m_layer)
                        m_layer.Refresh();

                    // Re-evaluates the send button after the send succeeds.
                    Refresh();
                }
            }, true);
        }
    }
}
