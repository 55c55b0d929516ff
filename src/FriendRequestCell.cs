/*
 * A list cell for one incoming friend request. Show stores the request and its owning layer. The
 * info button opens that user's collection. Accept and decline post the request's id to the server
 * and refresh the layer when the server reports success.
 */
using UnityEngine;

public class FriendRequestCell : MonoBehaviour
{
	public FriendInfoUI m_friendInfoUI;

	private Friend m_friend = null;
	private FriendLayer m_layer= null;

	/// <summary>
	/// Call this before any click handler. Until then m_friend is null, so the handlers make no
	/// info or server call.
	/// </summary>
	public void Show(Friend friend, FriendLayer layer)
	{
		m_friend = friend;
		m_layer = layer;

		if(m_friendInfoUI)
			m_friendInfoUI.Show(friend);	
	}

	public void onClickInfo()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

		if(m_friend != null)
			FriendManager.ShowFriendCollect(m_friend.userId);		
	}

	public void onClickAccept()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

		// The request's id (m_friend.id) identifies what is accepted, not the sender's userId.
		if(Config.isServer && m_friend != null)
		{
			DDWWW.Instance.Post(
				Config.URL_FRIEND_ACCEPT,
				new System.Collections.Generic.Dictionary<string, object>()
				{
				{"requestId", m_friend.id},
				{"accept", true},
				},
				(httpStatus, data) =>
				{
					if (data.GetInt("success") == 1)
					{
						JSONObject result = data.GetJSONObject("result");

						// The layer is refreshed only when success == 1, so the list follows the
						// server's state.
						if (m_layer)
							m_layer.Refresh();
					}
				}, true);
		}
	}

	public void onClickDelete()
	{
		// Declining uses the same endpoint as accepting, with accept set to false.
		if(Config.isServer && m_friend != null)
		{
			DDWWW.Instance.Post(
				Config.URL_FRIEND_ACCEPT,
				new System.Collections.Generic.Dictionary<string, object>()
				{
					{"requestId", m_friend.id},
					{"accept", false},
				},
				(httpStatus, data) =>
				{
					if (data.GetInt("success") == 1)
					{
						JSONObject result = data.GetJSONObject("result");

						if (m_layer)
							m_layer.Refresh();
					}
				}, true);
		}
	}
}
