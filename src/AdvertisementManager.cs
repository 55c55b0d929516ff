/*
 * Shows ads through one persistent scene object. Each request goes either to Unity Ads, which
 * reports through a per-call result callback, or to GoogleMobileAd, whose global load, close and
 * reward events are hooked up once in init. For Google ads, ShowAd stores the caller's callback in
 * m_finishedCallback, shows a busy indicator and starts a load. The loaded event hides the
 * indicator and shows the ad, a failed load retries through the shared reloadCount, and close or
 * reward events report an ADResult. The type-based overloads look entries up in
 * AdvertisementTable, and PostOnReward reports a watched ad to the server.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using SA.Common.Pattern;
using System;

public class AdvertisementManager : MonoBehaviour
{
    private static AdvertisementManager s_instance;

    /// <summary>
    /// Creates the manager lazily on first read, so callers don't need to place it in a scene.
    /// </summary>
    public static AdvertisementManager instance
    {
        get
        {
            if (s_instance == null)
            {
                CreateInstance();
            }

            return s_instance;
        }
    }

    public static void CreateInstance()
    {
        if (s_instance == null)
        {
            // The prefab is loaded by path outside any asset bundle, and s_instance is taken from
            // the instantiated copy rather than the prefab asset.
            GameObject prb = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, "DD/AdvertisementManager");
            GameObject obj = GameObject.Instantiate(prb) as GameObject;

            s_instance = obj.GetComponent<AdvertisementManager>();
        }
    }

    void Awake()
    {
        // Keeps the ad object alive across scene loads, so ad events that arrive later still reach
        // it.
        DontDestroyOnLoad(gameObject);
    }

    private bool isInit = false;

    public void init()
    {
        // isInit stops the GoogleMobileAd handlers from being subscribed more than once, which
        // would make each event report repeatedly.
        if (!isInit)
        {
            isInit = true;

            // The second argument turns Unity Ads test mode off.
            Advertisement.Initialize("UNITY_ADS_GAME_ID", false);

            GoogleMobileAd.OnRewardedVideoAdClosed += GoogleMobileAd_OnRewardedVideoAdClosed;
            GoogleMobileAd.OnRewardedVideoLoaded += GoogleMobileAd_OnRewardedVideoLoaded;
            GoogleMobileAd.OnRewarded += GoogleMobileAd_OnRewarded;
            GoogleMobileAd.OnRewardedVideoAdFailedToLoad += GoogleMobileAd_OnRewardedVideoAdFailedToLoad;

            GoogleMobileAd.OnInterstitialClosed += GoogleMobileAd_OnInterstitialClosed;
            GoogleMobileAd.OnInterstitialFailedLoading += GoogleMobileAd_OnInterstitialFailedLoading;
            GoogleMobileAd.OnInterstitialLoaded += GoogleMobileAd_OnInterstitialLoaded;

            GoogleMobileAd.Init();
        }
    }



    /// <summary>
    /// Fires after ShowAd started an interstitial load: it hides the busy indicator shown there and
    /// displays the ad at once.
    /// </summary>
    private void GoogleMobileAd_OnInterstitialLoaded()
    {
        CommonIndicatorManager.instance.Hide();

        GoogleMobileAd.ShowInterstitialAd();
    }

    private void GoogleMobileAd_OnInterstitialFailedLoading()
    {
        // reloadCount is shared with the rewarded path and reset to 0 by ShowAd. With a limit of
        // 3, the first two failures each retry and the third reports Fail, so at most three loads
        // are tried per request.
        ++reloadCount;

        if (reloadCount < 3)
        {
            GoogleMobileAd.LoadInterstitialAd();
        }
        else
        {
            Debug.Log(string.Format("DVD GoogleMobileAd_OnRewardedVideoAdFailedToLoad m_finishedCallback.Invoke(false)"));

            CommonIndicatorManager.instance.Hide();

            if (m_finishedCallback != null)
            {
                m_finishedCallback(ADResult.Fail);
            }
        }
    }

    /// <summary>
    /// Any close of an interstitial counts as Success, since interstitials carry no reward amount
    /// to check.
    /// </summary>
    private void GoogleMobileAd_OnInterstitialClosed()
    {
        if (m_finishedCallback != null)
        {
            m_finishedCallback(ADResult.Success);
        }
    }

    /// <summary>
    /// Reads the Android secure ANDROID_ID through JNI: UnityPlayer.currentActivity supplies the
    /// ContentResolver that Settings.Secure.getString needs, so this works only on an Android
    /// player.
    /// </summary>
    public string GetDeviceID()
    {
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");

        AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");

        return secure.CallStatic<string>("getString", contentResolver, "android_id");
    }



    /// <summary>
    /// Outcome passed to ShowAd callbacks: Fail means no ad could be loaded, and Cancel means the
    /// ad closed without a completed view.
    /// </summary>
    public enum ADResult
    {
        Success,
        Fail,
        Cancel
    }

    /// <summary>
    /// A positive reward amount counts as Success, and zero or less counts as Cancel. The callback
    /// is then cleared so a later close event finds none and does not also report Cancel.
    /// </summary>
    private void GoogleMobileAd_OnRewarded(string arg1, int arg2)
    {
        if(m_finishedCallback != null)
        {
            m_finishedCallback(0 < arg2 ? ADResult.Success : ADResult.Cancel);
        }

        m_finishedCallback = null;
    }

    /// <summary>
    /// Callback of the Google ad request in progress. ShowAd sets it, and the GoogleMobileAd event
    /// handlers read it.
    /// </summary>
    System.Action<ADResult> m_finishedCallback;

    private void GoogleMobileAd_OnRewardedVideoLoaded()
    {
        Debug.Log(string.Format("DVD GoogleMobileAd_OnRewardedVideoLoaded"));

        CommonIndicatorManager.instance.Hide();

        GoogleMobileAd.ShowRewardedVideo();
    }

    private void GoogleMobileAd_OnRewardedVideoAdFailedToLoad(int obj)
    {
        Debug.Log(string.Format("DVD GoogleMobileAd_OnRewardedVideoAdFailedToLoad {0}", reloadCount));

        // Follows the interstitial limit: failures raise reloadCount from 0 to 1 and from 1 to 2
        // with a reload each time, and the step from 2 to 3 reports Fail.
        ++reloadCount;

        if (reloadCount < 3)
        {
            GoogleMobileAd.LoadRewardedVideo();
        }
        else
        {
            Debug.Log(string.Format("DVD GoogleMobileAd_OnRewardedVideoAdFailedToLoad m_finishedCallback.Invoke(false)"));

            CommonIndicatorManager.instance.Hide();

            if(m_finishedCallback != null)
            {
                m_finishedCallback(ADResult.Fail);
            }
        }
    }

    /// <summary>
    /// Closing a rewarded video reports Cancel unless OnRewarded already ran and cleared the
    /// callback.
    /// </summary>
    private void GoogleMobileAd_OnRewardedVideoAdClosed()
    {
        if (m_finishedCallback != null)
        {
            m_finishedCallback(ADResult.Cancel);
        }
    }

    int reloadCount = 0;

    /// <summary>
    /// Checks only the Google interstitial, not rewarded video or Unity Ads.
    /// </summary>
    public bool isReady()
    {
        return GoogleMobileAd.IsInterstitialReady;
    }

    /// <summary>
    /// A null or destroyed adData does nothing. Unity Ads shows the unit only if it is already
    /// ready; otherwise no ad plays and FinishCallback is not called.
    /// </summary>
    public void ShowAd(AdvertisementData adData, System.Action<ADResult> FinishCallback)
    {
        if (adData)
        {
            if (adData.adType == AdvertisementData.AdType.UnityAds)
            {
                string id = adData.UnitID;

                if (Advertisement.IsReady(id))
                {
                    ShowOptions options = new ShowOptions();
                    // Only a fully watched Unity ad is Success; skipped and failed results both
                    // map to Cancel.
                    options.resultCallback = (result) =>
                    {
                        if (FinishCallback != null)
                        {
                            FinishCallback(result == ShowResult.Finished ? ADResult.Success : ADResult.Cancel);
                        }
                    };

                    Advertisement.Show(id, options);
                }
            }
            else
            {
                CommonIndicatorManager.instance.Show();

                // Stored before loading so the GoogleMobileAd event handlers can report to this
                // caller; a newer request replaces it.
                m_finishedCallback = FinishCallback;

                Debug.Log(string.Format("DVD GoogleMobileAd.controller {0}", GoogleMobileAd.controller == null ? "NULL" : "Not Null"));

                if (GoogleMobileAd.controller != null)
                {
                    if (adData.adForm == AdvertisementData.AdForm.Reward)
                    {
                        GoogleMobileAd.controller.SetRewardedVideoAdUnitID(adData.UnitID);
                        GoogleMobileAd.LoadRewardedVideo();
                        // The counter restarts for each new request, so the retry limit applies
                        // per request.
                        reloadCount = 0;
                    }
                    else
                    {
                        GoogleMobileAd.controller.SetInterstisialsUnitID(adData.UnitID);
                        GoogleMobileAd.LoadInterstitialAd();
                        reloadCount = 0;
                    }
                }
            }
        }
    }

    public void ShowAd(AdvertisementData.Type type, AdvertisementData.AdType adType, System.Action<ADResult> FinishCallback)
    {
        // Calls the single-entry overload for every table entry matching both type and adType.
        // Several matches show several ads and call FinishCallback more than once, and no match
        // does nothing.
        for (int i = 0; i < AdvertisementTable.Datas.Count; i++)
        {
            if (AdvertisementTable.Datas[i].type == type && AdvertisementTable.Datas[i].adType == adType)
            {
                ShowAd(AdvertisementTable.Datas[i], FinishCallback);
            }
        }
    }

    public void ShowAd(AdvertisementData.Type type, System.Action<bool> FinishCallback)
    {
        // Admob is tried first, and only a Fail result falls back to Unity Ads. A Cancel from
        // Admob gives false without trying Unity Ads.
        ShowAd(type, AdvertisementData.AdType.Admob, (ADResult result) =>
        {
            if (result == ADResult.Success)
            {
                if (FinishCallback != null)
                {
                    FinishCallback(true);
                }
            }
            else
            if (result == ADResult.Fail)
            {
                ShowAd(type, AdvertisementData.AdType.UnityAds, (result2) =>
                {
                    if (FinishCallback != null)
                    {
                        FinishCallback(result2 == ADResult.Success);
                    }
                });
            }
            else
            {
                if (FinishCallback != null)
                {
                    FinishCallback(false);
                }
            }
        });
    }

    public void PostOnReward(AdvertisementData adData, System.Action finishedCallback)
    {
        // Nothing is posted, and finishedCallback is not called, unless server mode is on and
        // adData is live. When a post is made, the callback runs after the response whatever its
        // success flag.
        if (Config.isServer && adData)
        {
            Dictionary<string, object> field = new Dictionary<string, object>();
            field.Add("advertisementId", adData.id);

            Singleton<DDWWW>.Instance.Post(Config.URL_ADVERTISEMENT, field, (DDWWW.HttpStatus httpStatus, JSONObject data) =>
            {
                if (data.GetInt("success") == 1)
                {
                    JSONObject jsonObj = data.GetJSONObject("result");
                }

                if (finishedCallback != null)
                {
                    finishedCallback();
                }
            }, true);
        }
    }
}
