/*
 * Stand-in for the MelvedexAnalyticsWrapper analytics wrapper (an analytics service). Nothing is
 * sent anywhere: each call prints the event it would record.
 */
using UnityEngine;

public static class MelvedexAnalyticsWrapper
{
	public static void AddResource(string currency, int amount, string itemType, string itemId)
	{
		Debug.Log("Analytics: AddResource currency=" + currency + " amount=" + amount + " itemType=" + itemType + " itemId=" + itemId);
	}

	public static void SpendResource(string currency, int amount, string itemType, string itemId)
	{
		Debug.Log("Analytics: SpendResource currency=" + currency + " amount=" + amount + " itemType=" + itemType + " itemId=" + itemId);
	}

	public static void BuyGold(string currency, int amountInCents, string itemType, string itemId, string cartType)
	{
		Debug.Log("Analytics: BuyGold currency=" + currency + " amountInCents=" + amountInCents + " itemType=" + itemType + " itemId=" + itemId + " cartType=" + cartType);
	}

	public static void RemoveAdsEvent()
	{
		Debug.Log("Analytics: RemoveAds");
	}

	public static void LevelStarted(string levelName)
	{
		Debug.Log("Analytics: LevelStarted level=" + levelName);
	}

	public static void LevelFail(string levelName, int score)
	{
		Debug.Log("Analytics: LevelFail level=" + levelName + " score=" + score);
	}
}
