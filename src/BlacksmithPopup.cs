/*
 * Popup for one craftable item: it shows the icon, name, description and up to four material
 * slots, and controls the craft button. Start finds the child widgets, then InitPopup builds four
 * reusable slots and picks out the two hint triggers on the craft button. ShowPopup fills and
 * centres the slots for an item, and UpdatePopup re-checks materials and royal commendation to set
 * the button's look and which hint appears. ButtonCraftOnClick asks the parent to craft the item
 * and animates a filler bar. The next UpdatePopup cancels that animation and resets the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class BlacksmithPopup : MonoBehaviour
{
    public GameObject SlotPrefab;
    /// <summary>
    /// Indexed by the integer value of the craft item type, so the list order must match the enum.
    /// </summary>
    public List<Sprite> AveilableIcons;
    
    public Image Icon { get; set; }
    public GameObject AButtonCraft { get; set; }
    public Text TextName { get; set; }
    public Text TextDescription { get; set; }
    public Text TextMaterials { get; set; }    
    public List<BlacksmithPopupSlot> Slots { get; set; }
    public GameData.CraftItemType ItemType { get; set; }

    private PopupTrigger _NoCommedationTrigger;
    private PopupTrigger _NoMaterialsTrigger;

    private Vector3 _slotsPos;
    /// <summary>
    /// Horizontal spacing used to centre the visible slots.
    /// </summary>
    private float _slotWidth;

    private void InitPopup()
    {
        _slotsPos = new Vector3(0.0f, -60.0f, 0.0f);
        _slotWidth = 74.0f;
        ItemType = GameData.CraftItemType.None;

        Slots = new List<BlacksmithPopupSlot>();

        // Exactly four slots are built and reused, so a recipe may list at most four required
        // items or the slot indexing in ShowPopup and UpdatePopup fails.
        for (int i = 0; i < 4; i++)
        {
            GameObject goSlot = Instantiate(SlotPrefab, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
            goSlot.transform.parent = transform;
            goSlot.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            BlacksmithPopupSlot slotScript = goSlot.GetComponent<BlacksmithPopupSlot>();
            Slots.Add(slotScript);
            goSlot.transform.localPosition = _slotsPos;

            slotScript.InitSlot();
        }

        // Keeps the craft button drawn above the slots created just before.
        AButtonCraft.transform.SetAsLastSibling();

        PopupTrigger[] triggers = AButtonCraft.GetComponents<PopupTrigger>();

        // The trigger whose TextId is MissingMaterials becomes the missing-materials hint; any
        // other trigger becomes the commendation hint, the last one found winning.
        for (int i = 0; i < triggers.Length; i++)
        {
            if (triggers[i].TextId == "MissingMaterials")
            {
                _NoMaterialsTrigger = triggers[i];
            }
            else
            {
                _NoCommedationTrigger = triggers[i];
            }

        }

        
    }


    public void HideForce()
    {
        gameObject.SetActive(false);
    }

    public void ShowPopup(GameData.CraftItemType itemType, bool forceBlockCraft)
    {

        // Turning the object off and on again makes Unity run its disable and enable callbacks
        // even if it was already shown.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
        ItemType = itemType;
        // Resets the craft progress bar to empty width.
        AButtonCraft.transform.Find("Filler").transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
        
        if (itemType == GameData.CraftItemType.None)
        {
            Icon.gameObject.SetActive(false);
        }
        else
        {
            Icon.gameObject.SetActive(true);
            Icon.sprite = AveilableIcons[(int)ItemType];
            Icon.SetNativeSize();
        }
       
        // All four slots are hidden first, and only as many as the recipe needs are refilled
        // below.
        for (int i = 0; i < 4; i++)
        {
            Slots[i].HideSlot();
        }
            
        int slotsCount = Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[itemType].RequiredItems.Count;
        Vector3 newPos = _slotsPos;
            
        // Centres the row on x = 0. For three items and a width of 74 the first slot sits at -74,
        // then 0 and 74; for four items the slots sit at -111, -37, 37 and 111.
        newPos.x = -((slotsCount - 1) * _slotWidth) / 2.0f;
        
        bool canCraft = true;

        for (int i = 0; i < slotsCount; i++)
        {
            // RefillSlot returns true when the player has enough of that material, so canCraft
            // stays true only if every slot is satisfied.
            bool needMoreItems = Slots[i].RefillSlot(Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[itemType].RequiredItems[i].Id,
                                                            Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[itemType].RequiredItems[i].Count);
            canCraft = canCraft && needMoreItems;
            
            
            
            Slots[i].transform.localPosition = newPos;
                
            newPos.x += _slotWidth;
        }


        float commRoyal = Singleton<GameManager>.Instance.Settings.User.RoyalCommendation;

        // Crafting is enabled only with all materials, a positive royal commendation and no forced
        // block.
        if (canCraft && commRoyal > 0.0f && !forceBlockCraft)
        {
            AButtonCraft.GetComponent<UnityEngine.UI.Button>().enabled = true;            
        }
        else
        {
            AButtonCraft.GetComponent<UnityEngine.UI.Button>().enabled = false;
        }

        UpdatePopup(forceBlockCraft);
    }

    /// <summary>
    /// Refreshes the texts, stops any filler animation and re-evaluates the craft conditions. The
    /// button's interactable state, alpha and hint triggers all follow from that check, so this is
    /// the call to repeat after resources change.
    /// </summary>
    public void UpdatePopup(bool forceBlockCraft)
    {
        gameObject.SetActive(true);

        
        ReInit();
        // Cancels the filler tween started by ButtonCraftOnClick before the bar is reset.
        LeanTween.cancel(gameObject);
        AButtonCraft.transform.Find("Filler").transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
      

        // Reads the recipe again from the stored ItemType, so ShowPopup must have set it before
        // any later refresh.
        int slotsCount = Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[ItemType].RequiredItems.Count;
        

        bool canCraft = true;

        for (int i = 0; i < slotsCount; i++)
        {
            bool needMoreItems = Slots[i].RefillSlot(Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[ItemType].RequiredItems[i].Id,
                                                            Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[ItemType].RequiredItems[i].Count);
            canCraft = canCraft && needMoreItems;
        }

        float commRoyal = Singleton<GameManager>.Instance.Settings.User.RoyalCommendation;

        if (canCraft && commRoyal > 0.0f  && !forceBlockCraft)
        {
            AButtonCraft.GetComponent<Button>().interactable = true;
            AButtonCraft.GetComponent<UnityEngine.UI.Button>().enabled = true;
            AButtonCraft.GetComponent<Image>().CrossFadeAlpha(1.0f, 0.0f, false);
            AButtonCraft.transform.Find("Label").GetComponent<Text>().CrossFadeAlpha(1.0f, 0.0f, false);

            
            // When crafting is possible, any open hint popup is closed at once and both hints are
            // switched off.
            AutosizedPopup aPopup = _NoCommedationTrigger.GetPopupScript();
            if (aPopup != null) aPopup.HidePopupForce();

            aPopup = _NoMaterialsTrigger.GetPopupScript();
            if (aPopup != null) aPopup.HidePopupForce();

            
            _NoCommedationTrigger.enabled = false;
            _NoMaterialsTrigger.enabled = false;

        }
        else
        {
            AButtonCraft.GetComponent<Button>().interactable = false;
            AButtonCraft.GetComponent<UnityEngine.UI.Button>().enabled = false;
            // A blocked button is dimmed to 60 % alpha instantly, since the fade duration is 0.
            AButtonCraft.GetComponent<Image>().CrossFadeAlpha(0.6f, 0.0f, false);
            AButtonCraft.transform.Find("Label").GetComponent<Text>().CrossFadeAlpha(0.6f, 0.0f, false);
            
            if (forceBlockCraft == false)
            {
                // Missing materials take priority: the commendation hint is shown only when every
                // material is present.
                if (canCraft == false)
                {
                    _NoCommedationTrigger.enabled = false;
                    _NoMaterialsTrigger.enabled = true;
                }
                else
                {
                    _NoCommedationTrigger.enabled = true;
                    _NoMaterialsTrigger.enabled = false;
                }
            }
            else
            {
                
                // A forced block shows neither hint.
                AutosizedPopup aPopup = _NoCommedationTrigger.GetPopupScript();
                if (aPopup != null) aPopup.HidePopupForce();

                aPopup = _NoMaterialsTrigger.GetPopupScript();
                if (aPopup != null) aPopup.HidePopupForce();


                _NoCommedationTrigger.enabled = false;
                _NoMaterialsTrigger.enabled = false;
                
            }
        }
    }

    public void ButtonCraftOnClick()
    {
        // The button is disabled straight away so a second click cannot send another CraftItem
        // before the popup is refreshed.
        AButtonCraft.GetComponent<UnityEngine.UI.Button>().enabled = false;
        transform.parent.SendMessage("CraftItem", ItemType);
        

        // Grows the filler's x scale from 0 to 1 over five seconds; the tween is tied to this
        // object so UpdatePopup can cancel it.
        LeanTween.value(gameObject, new Vector3(0.0f, 1.0f, 1.0f), new Vector3(1.0f, 1.0f, 1.0f), 5.0f)
             .setOnUpdate((Vector3 val) =>
             {

                 AButtonCraft.transform.Find("Filler").transform.localScale = val;
             });
    }



    public void ReInit()
    {   
        TextMaterials.text = Localer.GetText("Materials");

        if (ItemType == GameData.CraftItemType.None)
        {
            TextName.text = string.Empty;
            TextDescription.text = string.Empty;
        }
        else
        {
            // Localisation keys are built as CI_ plus the enum name, with _descr appended for the
            // description.
            TextName.text = Localer.GetText("CI_" + ItemType.ToString());
            string description = Localer.GetText("CI_" + ItemType.ToString() + "_descr");



            if (ItemType == GameData.CraftItemType.Morningstar)
            {
                // For Morningstar, {0} in the description becomes the power-up upgrade level plus
                // 3; at level 2 it reads 5.
                int lvl = Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + 3;
                description = description.Replace("{0}", lvl.ToString());
            }

            TextDescription.text = description;
        }
        
        AButtonCraft.GetComponent<UIButton>().Label = Localer.GetText("Craft");
    }

    void Start()
    {
        // The children must be found before InitPopup, which uses the craft button; the popup
        // starts hidden.
        TextMaterials = transform.Find("Text_Materials").GetComponent<Text>();
        TextName = transform.Find("Text_Name").GetComponent<Text>();
        TextDescription = transform.Find("Text_Description").GetComponent<Text>();
        AButtonCraft = HelperFunctions.GetChildGameObject(gameObject, "ButtonCraft");
        Icon = HelperFunctions.GetChildGameObject(gameObject, "Icon").GetComponent<Image>();

        InitPopup();
        HideForce();
    }
}
