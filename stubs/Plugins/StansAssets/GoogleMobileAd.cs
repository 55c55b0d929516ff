// Stands in for Stan's Assets' Google Mobile Ad facade: every ad loads at once and is watched to the end.
using System;
using UnityEngine;

public class GoogleMobileAdInterface
{
	public string InterstitialUnitId;
	public string RewardedVideoUnitId;

	public void SetInterstisialsUnitID(string id)
	{
		InterstitialUnitId = id;
	}

	public void SetRewardedVideoAdUnitID(string id)
	{
		RewardedVideoUnitId = id;
	}
}

public static class GoogleMobileAd
{
	public static GoogleMobileAdInterface controller;
	public static bool IsInterstitialReady;

	public static event Action OnInterstitialClosed = delegate { };
	public static event Action OnInterstitialFailedLoading = delegate { };
	public static event Action OnInterstitialLoaded = delegate { };
	public static event Action<string, int> OnRewarded = delegate { };
	public static event Action OnRewardedVideoAdClosed = delegate { };
	public static event Action<int> OnRewardedVideoAdFailedToLoad = delegate { };
	public static event Action OnRewardedVideoLoaded = delegate { };

	public static void Init()
	{
		if (controller == null)
		{
			controller = new GoogleMobileAdInterface();
		}
	}

	public static void LoadInterstitialAd()
	{
		if (controller == null || string.IsNullOrEmpty(controller.InterstitialUnitId))
		{
			OnInterstitialFailedLoading();
			return;
		}
		IsInterstitialReady = true;
		OnInterstitialLoaded();
	}

	public static void ShowInterstitialAd()
	{
		if (!IsInterstitialReady)
		{
			return;
		}
		IsInterstitialReady = false;
		Debug.Log("GoogleMobileAd: interstitial " + controller.InterstitialUnitId + " shown");
		// The closed event is raised inside this call; a real interstitial closes only when the
		// player dismisses it.
		OnInterstitialClosed();
	}

	private static bool s_rewardedReady;

	public static void LoadRewardedVideo()
	{
		if (controller == null || string.IsNullOrEmpty(controller.RewardedVideoUnitId))
		{
			OnRewardedVideoAdFailedToLoad(3);
			return;
		}
		s_rewardedReady = true;
		OnRewardedVideoLoaded();
	}

	public static void ShowRewardedVideo()
	{
		if (!s_rewardedReady)
		{
			return;
		}
		s_rewardedReady = false;
		Debug.Log("GoogleMobileAd: rewarded video " + controller.RewardedVideoUnitId + " watched to the end");
		// The reward is always the item "reward" with amount 1; a real rewarded ad reports the
		// type and amount set for its ad unit.
		OnRewarded("reward", 1);
		OnRewardedVideoAdClosed();
	}
}
