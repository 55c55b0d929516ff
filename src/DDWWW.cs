/*
 * Sends encrypted JSON POST requests to the game server one at a time and applies each response to
 * client state. Post either starts a GetText coroutine or, while one is in flight, queues a
 * PostObject. GetText decrypts the reply, shows server messages, and routes recognised result keys
 * to DDUser, Wealth and FriendManager. It then calls the caller's callback and starts the next
 * queued post. Each in-flight request registers a NetworkDelayObject that Update checks against
 * the timeout, and LoadServerDatas steps an iterator by hand to issue the startup requests in
 * order, advancing only when NextStepLoadServerData is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DDWWW : SA.Common.Pattern.Singleton<DDWWW>
{
    /// <summary>
    /// Pending requests, one per running GetText, each stamped with its start time; static, so
    /// shared by every instance, and scanned by Update for timeouts.
    /// </summary>
    static List<NetworkDelayObject> m_networkDelays = new List<NetworkDelayObject>();
    /// <summary>
    /// Seconds a request may stay pending before Update shows the reconnect popup; the test is
    /// strictly greater, so a request 50 seconds old passes and one 51 seconds old trips it.
    /// </summary>
    public static int NETWORK_TIMEOUT_SECOND = 50;

    /// <summary>
    /// Only Ok is passed to callbacks by GetText; the other values are not produced in this class.
    /// </summary>
    public enum HttpStatus
    {
        Ok = 200,
        BadRequest = 400,
        Forbidden = 403,
        NotFound = 404,

        ServerException = 500,
        Unknown = 9999,
        Timeout = 10000,
    }
    public delegate void CallbackJSON(HttpStatus httpStatus, JSONObject data);

    // Post type
    public enum RequestStatus
    {
        Wait = 0,
        Finished = 1,
    }
    /// <summary>
    /// Wait while a GetText coroutine is running; Post queues instead of sending in that state,
    /// which keeps at most one request in flight.
    /// </summary>
    RequestStatus requestStatus = RequestStatus.Finished;
    Queue<PostObject> postQueue = new Queue<PostObject>();

    /// <summary>
    /// Drops every queued request and marks the channel free, so the next Post sends immediately;
    /// callbacks of dropped requests are never called.
    /// </summary>
    public void ClearPostQueue()
    {
        postQueue.Clear();
        requestStatus = RequestStatus.Finished;
    }
    public int PostQueueCount
    {
        get
        {
            return postQueue.Count;
        }
    }
    /// <summary>
    /// Keeps the singleton alive across scene loads so the queue and running coroutines survive
    /// scene changes.
    /// </summary>
    void Start()
    {
        GameObject.DontDestroyOnLoad(this);
    }

    public void Post(string url, Dictionary<string, object> paramData, CallbackJSON callback, bool showIndicator = true)
    {
        // Queued requests keep their original arguments and are replayed through Post, so the
        // sync-item substitution and encryption happen only when they are dequeued.
        if (requestStatus == RequestStatus.Wait)
        {
            postQueue.Enqueue(new PostObject(url, paramData, callback, showIndicator));
            return;
        }
        requestStatus = RequestStatus.Wait;

        // For the sync-item URL the caller's parameters are discarded and replaced with the
        // current synchronization data from DDUser.
        if (Config.URL_SYNC_ITEM.Equals(url))
        {
            paramData = DDUser.Instance.GetSynchronizationItemDict();
        }

        string plainJsonData = JSONObject.Serialize(paramData);
        byte[] plainData = new byte[0];
        // An empty serialization leaves a zero-length body, which is still encrypted and sent.
        if (plainJsonData != System.String.Empty)
        {
            plainData = System.Text.Encoding.UTF8.GetBytes(plainJsonData);
        }
        // Body is AES-encrypted with the Default type, Base64-encoded, then sent as the UTF-8
        // bytes of that Base64 text; GetText tries the same scheme first when decoding the reply.
        byte[] cryptedData = System.Text.Encoding.UTF8.GetBytes(System.Convert.ToBase64String(Aes.Encrypt(plainData, Aes.Type.Default)));

        StartCoroutine(GetText(url, cryptedData, callback, showIndicator));
    }

    public void GetInventoryData(DDWWW.CallbackJSON callback)
    {
        Post(Config.URL_GET_INVENTORY, null, callback);
    }

    // 웹에 데이터를 요청한다
    IEnumerator GetText(string url, byte[] data, CallbackJSON callback, bool showIndicator = true)
    {
        // The indicator is shown only when isLoading is false and the caller asked for it; the
        // same test hides it at the end.
        if (!isLoading && showIndicator)
        {
            CommonIndicatorManager.instance.Show();
        }

        // Registered before sending and removed once the request completes, so Update only sees
        // requests that are still pending.
        NetworkDelayObject delayObject = new NetworkDelayObject();
        m_networkDelays.Add(delayObject);

        WWWForm form = new WWWForm();
        Dictionary<string, string> headers = new Dictionary<string, string>();
        // The empty dictionary is replaced by the form's header dictionary, and the cookie and
        // content type are added to that one.
        headers = form.headers;

        if (PlayerPrefsManager.isValidCookieInfo())
        {
            // The session cookie saved from an earlier SET-COOKIE response is sent back with each
            // request.
            headers.Add("COOKIE", PlayerPrefsManager.GetCookieInfo());
        }
        headers["Content-Type"] = "application/json";

        WWW web = new WWW(Config.BASE_URL + url, data, headers);
        // Polls once per frame until the request completes; there is no timeout here, that is
        // handled by Update through the delay list.
        do
        {
            yield return null;
        } while (!web.isDone);

        // If Update already cleared the list after a timeout, Remove finds nothing and returns
        // false.
        m_networkDelays.Remove(delayObject);
        delayObject = null;

        // On a transport error the coroutine ends here, skipping the callback, the indicator hide
        // and the queue advance at the end.
        if (web.error != null)
        {

            Debug.LogError("web.error=" + web.error);
            DDUser.ShowReconnectPopup();
            yield break;
        }


        if (web.responseHeaders.ContainsKey("SET-COOKIE"))
        {
            Debug.Log("SET-COOKIE received");
            PlayerPrefsManager.SetCookieInfo(web.responseHeaders["SET-COOKIE"]);
        }
        byte[] DecryptResult = null;


        // Decoding falls back in order: Default AES, then Simple AES, then plain Base64; each
        // stage throws to reach the next, and if the text is not valid Base64 or every stage
        // fails, the raw response text is parsed as-is.
        string SourceData = web.text;
        bool isBase64String = Util.IsValidBase64String(SourceData);
        try
        {
            if (isBase64String == false)
                throw new System.Exception();

            // A false return from Decrypt is treated like an exception so the next fallback runs.
            if (Aes.Decrypt(System.Convert.FromBase64String(SourceData), Aes.Type.Default, out DecryptResult) == false)
                throw new System.Exception();

            SourceData = System.Text.Encoding.UTF8.GetString(DecryptResult);
        }
        catch
        {
            try
            {
                if(isBase64String == false)
                    throw new System.Exception();

                if (Aes.Decrypt(System.Convert.FromBase64String(SourceData), Aes.Type.Simple, out DecryptResult) == false)
                    throw new System.Exception();

                SourceData = System.Text.Encoding.UTF8.GetString(DecryptResult);
            }
            catch
            {
                try
                {
                    if (isBase64String == false)
                        throw new System.Exception();
                    
                    SourceData = Util.Base64Decode(SourceData, System.Text.Encoding.UTF8);
                }
                catch { }
            }
        }
        
        // A top-level message is shown as a popup before any status handling.
        JSONObject json = new JSONObject(SourceData);
        if (json.Get("message") != null)
        {
            CommonMessagePopupData commonMessagePopupData = new CommonMessagePopupData(json.GetString("message"));
            PopupUI.ShowPopup(PopupType.CommonMessagePopup, commonMessagePopupData);
        }

        // Success codes 350 and 502 abort with the reconnect popup; 401 with requests still queued
        // does the same, while 401 with an empty queue pauses the battle stage, starts a relogin
        // and carries on processing this response.
        if (json.Get("success") != null)
        {
            int success = json.GetInt("success");
            if (success == 350 || success == 502)
            {
                // Clearing also resets requestStatus, so the yield break below does not leave the
                // channel blocked.
                ClearPostQueue();
                DDUser.ShowReconnectPopup();
                yield break;
            }
            else if (success == 401)
            {
                if (0 < PostQueueCount)
                {
                    ClearPostQueue();
                    DDUser.ShowReconnectPopup();
                    yield break;
                }
                else
                {
                    Lorneren.BattleStage.Instance.isPause = true;
                    DDUser.Instance.ReLogin();
                }
            }
        }

        // Each recognised key in result is applied to client state before the callback runs, so
        // the callback sees the updated data; unknown keys are ignored.
        if (json.Get("result") != null)
        {
            JSONObject ret = json.GetJSONObject("result");

            if (ret != null)
            {
                if (ret.Get("message") != null)
                {
                    CommonMessagePopupData commonMessagePopupData = new CommonMessagePopupData(ret.GetString("message"));
                    PopupUI.ShowPopup(PopupType.CommonMessagePopup, commonMessagePopupData);
                }

                if (ret.Get("wealth") != null)
                {
                    Wealth.Instance.SetWealth(ret.GetJSONObject("wealth"));
                }

                if (ret.Get("itemSlots") != null)
                {
                    DDUser.Instance.UpdateQuickSlots(ret.GetJSONList("itemSlots"));
                }
                if (ret.Get("itemSlotQuickNumber") != null)
                {
                    DDUser.Instance.UpdateItemSlotQuickNumber(ret.GetInt("itemSlotQuickNumber"));
                }

                if (ret.Get("inventorys") != null)
                {
                    DDUser.Instance.UpdateInventoryDatas(ret.GetJSONList("inventorys"));
                }

                if (ret.Get("user") != null)
                {
                    DDUser.Instance.UpdateUserInfo(ret.GetJSONObject("user"));
                }

                if (ret.Get("messages") != null)
                {
                    DDUser.Instance.SetMessages(ret.GetJSONList("messages"));
                }

                if (ret.Get("needSlot") != null)
                {
                    Debug.Log(string.Format("NeedSlot {0}", ret.GetBoolean("needSlot")));
                }

                // Both hasMissions and battleinfo.quests feed UpdateQuests; when both are present
                // the battleinfo list is applied last.
                if (ret.Get("hasMissions") != null)
                {
                    DDUser.Instance.UpdateQuests(ret.GetJSONList("hasMissions"));
                }

                if (ret.Get("events") != null)
                {
                    DDUser.Instance.UpdateEvents(ret.GetJSONList("events"));
                }

                if (ret.Get("buff") != null)
                {
                    DDUser.Instance.BuffPool.Updates(ret.GetJSONObject("buff"));
                }

                if (ret.Get("teamBuff") != null)
                {
                    DDUser.Instance.BuffPool.UpdateTeamBuffs(ret.GetIntList("teamBuff"));
                }

                if (ret.Get("productInfo") != null)
                {
                    DDUser.Instance.UpdateProducts(ret.GetJSONList("productInfo"));
                }

                if(ret.Get("userSubscription") != null)
                {
                    DDUser.Instance.UpdateSubProductInfos(ret.GetJSONList("userSubscription"));
                }

                if (ret.Get("hireInfos") != null)
                {
                    DDUser.Instance.UpdateHires(ret.GetJSONList("hireInfos"));
                }

                if (ret.Get("battleinfo") != null)
                {
                    JSONObject battleInfo = ret.GetJSONObject("battleinfo");
                    if (battleInfo != null && battleInfo.Get("quests") != null)
                        DDUser.Instance.UpdateQuests(battleInfo.GetJSONList("quests"));
                }

                if (ret.Get("dragonCollects") != null)
                    DDUser.Instance.UpdateDragonCollects(ret.GetJSONList("dragonCollects"));

                if (ret.Get("friends") != null)
                {
                    FriendManager.Instance.UpdateFriendList(ret.GetJSONList("friends"));
                }
                if (ret.Get("users") != null)
                {
                    FriendManager.Instance.UpdateSearchFriendList(ret.GetJSONList("users"));
                }
                if (ret.Get("friendRequests") != null)
                {
                    FriendManager.Instance.UpdateRequestFriendList(ret.GetJSONList("friendRequests"));
                }

                if (ret.Get("ad") != null)
                {
                    DDUser.Instance.UpdateAdvertisements(ret.GetJSONList("ad"));
                }

                if (ret.Get("dragonSlots") != null)
                {
                    DDUser.Instance.UpdateDispositionDragons(ret.GetJSONList("dragonSlots"), null);
                }

                if (ret.Get("allDragonSlots") != null)
                {
                    DDUser.Instance.UpdateAllDispositionDragons(ret.GetJSONList("allDragonSlots"));
                }

                if (ret.Get("dragonSlotQuickNumber") != null)
                {
                    DDUser.Instance.UpdateDragonSlotQuickNumber(ret.GetInt("dragonSlotQuickNumber"));
                }

            }

        }

        // Server time from the response updates the shared clock read elsewhere through Timef.
        if (json.Get("timeStamp") != null)
        {
            Timef.timestamp = json.GetLong("timeStamp");
        }

		if (callback != null)
        {
            // The callback always receives Ok here together with the whole response, including its
            // success field, so callers check success themselves.
            callback(DDWWW.HttpStatus.Ok, json);
        }

        if (!isLoading && showIndicator)
        {
            CommonIndicatorManager.instance.Hide();
        }

        // Marking Finished before replaying lets the dequeued Post send right away instead of
        // queuing itself again.
        requestStatus = RequestStatus.Finished;

        if (0 < postQueue.Count)
        {
            // Only one queued request is started; its own GetText starts the next when it
            // finishes, draining the queue in order.
            PostObject postObject = postQueue.Dequeue();
            Post(postObject.url, postObject.paramData, postObject.callback, postObject.showIndicator);
        }
    }

    #region Load Server Data Progress

    // Load Server Data Progress
    System.Action<int> m_loadDataProgressCallback;
    /// <summary>
    /// Nothing in this class changes it from true; while it is true GetText shows no indicator.
    /// </summary>
    public bool isLoading = true;
    int m_finishCount;
    IEnumerator _itr;
    /// <summary>
    /// Resets the step count and runs the iterator up to its first yield, which issues the first
    /// request; later steps run only through NextStepLoadServerData.
    /// </summary>
    public void LoadServerDatas(System.Action finishedCallback, System.Action<int> progressCallback)
    {
        m_loadDataProgressCallback = progressCallback;
        m_finishCount = 0;

        _itr = _loadServerDatas(finishedCallback);
        _itr.MoveNext();
    }

    /// <summary>
    /// Called from each step's completion callback: reports the new count, then resumes the
    /// iterator to issue the next request. Example: after the twelfth call the iterator passes its
    /// last yield and runs finishedCallback.
    /// </summary>
    public void NextStepLoadServerData()
    {
        m_finishCount++;
        if (m_loadDataProgressCallback != null)
            m_loadDataProgressCallback(m_finishCount);

        if (_itr != null)
            _itr.MoveNext();
    }

    /// <summary>
    /// Each step issues one request and yields; the next step starts only when its callback calls
    /// NextStepLoadServerData, so a callback that reports failure and skips that call leaves
    /// loading stopped at that step.
    /// </summary>
    IEnumerator _loadServerDatas(System.Action finishedCallback)
    {
        DDUser.Instance.GetUserInfo((success) =>
        {
            if (success)
                NextStepLoadServerData();
        });
        yield return null;

        DDUser.Instance.GetEvents((success) =>
        {
            if (success)
                NextStepLoadServerData();
        });
        yield return null;

        // These calls take no callback, so the iterator stays at each yield until something else
        // calls NextStepLoadServerData.
        DDUser.Instance.LoadInventorySlotPrice();
        yield return null;

        DDUser.Instance.LoadInventorySlotEnchant();
        yield return null;

        // The inventory step advances regardless of the response's success value.
        DDWWW.Instance.GetInventoryData((status, data) =>
        {
            if (data.GetInt("success") == 1)
            {
                
            }
            DDWWW.Instance.NextStepLoadServerData();
        });
        yield return null;

        DDUser.Instance.GetDispositionDragons(() =>
        {
            DDWWW.Instance.NextStepLoadServerData();
        });
        yield return null;

        DDUser.Instance.GetQuickSlots(() =>
        {
            DDWWW.Instance.NextStepLoadServerData();
        });

        yield return null;

        DDUser.Instance.GetMessage(() =>
        {
            DDWWW.Instance.NextStepLoadServerData();
        });
        yield return null;

        DDUser.Instance.GetCollect(() =>
        {
            DDWWW.Instance.NextStepLoadServerData();
        });
        yield return null;

        // A negative tutorial ID selects the attendance request; otherwise the wealth refresh is
        // requested. Either counts as one step, giving twelve steps in all.
        if(TutorialManager.Instance.CurrentTutorialID < 0)
        {
            DDUser.Instance.GetAttend((success) =>
            {
                if (success)
                    NextStepLoadServerData();
            });
            yield return null;
        }
        else
        {
            Wealth.Instance.UpdateServerWealth((success) =>
            {
                if (success)
                    NextStepLoadServerData();
            });
            yield return null;
        }

        DDUser.Instance.GetBuffs(() =>
        {
            DDWWW.Instance.NextStepLoadServerData();
        });
        yield return null;

        DDUser.Instance.GetProducts(() =>
        {
            DDWWW.Instance.NextStepLoadServerData();
        });

        yield return null;

        if (finishedCallback != null)
            finishedCallback();
    }
    #endregion Load Server Data Progress

    void Update()
    {
        // Runs actions queued from other threads on Unity's main thread. Dequeue holds a lock on
        // the queue, so producers must lock the same queue when they enqueue.
        while (true)
        {
            System.Action action;
            lock (ExecuteOnMainThread)
            {
                if (ExecuteOnMainThread.Count == 0)
                    break;
                action = ExecuteOnMainThread.Dequeue();
            }
            action.Invoke();
        }

        bool isDelay = false;
        // Example: with NETWORK_TIMEOUT_SECOND at 50, a request started 51 seconds ago gives 51 >
        // 50 and trips the popup.
        for (int i = 0; i < m_networkDelays.Count; i++)
        {
            System.TimeSpan offset = Timef.time - m_networkDelays[i].time;
            if (NETWORK_TIMEOUT_SECOND < offset.TotalSeconds)
            {
                isDelay = true;
                break;
            }
        }
        // Clearing the list shows the popup once per timeout rather than every frame; the stalled
        // coroutines keep polling.
        if (isDelay)
        {
            DDUser.ShowReconnectPopup();
            m_networkDelays.Clear();
        }
    }

    #region ExecuteOnMainThread

    /// <summary>
    /// Static queue shared by all threads; Update drains it under a lock on this same object.
    /// </summary>
    public static readonly Queue<System.Action> ExecuteOnMainThread = new Queue<System.Action>();

    #endregion ExecuteOnMainThread
    #region Purchase
    /// <summary>
    /// Reports a completed store purchase to the server with quantity 1 and the store name; failed
    /// results and store values other than gplay and App send nothing and never call the callback.
    /// </summary>
    public void Purchase(ShopData shopData, UM_PurchaseResult result, DDWWW.CallbackJSON callback)
    {
        if (result.isSuccess)
        {
            if (Config.store == Config.Store.gplay)
            {
                // The gplay branch sends the payload, token and order ID from the purchase info;
                // the App branch sends only the receipt.
                DDWWW.Instance.Post(Config.URL_PRODUCT_BUY, new Dictionary<string, object>()
                {
                    {"productId", shopData.id},
                    {"number", 1},
                    {"store", Config.store.ToString()},
                    {"payloadId", result.Google_PurchaseInfo.DeveloperPayload},
                    {"token", result.Google_PurchaseInfo.Token},
                    {"receipt", result.Google_PurchaseInfo.OrderId},
                }, callback);
            }
            else if (Config.store == Config.Store.App)
            {
                DDWWW.Instance.Post(Config.URL_PRODUCT_BUY, new Dictionary<string, object>()
                {
                    {"productId", shopData.id},
                    {"number", 1},
                    {"store", Config.store.ToString()},
                    {"receipt", result.IOS_PurchaseInfo.Receipt}
                }, callback);
            }
        } 
    } 
    #endregion Purchase

}
