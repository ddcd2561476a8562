/*
 * Stand-in for the MelvedexAdsManager ads wrapper (an advertising network). No ad is ever loaded
 * here: IsReady is false, and ShowInterstitial shows nothing and at once hands control back to the
 * caller's callback, as the wrapper does when an interstitial fails to show. It is a MonoBehaviour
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
		return false;
	}

	public void ShowInterstitial(Action callback)
	{
		Debug.Log("Ads stand-in: no interstitial ad to show; none was shown.");
		if (callback != null)
		{
			callback();
		}
	}
}
