/*
 * Runs PvP matchmaking through a status value. Search and JoinRoom post once and, on success, go
 * straight to matched. CreateRoom posts, shows the room code and waits in CreateRoom until
 * OnRoomJoined brings the match. matched hides the menu, turns emoticons on and raises OnMatched
 * with the server's result. Failures put status back to None, and ShowMenuPopup and AllHide reset
 * status, the room display and the emoticons together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SA.Common.Pattern;

/// <summary>
/// Colosseum matchmaking: random match with a bet, or a friendly room by code. A match found by the
/// server (for a room's creator, told over the socket) is handed on through OnMatched.
/// </summary>
public class PvpUI : UI_Singleton<PvpUI>
{
    /// <summary>
    /// None means idle, Search means a search or join request is pending, CreateRoom means waiting
    /// in an own room, and Battle means matched.
    /// </summary>
    public enum Status
    {
        None,
        Search,
        CreateRoom,
        Battle,
    }

    public GameObject m_roomObject;
    public UILabel m_roomIdLabel;

    public ColosseumMenuPopup MenuPopup;

    public Status status { get; protected set; }

    /// <summary>
    /// Search sets this from its argument and JoinRoom resets it to None; CreateRoom leaves it as
    /// it was.
    /// </summary>
    public BettingType bettingType { get; protected set; }

    public event Action<JSONObject> OnMatched;

    public void ShowMenuPopup()
    {
        status = Status.None;
        showRoom(null);
        showEmoticon(false);
        // A menu destroyed elsewhere reads as false in Unity's check, so a stale reference still
        // lets a new menu open.
        if (!MenuPopup)
        {
            MenuPopup = PopupUI.ShowPopup(PopupType.ColosseumMenuPopup) as ColosseumMenuPopup;
        }
    }

    public void HideMenuPopup()
    {
        if (MenuPopup)
        {
            MenuPopup.HideUI();
        }
        // The reference is cleared even when the popup was already gone, so the next ShowMenuPopup
        // opens a fresh menu.
        MenuPopup = null;
    }

    public void AllHide()
    {
        HideMenuPopup();
        showRoom(null);
        showEmoticon(false);
        status = Status.None;
    }

    /// <summary>
    /// A match needs at least one placed dragon; otherwise the player is told so.
    /// </summary>
    public bool ValidDispositionDragons()
    {
        if (0 < DDUser.Instance.GetDispositionDragonCount())
        {
            return true;
        }
        var data = new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get("DungeonMinDispositionDragonAlert"), LangPack.Get("Confirm"), string.Empty, CommonConfirmPopup.Type.Confirm);
        PopupUI.ShowPopup(PopupType.CommonConfirmPopup, data);
        return false;
    }

    public void Search(BettingType bettingType, int value, Action<bool> callback)
    {
        // On failure this returns early, calls back false and leaves status unchanged, without
        // posting.
        if (!ValidDispositionDragons())
        {
            if (callback != null) callback(false);
            return;
        }
        this.bettingType = bettingType;
        status = Status.Search;
        post(Config.URL_PVP_SEARCH, new Dictionary<string, object>() { { "bettingType", (int)bettingType }, { "value", value } }, callback);
    }

    public void CreateRoom(Action<bool> callback)
    {
        if (!ValidDispositionDragons())
        {
            if (callback != null) callback(false);
            return;
        }
        status = Status.CreateRoom;
        Singleton<DDWWW>.Instance.Post(Config.URL_PVP_CREATE_ROOM, null, delegate (DDWWW.HttpStatus httpStatus, JSONObject data)
        {
            bool success = data.GetInt("success") == 1;
            // The room code comes from result.roomId. With no result, status drops back to None.
            JSONObject result = success ? data.GetJSONObject("result") : null;
            if (result != null)
            {
                showRoom(result.GetString("roomId"));
            }
            else
            {
                status = Status.None;
            }
            if (callback != null) callback(success);
        }, true);
    }

    public void JoinRoom(string roomId, Action<bool> callback)
    {
        // A room join carries no bet, so bettingType is reset to None and status reuses Search
        // while the request is pending.
        bettingType = BettingType.None;
        status = Status.Search;
        post(Config.URL_PVP_JOIN_ROOM, new Dictionary<string, object>() { { "roomId", roomId } }, callback);
    }

    /// <summary>
    /// Leaves a created room nobody has joined yet.
    /// </summary>
    public void onClickCancelRoom()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        // The cancel is posted without a callback and the menu returns at once, without waiting
        // for the reply. ShowMenuPopup also sets status to None and hides the room.
        Singleton<DDWWW>.Instance.Post(Config.URL_PVP_CANCEL_ROOM, null, null, true);
        ShowMenuPopup();
    }

    /// <summary>
    /// A friend joined the created room: the socket's notice carries the same match.
    /// </summary>
    public void OnRoomJoined(JSONObject result)
    {
        // This is ignored unless the client is waiting in its own room, so a notice arriving after
        // a cancel or another match does nothing.
        if (status == Status.CreateRoom)
        {
            showRoom(null);
            matched(result);
        }
    }

    void post(string url, Dictionary<string, object> body, Action<bool> callback)
    {
        Singleton<DDWWW>.Instance.Post(url, body, delegate (DDWWW.HttpStatus httpStatus, JSONObject data)
        {
            // Shared by Search and JoinRoom. The server answers with the match itself, so a
            // success goes straight to matched and a failure turns emoticons off.
            bool success = data.GetInt("success") == 1;
            if (success)
            {
                matched(data.GetJSONObject("result"));
            }
            else
            {
                status = Status.None;
                showEmoticon(false);
            }
            if (callback != null) callback(success);
        }, true);
    }

    void matched(JSONObject result)
    {
        // Status becomes Battle before OnMatched handlers run, so they already see it.
        status = Status.Battle;
        showEmoticon(true);
        HideMenuPopup();
        if (OnMatched != null)
        {
            OnMatched(result);
        }
    }

    void showEmoticon(bool show)
    {
        // The manager flag and EmoticonUI are always switched together.
        EmoticonManager.Instance.Enalbed = show;
        if (show)
        {
            UI_Singleton<EmoticonUI>.Instance.Show();
        }
        else
        {
            UI_Singleton<EmoticonUI>.Instance.Hide();
        }
    }

    void showRoom(string roomId)
    {
        if (m_roomObject)
        {
            // A null id hides the room panel. The label keeps its last code, because it is only
            // written for a non-null id.
            m_roomObject.SetActive(roomId != null);
        }
        if (m_roomIdLabel && roomId != null)
        {
            m_roomIdLabel.text = roomId;
        }
    }
}
