/*
 * One item tile in the blacksmith grid. InitSlot sets up its look from the user's craft progress
 * for that item: blank, sold out, or available, with an optional NEW label. Show, hide and select
 * calls later change the icon alpha, the back sprite and whether the event trigger reacts. A click
 * is passed to the grandparent through SendMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class BlacksmithSlot : MonoBehaviour
{
    public Image Icon;
    /// <summary>
    /// Indexed by the integer value of the craft item type, so the order must match the enum.
    /// </summary>
    public List<Sprite> AveilableIcons;

    public GameData.CraftItemType ItemType { get; set; }

    private Image _backImage;
    public EventTrigger _trigger;

    /// <summary>
    /// Index 0 is the normal back sprite and index 1 the selected one.
    /// </summary>
    public List<Sprite> StateSprites;

    public void InitSlot(GameData.CraftItemType itemType)
    {
        // The back image is only found here, so InitSlot must run before OnEnterSlot or
        // OnExitSlot.
        _backImage = transform.GetComponent<Image>();
        ItemType = itemType;


        // None, SomeLast or a progress X of -666 leave an empty, disabled slot with no labels.
        if (itemType == GameData.CraftItemType.None || 
            itemType == GameData.CraftItemType.SomeLast || 
            Singleton<GameManager>.Instance.Settings.User.CraftItemsProgress[itemType].X == -666)
        {
            Icon.CrossFadeAlpha(0.0f, 0.0f, false);
            transform.Find("BlacksmithNewText").GetComponent<CanvasGroup>().alpha = 0.0f;
            DisableSlot();
            transform.Find("SoldOutText").GetComponent<CanvasGroup>().alpha = 0.0f;
        }
        else if (Singleton<GameManager>.Instance.Settings.User.CraftItemsProgress[itemType].X == 0)
        {
            Icon.CrossFadeAlpha(0.5f, 0.0f, false);
            Icon.sprite = AveilableIcons[(int)ItemType];
            Icon.SetNativeSize();
            transform.Find("SoldOutText").GetComponent<CanvasGroup>().alpha = 1.0f;
            transform.Find("BlacksmithNewText").GetComponent<CanvasGroup>().alpha = 0.0f;
            DisableSlot();
        }
        else
        {
            Icon.CrossFadeAlpha(1.0f, 0.0f, false);
            Icon.sprite = AveilableIcons[(int)ItemType];
            Icon.SetNativeSize();
            transform.Find("SoldOutText").GetComponent<CanvasGroup>().alpha = 0.0f;
            EnableSlot();
            
            // A progress Y of 1 shows the NEW label on an available item.
            if (Singleton<GameManager>.Instance.Settings.User.CraftItemsProgress[itemType].Y == 1)
            {
                transform.Find("BlacksmithNewText").GetComponent<CanvasGroup>().alpha = 1.0f;
            }
            else
            {
                transform.Find("BlacksmithNewText").GetComponent<CanvasGroup>().alpha = 0.0f;
            }
        }    
    }

    public void ShowSlot()
    {
        Icon.CrossFadeAlpha(1.0f, 0.5f, false);
        EnableSlot();
        StartCoroutine(Helpers.FadeInCanvasGroup(transform.Find("BlacksmithNewText").GetComponent<CanvasGroup>(), 0.5f));
    }

    public void HideSlot()
    {
        // Fades the icon to half alpha, disables the slot, restores the normal back sprite and
        // fades the SoldOut label in.
        Icon.CrossFadeAlpha(0.5f, 0.5f, false);
        DisableSlot();
        OnExitSlot();

        StartCoroutine(Helpers.FadeInCanvasGroup(transform.Find("SoldOutText").GetComponent<CanvasGroup>(), 0.5f));
    }

    public void HideNewText()
    {
        StartCoroutine(Helpers.FadeOutCanvasGroup(transform.Find("BlacksmithNewText").GetComponent<CanvasGroup>(), 0.5f));
    }

    public void ReInit()
    {
        transform.Find("BlacksmithNewText").GetComponent<Text>().text = Localer.GetText("NEW");
        transform.Find("SoldOutText").GetComponent<Text>().text = Localer.GetText("SoldOut");
    }

    private void EnableSlot()
    {
        _trigger.enabled = true;
    }

    private void DisableSlot()
    {
        _trigger.enabled = false;
    }

    /// <summary>
    /// A selected slot stops reacting to its trigger and keeps the highlighted back sprite.
    /// </summary>
    public void SelectSlot()
    {
        DisableSlot();
        OnEnterSlot();
    }
    
    public void UnSelectSlot()
    {
        // Slots that InitSlot left disabled return here unchanged, so unselecting never re-enables
        // them.
        if (ItemType == GameData.CraftItemType.None || 
            ItemType == GameData.CraftItemType.SomeLast ||
            Singleton<GameManager>.Instance.Settings.User.CraftItemsProgress[ItemType].X == -666 ||
            Singleton<GameManager>.Instance.Settings.User.CraftItemsProgress[ItemType].X == 0)     
        {
            return;
        }

        EnableSlot();
        OnExitSlot();
    }

	public void OnEnterSlot()
	{
        _backImage.sprite = StateSprites[1];
	}

	public void OnExitSlot()
	{
        _backImage.sprite = StateSprites[0];
	}

    public void OnClickSlot()
	{
		// The grandparent must handle ClickOnSlot; it receives this slot.
		transform.parent.parent.SendMessage("ClickOnSlot", this);
	}

}
