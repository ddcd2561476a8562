/*
 * Shows one day of a daily-reward calendar and pays it out when tapped. InitSlot finds the child
 * widgets and calls FillSlot, which writes the amount and day and picks a look from
 * dailyReward.Collected: ticked and faded when 1, a sunburst with a clickable button when 0, and
 * for -1 collectable once the day number reaches the user's game-day count. A tap runs
 * ButtonSlotOnClick, which removes the sunburst and calls CollectDailyReward to credit the user,
 * mark the shared DailyRewardsTable entry collected, and show a popup or open the artifact form.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class DailyRewardsSlot : MonoBehaviour {

	/// <summary>
	/// Must be assigned before InitSlot, since FillSlot reads it straight away.
	/// </summary>
	public DailyReward dailyReward;
	public Image Icon;
	public Image IconCheck;
	public Text txtAmount;
	public Text txtDay;
	/// <summary>
	/// Indexed by reward kind: 0 gold, 1 feather, 2 slot token, 4 gold key, 5 to 10 the six
	/// power-ups, 11 artifact, so it must hold at least 12 sprites.
	/// </summary>
	public Sprite[] Icons;
	public GameObject ButtonSlot;
	public GameObject SunburstPrefab;

	GameObject _sunburst;
	/// <summary>
	/// Shown for a power-up that is not yet collected, because the actual power-up is only drawn at
	/// random on collection.
	/// </summary>
	public Sprite PowerUpSprite;

	/// <summary>
	/// Looks the children up by name and overwrites any inspector values, so the prefab needs
	/// children named Icon, txtAmount, txtDay, IconCheck and ButtonSlot.
	/// </summary>
	public void InitSlot(){

		Icon = transform.Find("Icon").GetComponent<Image>();
		txtAmount = transform.Find("txtAmount").GetComponent<Text>();
		txtDay = transform.Find("txtDay").GetComponent<Text>();
		IconCheck = transform.Find("IconCheck").GetComponent<Image>();

		ButtonSlot =  transform.Find("ButtonSlot").gameObject;

		FillSlot();
	}

	void FillSlot(){

		// An amount of 1 uses the "_descr1" text alone; otherwise the number is prefixed, e.g. 50
		// gold gives "50 " plus the DRT_Gold_descr2 text.
		if (dailyReward.Amount == 1) {
			this.txtAmount.text = Localer.GetText ( dailyReward.RewardType.ToString() + "_descr1");
		} else {
			this.txtAmount.text = dailyReward.Amount.ToString() + " "+  Localer.GetText ( dailyReward.RewardType.ToString() + "_descr2");
		}
		this.txtDay.text = dailyReward.DayNum.ToString();
		IconCheck.enabled = false;

		ButtonSlot.SetActive (false);

		if (dailyReward.Collected == 1) {   // если уже собран
			IconCheck.enabled = true;
			GreyOut();

		} else if (dailyReward.Collected == 0) { // если сейчас можно собрать
			
			CreateSunburst();

		} else if (dailyReward.Collected == -1) {  // если еще не доступен
			
			// Day numbers start at 1, so day 3 becomes available once gameDayCount is 3 or more.
			bool isAvailable = dailyReward.DayNum <= Singleton <GameManager >.Instance.Settings.User.gameDayCount;
			if (isAvailable) {

				// Marks the stored table entry collectable; day N lives at index N-1.
				Singleton <GameManager >.Instance.Settings.User.DailyRewardsTable[dailyReward.DayNum-1].Collected = 0;
				CreateSunburst();
			}
		}

		// Runs after the state checks because the power-up case chooses its sprite by Collected.
		SetIcon ();
	}

	void GreyOut(){
		
		Color c = new Color(1, 1, 1, 0.5f);
		Icon.color = c;
		txtAmount.color = c;
		txtDay.color = c;
	}

	void CreateSunburst(){
		
		ButtonSlot.SetActive (true);
		// The sunburst sits behind the other children under the icon at 0.3 scale with its child
		// "Image" hidden, and the icon shrinks to 0.8; ButtonSlotOnClick restores the icon scale.
		_sunburst = Instantiate(SunburstPrefab, new Vector3(0f,0f,0f), Quaternion.identity) as GameObject;
		_sunburst.transform.SetParent (this.transform);
		_sunburst.transform.SetAsFirstSibling ();
		_sunburst.transform.localPosition = Icon.transform.localPosition;
		_sunburst.transform.Find ("Image").gameObject.SetActive (false);
		_sunburst.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
		Icon.transform.localScale = new Vector3 (0.8f, 0.8f, 1f);

	}

	public void ButtonSlotOnClick(){
		
		// Hiding the button first keeps a second tap from collecting again.
		ButtonSlot.SetActive (false);

		if (_sunburst != null) {
			CanvasGroup canvasGroup = _sunburst.GetComponent <CanvasGroup>();
			Helpers.FadeOutCanvasGroup (_sunburst, canvasGroup, 0.5f, false);
			// The 1 second delay outlasts the 0.5 second fade so the fade can finish.
			Destroy (_sunburst, 1f);
		}

		Icon.transform.localScale = Vector3.one;

		IconCheck.enabled = true;
		CollectDailyReward ();
	}

	void SetIcon(){

		switch (dailyReward.RewardType) {
		case GameData.DailyRewardType.DRT_Gold:
			Icon.sprite = Icons [0];
			break;
		case GameData.DailyRewardType.DRT_PhoenixFeather:
			Icon.sprite = Icons [1];
			break;
		case GameData.DailyRewardType.DRT_SlotTocken:
			Icon.sprite = Icons [2];
			break;
		case GameData.DailyRewardType.DRT_GoldKey:
			Icon.sprite = Icons [4];
			break;
		case GameData.DailyRewardType.DRT_PowerUp:
			if (dailyReward.Collected != 1) {
				Icon.sprite = PowerUpSprite;
			} else {
				switch(dailyReward.PowerUpType){
				case GameData.PowerUpType.Bomb:
					Icon.sprite = Icons [5];
					break;
				case GameData.PowerUpType.Boots:
					Icon.sprite = Icons [6];
					break;
				case GameData.PowerUpType.Lightning:
					Icon.sprite = Icons [7];
					break;
				case GameData.PowerUpType.Morningstar:
					Icon.sprite = Icons [8];
					break;
				case GameData.PowerUpType.Tornado:
					Icon.sprite = Icons [9];
					break;
				case GameData.PowerUpType.Fire:
					Icon.sprite = Icons [10];
					break;
				}
			}
			break;

		case GameData.DailyRewardType.DRT_Artifact:
			Icon.sprite = Icons [11];
			break;
		}
	}
	
	/// <summary>
	/// Credits the user settings and reports to analytics with source "DailyRewards", then marks
	/// the day collected, fades the slot and asks for the slot machine bubble to update. Artifacts
	/// skip the popup because their form opens after a 1 second Invoke.
	/// </summary>
	void CollectDailyReward(){

		switch (dailyReward.RewardType) {
		case GameData.DailyRewardType.DRT_Gold:
			Singleton <GameManager >.Instance.Settings.User.AddGold (dailyReward.Amount);
			MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Gold.ToString(), dailyReward.Amount, "DailyRewards", ItemSlotUIController.ShopRewardType.Gold.ToString());
			break;
		case GameData.DailyRewardType.DRT_PhoenixFeather:
			Singleton <GameManager >.Instance.Settings.User.Feathers += dailyReward.Amount;
			MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Pheather.ToString(), dailyReward.Amount, "DailyRewards", GameData.ShopItemType.PhoenixFeather.ToString());
			break;
		case GameData.DailyRewardType.DRT_SlotTocken:
			Singleton <GameManager >.Instance.Settings.User.SlotTokens += dailyReward.Amount;
			MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Token.ToString(), dailyReward.Amount, "DailyRewards", GameData.ShopItemType.SlotToken.ToString());
			break;
		case GameData.DailyRewardType.DRT_GoldKey:
			Singleton <GameManager >.Instance.Settings.User.AddItem (GameData.ItemType.gold_treasure_chest_key, dailyReward.Amount);
			MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Key.ToString(), dailyReward.Amount, "DailyRewards", GameData.ShopItemType.GoldChestKey.ToString());
			break;
		case GameData.DailyRewardType.DRT_PowerUp:

			List<GameData.PowerUpType > lActivePowerUps = new List<GameData.PowerUpType>();
			// Power-ups whose state is -1 are left out as candidates, and Bomb is used if none
			// remain.
			foreach (KeyValuePair <GameData.PowerUpType, int > entry in Singleton <GameManager >.Instance.Settings.User.PowerUpsState) {
				if (entry.Value > -1) {
					lActivePowerUps.Add(entry.Key);
				}
			}
			if (lActivePowerUps.Count == 0) {
				lActivePowerUps.Add (GameData.PowerUpType.Bomb);
			}
			// The int overload excludes the upper bound, so three candidates give index 0, 1 or 2.
			dailyReward.PowerUpType = lActivePowerUps [UnityEngine.Random.Range (0, lActivePowerUps.Count)];
			Singleton <GameManager >.Instance.Settings.User.PowerUpCounter [dailyReward.PowerUpType] += dailyReward.Amount;

			switch(dailyReward.PowerUpType){
			case GameData.PowerUpType.Bomb:
				Icon.sprite = Icons [5];
				break;
			case GameData.PowerUpType.Boots:
				Icon.sprite = Icons [6];
				break;
			case GameData.PowerUpType.Lightning:
				Icon.sprite = Icons [7];
				break;
			case GameData.PowerUpType.Morningstar:
				Icon.sprite = Icons [8];
				break;
			case GameData.PowerUpType.Tornado:
				Icon.sprite = Icons [9];
				break;
			case GameData.PowerUpType.Fire:
				Icon.sprite = Icons [10];
				break;
			}
			break;
		case GameData.DailyRewardType.DRT_Artifact:
			Invoke ("ShowArtifactWindow", 1f);
			break;
		}
		MusicManager.playSound ("collect_chronicle_rune");
		// Writing the shared table makes FillSlot show this day as collected on the next build.
		Singleton <GameManager >.Instance.Settings.User.DailyRewardsTable [dailyReward.DayNum - 1].Collected = 1;
		GreyOut ();
		if (dailyReward.RewardType != GameData.DailyRewardType.DRT_Artifact) {
			ShowAnimation ();
		}
		
		EventData ed = new EventData("OnNeedUpdateSlotMachineBubbleEvent");
		Singleton <GameManager >.Instance.EventManager.CallOnNeedUpdateSlotMachineBubbleEvent(ed);
	}


	/// <summary>
	/// Hides the DailyRewardsUIController two parents up, then asks for the artifact-collected
	/// form, forced, with a newly added random artifact and the daily rewards form as initiator.
	/// </summary>
	void ShowArtifactWindow(){
		this.transform.parent.parent.GetComponent<DailyRewardsUIController>().Hide();

		EventData ed = new EventData ("OnOpenFormNeededEvent");
		ed.Data ["form"] = UIConsts.FORM_ID.ARTIFACT_COLLECTED;
		ed.Data ["artifact"] = Singleton <GameManager >.Instance.Settings.User.AddRandomArtefactItem();
		ed.Data ["force"] = true;
		ed.Data ["initiator"] = UIConsts.FORM_ID.DAILY_REWARDS;
		Singleton <GameManager > .Instance.EventManager.CallOnOpenFormNeededEvent(ed);
	}

	void ShowAnimation(){

		// Loads the popup prefab from Resources on every collection and starts it with the icon's
		// sprite name and the reward amount.
		UnityEngine.Object prefab = Resources.Load(@"Prefabs/UI/match_3_main_menu/ResourcePotPopup", typeof(GameObject));
		GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.SetParent (this.transform, false);
		obj.transform.position = this.transform.position;
		obj.GetComponent<ResourcePotPopup>().StartAnimation (Icon.sprite.name, dailyReward.Amount);
		obj.GetComponent<ResourcePotPopup>().PotImage.sprite = Icon.sprite;
		obj.GetComponent<ResourcePotPopup>().PotImage.preserveAspect = true;

	}

}
