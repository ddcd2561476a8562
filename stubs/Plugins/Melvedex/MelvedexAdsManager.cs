/*
 * Stand-in for the MelvedexAdsManager ads wrapper (an advertising network). An ad is always ready
 * here, and ShowInterstitial "shows" a blank one: it prints that and at once hands control back to
 * the caller's callback, as the wrapper does when the player closes an interstitial. It is a MonoBehaviour
 * with a public parameterless constructor, so Singleton<MelvedexAdsManager>.Instance can make it;
 * the static Instance finds that same component or makes it the same way.
 */
using System;
using UnityEngine;

public class MelvedexAdsManager : MonoBehaviour
{
	private static MelvedexAdsManager _instance;

	public static MelvedexAdsManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType<MelvedexAdsManager>();
				if (!_instance)
				{
					GameObject go = new GameObject("(singleton) " + typeof(MelvedexAdsManager).ToString());
					_instance = go.AddComponent<MelvedexAdsManager>();
					DontDestroyOnLoad(go);
				}
			}
			return _instance;
		}
	}

	public bool IsReady()
	{
		return true;
	}

	public void ShowInterstitial(Action callback)
	{
		Debug.Log("Ads stand-in: a blank interstitial ad was shown and closed.");
		if (callback != null)
		{
			callback();
		}
	}
}
