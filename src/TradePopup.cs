/*
 * Trade popup that turns surplus food, wood or stone into gold. Start registers pointer enter and
 * exit callbacks, fills the rate text and hides the popup. ShowPopup refreshes and shows it, and
 * each button spends the conversion rate of one resource for one gold. Update closes the popup
 * when the mouse is released while the pointer is outside it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class TradePopup : MonoBehaviour
{
    public List<CanvasGroup> Groups;
    public Text DownText;
    /// <summary>
    /// True while the pointer is over the popup; a mouse-button release while it is false closes
    /// the popup.
    /// </summary>
    bool _isOver;

	void Start ()
	{
        _isOver = false;

        // Reuses an existing EventTrigger if the object has one, otherwise adds one, then appends
        // the enter and exit entries.
        EventTrigger evTrigger = transform.GetComponent<EventTrigger>();
        
        if (evTrigger == null)
        {
            evTrigger = gameObject.AddComponent<EventTrigger>();
        }

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        entry.callback = new EventTrigger.TriggerEvent();
        UnityEngine.Events.UnityAction<BaseEventData> enterFunc = OnEnter;
        entry.callback.AddListener(enterFunc);
        evTrigger.triggers.Add(entry);

        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        entry2.eventID = EventTriggerType.PointerExit;
        entry2.callback = new EventTrigger.TriggerEvent();
        UnityEngine.Events.UnityAction<BaseEventData> exitFunc = OnExit;
        entry2.callback.AddListener(exitFunc);
        evTrigger.triggers.Add(entry2);

        string onOfYouHave = Localer.GetText("ConvertText");
        onOfYouHave = onOfYouHave.Replace("{0}", Consts.ConvertResourcesRate.ToString());


        DownText.text = onOfYouHave;

        HideForce();
	}

    void OnEnter(BaseEventData baseEvent)
    {
        _isOver = true;
    }

    void OnExit(BaseEventData baseEvent)
    {
        _isOver = false;
    }
    
    public void HideForce()
    {
        gameObject.SetActive(false);
    }

    public void ShowPopup()
    {
        // Set to true before the pointer has entered, so releasing the click that opened the popup
        // does not close it at once.
        _isOver = true;
        UpdatePopup();
        
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Groups 0, 1 and 2 match food, wood and stone and Button_0 to Button_2. A group is clickable
    /// at full alpha only while that resource is at least the conversion rate, otherwise dimmed to
    /// half.
    /// </summary>
    public void UpdatePopup()
    {
        if (Singleton<GameManager>.Instance.Player.Resources[ResourceType.Food] >= Consts.ConvertResourcesRate)
        {
            Groups[0].interactable = true;
            Groups[0].alpha = 1.0f;
        }
        else
        {
            Groups[0].interactable = false;
            Groups[0].alpha = 0.5f;
        }

        if (Singleton<GameManager>.Instance.Player.Resources[ResourceType.Wood] >= Consts.ConvertResourcesRate)
        {
            Groups[1].interactable = true;
            Groups[1].alpha = 1.0f;
        }
        else
        {
            Groups[1].interactable = false;
            Groups[1].alpha = 0.5f;
        }

        if (Singleton<GameManager>.Instance.Player.Resources[ResourceType.Stone] >= Consts.ConvertResourcesRate)
        {
            Groups[2].interactable = true;
            Groups[2].alpha = 1.0f;
        }
        else
        {
            Groups[2].interactable = false;
            Groups[2].alpha = 0.5f;
        }
    }

    public void Button_0OnClick()
    {
        ConvertResources(ResourceType.Food);        
    }

    public void Button_1OnClick()
    {
        ConvertResources(ResourceType.Wood);
    }

    public void Button_2OnClick()
    {
        ConvertResources(ResourceType.Stone);
    }

    /// <summary>
    /// No balance check is made here; spending relies on UpdatePopup having made the group
    /// non-interactable. With a rate of 10 and 25 food, food drops to 15, the event reports 15, one
    /// gold is added, and the food button stays active; the next trade leaves 5 and dims it.
    /// </summary>
    private void ConvertResources(ResourceType rType)
    {
        MusicManager.playSound("buy_item_from_shop");
        Singleton<GameManager>.Instance.Player.Resources[rType] -= Consts.ConvertResourcesRate;
        var eventData = new EventData("OnResourceCollectedEvent");
        eventData.Data["type"] = rType;
        // The event carries the new remaining amount, cast to int, not the amount spent.
        eventData.Data["amount"] = (int)Singleton<GameManager>.Instance.Player.Resources[rType];
        Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
        Singleton<GameManager>.Instance.Player.AddGold(1);
        // Records the one gold gained from the trade window with the analytics wrapper.
        MelvedexAnalyticsWrapper.AddResource(ItemSlotUIController.ShopRewardType.Gold.ToString(), 1, "TradeWindow", ItemSlotUIController.ShopRewardType.Gold.ToString());
        UpdatePopup();
    }

    void Update()
    {
        if (_isOver == false && Input.GetMouseButtonUp(0))
        {
            HideForce();
        }
    }
}
