/*
 * Shows a purchase window for one powerup priced in gold and lets the player buy copies of it with
 * gold. Start must run first, because it caches the child references and the start position of
 * each powerup's popup effect. OpenForm reads the powerup type and the caller flags from the event
 * data, then fills in the icon, the localized texts and the cost, and sets _canBuy through
 * UpdateBuyButton. Each buy click then either spends gold or sends the player to the gold shop.
 * When the window was opened from the resurrect screen, closing it asks for the resurrect window
 * again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PowerupBuyWindowUIController : BaseUIController
{
    /// <summary>
    /// Offset added to a popup's start position to get where its one-second rise ends; for Bomb the
    /// popup moves from (17, 146) to (17, 216).
    /// </summary>
    public static Vector3 BUY_POWERUP_EFFECT_DISTANCE = new Vector3(0, 70, 0);

    GameData.PowerUpType _powerupType;
    private UIButton _powerupBuyButton;
    //Powerup info
    private Text _nameText;
    private Text _descriptionText;
    //Buy block
    private Text _costText;
    //powerup icon
    private Image _Icon;

    private int _cost;

    private GameObject _popupPrefab;

    private GameObject _fon;

    private bool _isShowing;

    /// <summary>
    /// Start position of the "+1" popup for each powerup type, filled in Start; the lookup in
    /// PowerupBuyButtonOnClick needs an entry for the bought type.
    /// </summary>
    private Dictionary<GameData.PowerUpType, Vector3> _effectsPoses;

    /// <summary>
    /// Set from the "fromScreen" key; only the value "resurrect" changes behaviour on close.
    /// </summary>
    private string _fromScreen;

    private bool _canBuy;

    private GameObject _resurrectPatch;

    /// <summary>
    /// True when the event data has a "one_boots" key; the window then closes itself after one
    /// successful purchase.
    /// </summary>
    private bool _oneBoots;

    public override bool OpenForm(EventData e)
    {
        TryRescale();
        // A second open while the window is showing is refused, so the displayed powerup is not
        // overwritten.
        if (_isShowing) return false;

        _powerupType = (GameData.PowerUpType)e.Data["powerup"];

        _resurrectPatch.SetActive(false);

        _oneBoots = e.Data.ContainsKey("one_boots");

        object fromScreen;
        if (e.Data.TryGetValue("fromScreen", out fromScreen))
        {
            _fromScreen = (string)fromScreen;
            if (_fromScreen == "resurrect")
            {
                // When the patch is requested, only the patch object is shown, and the method
                // returns before the texts and cost are filled and before _isShowing is set.
                if (e.Data.ContainsKey("resurrect_patch")) 
                {
                    _resurrectPatch.SetActive(true);
                    return true;
                }
            }
        }

        // The image list is indexed by the enum value minus one, so a type with value 3 uses
        // PowerupImages[2].
        _Icon.sprite = _fon.GetComponent<PowerupImagesContainer>().PowerupImages[(int)_powerupType - 1];
        _Icon.SetNativeSize();
        //Powerup info
        //Name
        _nameText.text = Localer.GetText(_powerupType.ToString());
        //Description
        var descript = Localer.GetText(_powerupType.ToString() + "_descr");
        // Morningstar's description has a {0} slot filled with its upgrade level plus three, so
        // level 2 shows 5.
        if(_powerupType == GameData.PowerUpType.Morningstar)
            descript = descript.Replace("{0}", (GameManager.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + 3).ToString());
        _descriptionText.text = descript;
        
        _cost = GameManager.Instance.GameData.XMLPowerUpData[_powerupType].GoldBarsCosts;


        _costText.text = _cost.ToString();
        UpdateBuyButton();
        _isShowing = true;
        return true;
    }

    void Start()
    {
        _isShowing = false;

        _effectsPoses = new Dictionary<GameData.PowerUpType, Vector3>();
        _effectsPoses.Add(GameData.PowerUpType.Bomb, new Vector3(17, 146));
        _effectsPoses.Add(GameData.PowerUpType.Boots, new Vector3(17, 66));
        _effectsPoses.Add(GameData.PowerUpType.Lightning, new Vector3(17, -19));
        _effectsPoses.Add(GameData.PowerUpType.Morningstar, new Vector3(17, -98));
        _effectsPoses.Add(GameData.PowerUpType.Tornado, new Vector3(17, -174));
        _effectsPoses.Add(GameData.PowerUpType.Fire, new Vector3(17, -264));

        var fon = transform.Find("PowerupBuyFon");

        _fon = fon.gameObject;
        _nameText = fon.Find("NameText").GetComponent<Text>();
        _descriptionText = fon.Find("DescriptionText").GetComponent<Text>();
        _costText = fon.Find("CostText").GetComponent<Text>();
        _Icon = fon.Find("Icon").GetComponent<Image>();

        _powerupBuyButton = transform.Find("PowerupBuyButton").GetComponent<UIButton>();

        _resurrectPatch = transform.Find("ResurrectPatch").gameObject;

        _resurrectPatch.SetActive(false);

        gameObject.SetActive(false);
    }

    public void PowerupBuyButtonOnClick()
    {
        // Without enough gold, the click hides this window and opens the shop's gold tab, passing
        // the powerup along.
        if (!_canBuy)
        {
            _isShowing = false;
            Hide();
            EventData openFormEvent = new EventData("OnOpenFormNeededEvent");
            openFormEvent.Data["form"] = UIConsts.FORM_ID.SHOP;
            openFormEvent.Data["tab"] = "gold";
            openFormEvent.Data["powerup"] = _powerupType;
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(openFormEvent);

            return;
        }

        MusicManager.playSound("buy_item_from_shop");
        //animate
        if (_popupPrefab == null)
        {
            _popupPrefab = Resources.Load("Prefabs/UI/powerup_buy/PowerupBuyPlus1Anim", typeof(GameObject)) as GameObject;
        }
        GameObject popup = Instantiate(_popupPrefab, transform.position, transform.rotation) as GameObject;
        popup.transform.SetParent(transform.parent, false);

        var effectPos = _effectsPoses[_powerupType];
        var popupRectTransfrom = popup.GetComponent<RectTransform>();
        popupRectTransfrom.anchoredPosition3D = effectPos;
        var textObj = popup.transform.Find("Text").gameObject;
        LeanTween.value(popup, effectPos, effectPos + BUY_POWERUP_EFFECT_DISTANCE, 1f)
            .setEase(LeanTweenType.easeOutQuad)
            .setOnUpdate((Vector3 vec) => popupRectTransfrom.anchoredPosition3D = vec);
        // The text fades in over 0.2 s and starts fading out at 0.75 s, reaching zero at 0.95 s;
        // the popup is destroyed at 1.1 s, after the rise and both fades are done.
        LeanTween.textAlpha(textObj.GetComponent<RectTransform>(), 1f, 0.2f);
        LeanTween.textAlpha(textObj.GetComponent<RectTransform>(), 0, 0.2f).setDelay(0.75f);

        Destroy(popup, 1.1f);

        // Gold is spent after the animation starts; the count then goes up by one, and
        // OnPowerUpChangedEvent lets other screens refresh.
        GameManager.Instance.Settings.User.RemoveGold(_cost);

        int count = GameManager.Instance.Settings.User.PowerUpCounter[_powerupType];
        count++;
        GameManager.Instance.Settings.User.PowerUpCounter[_powerupType] = count;
        EventData changePowerupEvent = new EventData("OnPowerUpChangedEvent");
        GameManager.Instance.EventManager.CallOnPowerUpChangedEvent(changePowerupEvent);

        UpdateBuyButton();
        if(_oneBoots)
        {
            ButtonCloseOnClick();
        }
    }

    /// <summary>
    /// Equal gold counts as affordable: cost 30 with 30 gold gives white text and _canBuy true,
    /// while 29 gold gives red text and _canBuy false.
    /// </summary>
    private void UpdateBuyButton()
    {
        if (_cost <= GameManager.Instance.Settings.User.GetGoldCount())
        {
            _costText.color = Color.white;
            _canBuy = true;
            _powerupBuyButton.Enable();
        }
        else
        {
            _costText.color = Color.red;
            _canBuy = false;
        }
    }

    public void ButtonCloseOnClick()
    {
        _isShowing = false;
        Hide();

        if (!String.IsNullOrEmpty(_fromScreen)) 
        {
            if (_fromScreen == "resurrect")
            {
                // Invoke calls the method by its name, so renaming CallResurrectWindow breaks this
                // without a compile error; the delay lets the hide tween finish first.
                Invoke("CallResurrectWindow", UIConsts.SHOW_TWEEN_TIME);
            }
        }
    }

    private void CallResurrectWindow()
    {
        EventData openFormEvent = new EventData("OnOpenFormNeededEvent");
        openFormEvent.Data["form"] = UIConsts.FORM_ID.RESURRECT_WINDOW;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(openFormEvent);
    }

    /// <summary>
    /// Opens the gold shop tab for Boots and sets resurrect_patch, the same key OpenForm checks
    /// when it is called from the resurrect screen.
    /// </summary>
    public void ButtonBuyGoldOnClick()
    {
        _isShowing = false;
        Hide();

        EventData openFormEvent = new EventData("OnOpenFormNeededEvent");
        openFormEvent.Data["form"] = UIConsts.FORM_ID.SHOP;
        openFormEvent.Data["tab"] = "gold";
        openFormEvent.Data["powerup"] = GameData.PowerUpType.Boots;
        openFormEvent.Data["resurrect_patch"] = true;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(openFormEvent);
    }
}
