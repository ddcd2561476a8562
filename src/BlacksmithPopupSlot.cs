/*
 * A material slot inside the blacksmith popup. It shows the material icon and the required count,
 * red when the player has too few. A small popup next to it tells how many of that item the player
 * owns. InitSlot must run once before RefillSlot, which is called each time the popup is filled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class BlacksmithPopupSlot : MonoBehaviour
{
    private const float SHOW_HIDE_SPEED = 0.2f;

    public GameObject LittlePopupPrefab;
    public PopupTrigger Trigger;
    public Text Text { get; set; }
    public Image Icon { get; set; }
    public GameObject LittlePopup { get; set; }
    
    /// <summary>
    /// The item last shown; ReInit uses it to build the popup text.
    /// </summary>
    protected GameData.ItemType _type;

    public void InitSlot()
    {
        Icon = transform.Find("Icon").GetComponent<Image>();
        Text = transform.Find("Text").GetComponent<Text>();
        // The small popup is created as a sibling of the slot, not a child, so hiding the slot
        // does not hide it; HideSlot clears its alpha separately.
        LittlePopup = Instantiate(LittlePopupPrefab) as GameObject;
        LittlePopup.transform.SetParent(transform.parent, false);
        LittlePopup.transform.SetAsLastSibling();

        // Starts hidden and is bound to this slot's trigger so hovering can show it.
        LittlePopup.GetComponent<AutosizedPopup>().HidePopupForce();
        Trigger.SetPopup(LittlePopup);
    }

    public bool RefillSlot(GameData.ItemType atype, int needed)
    {
        bool enough = true;
        gameObject.SetActive(true);


        // The sprite is looked up in the items atlas by the enum name plus .png, so every item
        // type needs a matching frame.
        Icon.sprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", atype.ToString() + ".png");
        
        
        // Icons are drawn at 64 by 64 unless the sprite is smaller on both sides; a 40 by 50
        // sprite keeps its native size, while an 80 by 50 one is scaled into the 64 box.
        Icon.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(64f, 64f);

        if (Icon.sprite.rect.height < 64f)
        {
            if (Icon.sprite.rect.width < 64f)
            {
                Icon.SetNativeSize();
            }   
        }
        
        _type = atype;
        Text.text = needed.ToString();



        // Returns true when the player has at least the needed amount; the count text turns red
        // otherwise.
        if (IsEnoughItems(atype, needed) == false)
        {
            Text.color = Color.red;
            enough = false;
        }
        else
        {
            Text.color = Color.white;
            enough = true;
        }

        ReInit();

        return enough;
    }

    public void HidePopupForce()
    {
        LeanTween.cancel(LittlePopup);
        var cg = LittlePopup.GetComponent<CanvasGroup>();
        cg.alpha = 0.0f;
    }

    /// <summary>
    /// Same as HidePopupForce, but for any given popup: its tweens are stopped and its CanvasGroup
    /// alpha is set to 0.
    /// </summary>
    public void HidePopupForce(GameObject popup)
    {
        LeanTween.cancel (popup);
        CanvasGroup cg = popup.GetComponent<CanvasGroup> ();
        cg.alpha = 0.0f;
    }

    public void HideSlot()
    {
        gameObject.SetActive(false);
        HidePopupForce();       
    }

    public bool IsEnoughItems(GameData.ItemType itemType, int itemsNeeded)
    {
        // Wood, stone and food are checked against the user's resource totals; every other type is
        // checked against the item count.
        if (itemType == GameData.ItemType.Wood)
        {
            if (Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Wood] < itemsNeeded)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else if (itemType == GameData.ItemType.Stone)
        {
            if (Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Stone] < itemsNeeded)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else if (itemType == GameData.ItemType.Food)
        {
            if (Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Food] < itemsNeeded)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else if (Singleton<GameManager>.Instance.Settings.User.GetItemsCount(itemType) < itemsNeeded)
        {
            return false;
        }
        else
        {
            return true;
        }

    }

    private void ReInit()
    {
        // The popup text always takes its count from GetItemsCount, for every item type.
        int count = Singleton<GameManager>.Instance.Settings.User.GetItemsCount(_type);

        string text = Localer.GetText("YouHave");
        string mid = count.ToString();
        string ftx = Localer.GetText(_type.ToString());
        
        // In the YouHave text, {0} becomes the localised item name and {1} becomes the count.
        text = text.Replace("{0}", ftx);
        text = text.Replace("{1}", mid);
        
        LittlePopup.GetComponent<AutosizedPopup>().SetText(text);

        // The popup reuses the slot's current icon sprite.
        LittlePopup.transform.Find("Icon").GetComponent<Image>().sprite = Icon.sprite;
    }
}
