/*
 * Drives one required-item cell of a quest card. InitSlot caches the Icon and Text children, and
 * RefillSlot then shows an item's sprite and needed count, colouring the count red when the user
 * holds too few. RefillSlot also points the attached popup at a "you have" tooltip.
 */
using System; 
using UnityEngine; 
using UnityEngine.UI; 

public class QuestSlot : MonoBehaviour { 
	private const float SHOW_HIDE_SPEED = 0.2f;
	
	public Text Text { get; set; } 
	public Image Icon { get; set; }
    public AutosizedPopup Popup { get; set; }

    public PopupTrigger APopupTrigger;

	protected GameData.ItemType _type;

	/// <summary>
	/// Must run before RefillSlot, which uses Icon and Text.
	/// </summary>
	public void InitSlot() {
		transform.localScale = new Vector3(1, 1, 1);
		Icon = transform.Find("Icon").GetComponent<Image>();
		Text = transform.Find("Text").GetComponent<Text>(); 
	}

	/// <summary>
	/// Returns false when the user holds fewer than needed; e.g. needing 5 wood while holding 3
	/// gives a red 5 and false.
	/// </summary>
	public bool RefillSlot(GameData.ItemType atype, int needed, bool isScreenCoords = false) {
		bool retValue = true;
		gameObject.SetActive(true);

		Icon.sprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", atype + ".png");
		// A sprite at least 54 on both sides keeps the prefab's icon size, and a smaller one is
		// shown at its native size.
		if (Icon.sprite.rect.width < 54 || Icon.sprite.rect.height < 54) {
			Icon.SetNativeSize();
		}
		_type = atype;
		Text.text = needed.ToString();

		if (!IsEnoughItems(atype, needed)) {
			Text.color = Color.red;
			retValue = false;
		} else {
			Text.color = Color.white;
			retValue = true;
		}

		// ReInit runs first because it fetches Popup from APopupTrigger when none is set, and
		// ScreenCoords is assigned on Popup right after.
		ReInit();

        Popup.ScreenCoords = isScreenCoords;

        if (isScreenCoords) {
            APopupTrigger.enabled = false;
        } else {
            APopupTrigger.enabled = true;
        }

		return retValue;
	}

	public void HideSlot() {
        gameObject.SetActive(false);
	}

	/// <summary>
	/// Wood, stone and food are checked against the Resources table, and every other type against
	/// GetItemsCount.
	/// </summary>
	public bool IsEnoughItems(GameData.ItemType itemType, int itemsNeeded) {
		if (itemType == GameData.ItemType.Wood) {
			if (Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Wood] < itemsNeeded) {
				return false;
			}
		} else if (itemType == GameData.ItemType.Stone) {
			if (Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Stone] < itemsNeeded) {
				return false;
			}
		} else if (itemType == GameData.ItemType.Food) {
			if (Singleton<GameManager>.Instance.Settings.User.Resources[ResourceType.Food] < itemsNeeded) {
				return false;
			}
		} else if (Singleton<GameManager>.Instance.Settings.User.GetItemsCount(itemType) < itemsNeeded) {
			return false;
		}
		return true;
	}

	private void ReInit() {
		// The tooltip fills {0} with the item's localized name and {1} with its count from
		// GetItemsCount, and the slot's sprite is copied to the popup's Icon child.
		int count = Singleton<GameManager>.Instance.Settings.User.GetItemsCount(_type);
		string popupText = Localer.GetText("YouHave");
		string item = count.ToString(); 
		string what = Localer.GetText(_type.ToString());
        popupText = popupText.Replace("{0}", what);
        popupText = popupText.Replace("{1}", item);

        if (Popup == null) {
            Popup = APopupTrigger.GetPopupScript();
        }
		Popup.SetText(popupText);
		Popup.transform.Find("Icon").GetComponent<Image>().sprite = Icon.sprite;
	}
}
