/*
 * A search-result cell that shows a found user. The player can view that user's collection or send
 * them a friend request. A request the server accepts with success == 1 refreshes the owning
 * layer, so the list can redraw.
 */
using UnityEngine;

public class FriendSearchCell : MonoBehaviour
{
	public FriendInfoUI m_friendInfoUI;

	private Friend m_friend = null;
    private FriendLayer m_layer = null;

	public void Show(Friend friend, FriendLayer layer)
	{
		m_friend = friend;
		m_layer = layer;

		if (m_friendInfoUI)
			m_friendInfoUI.Show(friend);
	}

	public void onClickInfo()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

		if (null != m_friend) 
		{
			FriendManager.ShowFriendCollect(m_friend.userId);
		}
	}

	public void onClickRequest()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

		if(Config.isServer && m_friend != null)
		{
			// The request is addressed by the found user's userId. Accept and decline, by
			// contrast, send the request's own id.
			DDWWW.Instance.Post(
				Config.URL_FRIEND_REQUEST,
				new System.Collections.Generic.Dictionary<string, object>()
				{
					{"userId", m_friend.userId},
				},
				(httpStatus, data) =>
				{
					if (data.GetInt("success") == 1)
					{
						JSONObject result = data.GetJSONObject("result");

						if(m_layer)
							m_layer.Refresh();
					}
				}, true);
		}
	}
}
