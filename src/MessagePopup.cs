/*
 * Lists the user's messages in a recycling list view whose callbacks read DDUser.Instance.Messages
 * by index, and shows an empty placeholder when there are none. The first open on a device is
 * recorded in PlayerPrefs and reported once as a first-time event. Receive-all posts every message
 * id, removes the ids the server accepted and refreshes the list.
 */
using UnityEngine;
using System;

public class MessagePopup : PopupUI
{
	[Header( "Scroll View" )]
	public CUIListView m_ListView = null;
	public GameObject  m_emptyObject = null;

	public static string SAVE_FIRST_OPEN_MESSAGE_POPUP_KEY = "SaveFirstOpenMessagePopupKey";

	System.Collections.Generic.List<MessageCell> m_cells = new System.Collections.Generic.List<MessageCell>();

	/// <summary>
	/// Called by the list view for each visible row; index addresses DDUser.Instance.Messages, so
	/// the count reported below must match it.
	/// </summary>
	public void OnUpdateItem( int index, GameObject go )
	{
		MessageCell messageCell = go.GetComponent<MessageCell>();
		if( messageCell )
		{
			messageCell.Show( DDUser.Instance.Messages[index], this );
		}
	}

	public int OnGetItemCount()
	{
		return DDUser.Instance.Messages.Count;
	}

	public override void SetPopupInfo( PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null )
	{
		// The PlayerPrefs key makes the first-open event fire once per device.
		if( UnityEngine.PlayerPrefs.HasKey( SAVE_FIRST_OPEN_MESSAGE_POPUP_KEY ) == false )
		{
			UnityEngine.PlayerPrefs.SetInt( SAVE_FIRST_OPEN_MESSAGE_POPUP_KEY, 1 );
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience( "OpenFirstMessagePopup" );
		}

		if( m_ListView != null )
		{
			m_ListView.OnUpdateItem = OnUpdateItem;
			m_ListView.OnGetItemCount = OnGetItemCount;
			// The callbacks are assigned before Init so the list can query the count and fill
			// rows.
			m_ListView.Init();
		}
		UpdateEmpty();
		base.SetPopupInfo( popupType, popupData, okAction, cancelAction, param );
	}

	public override void Refresh()
	{
		base.Refresh();

		if( m_ListView != null )
		{
			m_ListView.Refresh();
		}
		UpdateEmpty();
	}

	public void UpdateEmpty()
	{
		if( m_emptyObject )
		{
			// The placeholder shows when the message list is empty.
			m_emptyObject.SetActive( 0 >= DDUser.Instance.Messages.Count );
		}
	}

	public void onClickAllReceive()
	{
		SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "btn_buy" );
		if( 0 < DDUser.Instance.Messages.Count )
		{
			if( Config.isServer )
			{
				// Ids are copied in list order so the whole current list is requested in one post.
				int[] a_msg_ids = new int[DDUser.Instance.Messages.Count];
				for( int i = 0; i < DDUser.Instance.Messages.Count; ++i )
				{
					a_msg_ids[i] = DDUser.Instance.Messages[i].id;
				}

				DDUser.Instance.SynchronizationPost( Config.URL_MESSAGE_RECEIVE_ALL, new System.Collections.Generic.Dictionary<string, object>() { { "messages", a_msg_ids } }, delegate ( DDWWW.HttpStatus httpStatus, JSONObject data )
				{
					if( data.GetInt( "success" ) == 1 )
					{
						JSONObject a_json_result = data.GetJSONObject( "result" );
						if( a_json_result != null )
						{	
							// Only the ids the server lists as accepted are removed, so the rest
							// stay in the list.
							System.Collections.Generic.List<int> msgs = a_json_result.GetList<int>( "acceptedMessages" );
							DDUser.Instance.RemoveMessages( msgs );
						}

						// Runs on any success reply, even without a result object, which redraws
						// the list and the placeholder.
						Refresh();
					}
				}, true );
			}
		}
	}
}
