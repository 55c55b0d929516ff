/*
 * Keeps three caches of Friend entries keyed by user id: the friend list, search results and
 * incoming requests. Each Get or Find method clears its cache, then, only when Config.isServer is
 * set, posts to a server URL through DDWWW and reports success to the caller. The post callbacks
 * never fill the caches; entries come only through the Update methods, which merge JSON items into
 * the matching dictionary. ShowFriendCollect works apart from the caches and shows another user's
 * dragon collection in a popup. Instance is created lazily and Destroy discards it, with its
 * caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Pattern;

public class FriendManager : Nullable
{
	#region Friend List
	private Dictionary<int, Friend> m_friendListDict = new Dictionary<int, Friend>();
	public Dictionary<int, Friend> FriendListDict {
		get { return m_friendListDict; }
	}
	public List<KeyValuePair<int, Friend>> FriendList {
		get {
			// Builds a new list on each access, so changing it leaves the dictionary untouched.
			return new List<KeyValuePair<int, Friend>>(FriendListDict);
		}
	}

	public void GetFriendList(Action<bool> finishedCallback)
	{
		// The cache is emptied even when Config.isServer is false, and then the callback is never
		// called.
		FriendListDict.Clear();

		if(Config.isServer){
			Singleton<DDWWW>.Instance.Post(Config.URL_FRIEND_GET_LIST, null,
			                               delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
			               {
				// httpStatus is ignored; the result is true only when the reply's "success" field
				// equals 1.
				if(finishedCallback != null)
						finishedCallback(1 == data.GetInt("success"));
			               },
			               true);
		}
	}

	public void UpdateFriendList(List<JSONObject> list)
	{
		for (int i=0; i<list.Count; i++) {
			// Null items are skipped inside UpdateFriend.
			UpdateFriend(list[i] as JSONObject);
		}
	}
	
	public void UpdateFriend(JSONObject json)
	{
		if(json != null){
			int userId = json.GetInt("userId");
			if(FriendListDict.ContainsKey(userId)){
				// isDel is read only when the field is present. An item flagged isDel for a user
				// not yet cached goes to the add branch below.
				if(json.Get("isDel")!=null && json.GetBoolean("isDel")){
					FriendListDict.Remove(userId);
				}
				else
				{
					FriendListDict[userId].Update(json);
				}
			}
			else{
				// Example: items for user 7 arrive three times, plain, plain, then isDel true; the
				// first adds the entry, the second updates it, the third removes it.
				FriendListDict.Add(userId, new Friend(json));
			}
		}
	}

	public bool ValidFriendPoints()
	{
		// Returns on the first friend whose ValidSendPoint is true; an empty cache gives false.
		foreach(KeyValuePair<int, Friend> pair in FriendListDict) {
			if(pair.Value != null && pair.Value.ValidSendPoint())
				return true;
		}
		return false;
	}
	#endregion

	#region Friend Search List
	private Dictionary<int, Friend> m_friendSearchDict = new Dictionary<int, Friend>();
	public Dictionary<int, Friend> FriendSearchDict {
		get { return m_friendSearchDict; }
	}
	public List<KeyValuePair<int, Friend>> FriendSearchList {
		get {
			return new List<KeyValuePair<int, Friend>>(FriendSearchDict);
		}
	}
	/// <summary>
	/// Same flow as GetFriendList, posted to the suggestion URL and feeding the search cache.
	/// </summary>
	public void GetFriendSearchList(Action<bool> finishedCallback)
	{
		FriendSearchDict.Clear();

		if(Config.isServer) {
			Singleton<DDWWW>.Instance.Post(Config.URL_FRIEND_SUGGEST, null,
			                               delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
			               {
				if(finishedCallback != null)
						finishedCallback(1 == data.GetInt("success"));
			               },
			               true);
		}
	}
	
	/// <summary>
	/// Merges the same way as UpdateFriendList, but into the search cache.
	/// </summary>
	public void UpdateSearchFriendList(List<JSONObject> list)
	{
		for (int i=0; i<list.Count; i++) {
			UpdateSearchFriend(list[i] as JSONObject);
		}
	}
	
	public void UpdateSearchFriend(JSONObject json)
	{
		if(json != null){
			int userId = json.GetInt("userId");
			if(FriendSearchDict.ContainsKey(userId)){
				if(json.Get("isDel")!=null && json.GetBoolean("isDel")){
					FriendSearchDict.Remove(userId);
				}
				else{
					FriendSearchDict[userId].Update(json);
				}
			}
			else{
				FriendSearchDict.Add(userId, new Friend(json));
			}
		}
	}
	
	public void FindFriend(string name, Action<bool> finishedCallback)
	{
		// Clearing here means search results replace any earlier suggestions rather than mixing
		// with them.
		FriendSearchDict.Clear();

		if(Config.isServer) {
			Singleton<DDWWW>.Instance.Post(Config.URL_FRIEND_FIND,
			                               new Dictionary<String, System.Object>() {
				{"name", name}
			}, 
			                               delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
			               {
				if(finishedCallback != null)
						finishedCallback(1 == data.GetInt("success"));
			               },
			               true);
		}
	}

	#endregion

	#region Friend Request List
	private Dictionary<int, Friend> m_friendRequestDict = new Dictionary<int, Friend>();
	public Dictionary<int, Friend> FriendRequestDict {
		get { return m_friendRequestDict; }
	}
	public List<KeyValuePair<int, Friend>> FriendRequestList {
		get {
			return new List<KeyValuePair<int, Friend>>(FriendRequestDict);
		}
	}
	/// <summary>
	/// Same flow as GetFriendList, for the request cache.
	/// </summary>
	public void GetFriendRequestList(Action<bool> finishedCallback)
	{
		FriendRequestDict.Clear();
		
		if(Config.isServer){
			Singleton<DDWWW>.Instance.Post(Config.URL_FRIEND_GET_REQUEST_LIST, null,
			                               delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
			               {
				if(finishedCallback != null)
						finishedCallback(1 == data.GetInt("success"));
			               },
			               true);
		}
	}

	public void UpdateRequestFriendList(List<JSONObject> list)
	{
		for (int i=0; i<list.Count; i++) {
			UpdateRequestFriend(list[i] as JSONObject);
		}
	}
	
	public void UpdateRequestFriend(JSONObject json)
	{
		if(json != null){
			int userId = json.GetInt("userId");
			if(FriendRequestDict.ContainsKey(userId)){
				if(json.Get("isDel")!=null && json.GetBoolean("isDel")){
					FriendRequestDict.Remove(userId);
				}
				else{
					FriendRequestDict[userId].Update(json);
				}
			}
			else{
				FriendRequestDict.Add(userId, new Friend(json));
			}
		}
	}

	#endregion

	/// <summary>
	/// Posts the given user id, and on success turns result.friendDragonCollects into DragonCollect
	/// entries keyed by dragonId, merging repeats with Update. The popup opens only when success is
	/// 1 and that list is present.
	/// </summary>
	public static void ShowFriendCollect(int userID )
	{
		if(Config.isServer){
			Singleton<DDWWW>.Instance.Post(Config.URL_FRIEND_INVITE,
			                               new Dictionary<String,System.Object>{
				{"userId", userID}
			}, 
			                               delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
			               {
				if(data.GetInt("success")==1) {
					JSONObject result = data.GetJSONObject("result");
					if(result != null && result.Get("friendDragonCollects") != null)	{
						List<JSONObject> list = result.GetJSONList("friendDragonCollects");
						
						Dictionary<int, DragonCollect> collectDict = new Dictionary<int, DragonCollect>();
						for (int i=0; i<list.Count; i++) {
							JSONObject tmp = list[i].GetJSONObject(string.Empty);
							int dragonId = list[i].GetInt("dragonId");
							if(collectDict.ContainsKey(dragonId)){
								collectDict[dragonId].Update(list[i]);
							}
							else{
								collectDict.Add(dragonId, new DragonCollect(list[i]));
							}
						}

						// The false flag is passed as-is to CollectionPopupData.
						CollectionPopupData popupData = new CollectionPopupData(collectDict, false);
						
						PopupUI.ShowPopup(PopupType.CollectionPopup, popupData, null, null);
					}
				}
			               },
			               true);
		}
	}

	public static void Destroy()
	{
		// The next Instance access builds a new manager with empty caches.
		_instance = null;
		
		GC.Collect();
	}
	
	#region Singleton
	private static FriendManager _instance = null;
	
	public static FriendManager Instance {
		get {
			if(_instance == null) {
				_instance = new FriendManager();
			}
			
			return _instance;
		}
	}
	#endregion
}
