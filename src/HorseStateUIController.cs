/*
 * Fills a horse status window from the user's settings, picking one of four localized name and
 * moves-bonus text pairs by the horse's current state and the icon by horse type. Start looks up
 * the text and icon under the background child and then hides the object, so Refill relies on
 * Start having run. OpenForm refills and marks the form active half a second later, and while the
 * object exists a horse-state-changed event refills it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class HorseStateUIController : BaseUIController
{

    private Image Icon;
    private Text AText;
    private Transform Fon;

    public override bool OpenForm(EventData e)
    {
        // An already active form is not refilled or reopened, and the false result tells the
        // caller nothing was opened.
        if (Active) return false;
        Refill();
        // Active is set by name through Invoke after 0.5 seconds, so renaming SetActiveUI would
        // silently stop the form from ever becoming active.
        Invoke("SetActiveUI", 0.5f);
        return true;
    }

    private void SetActiveUI()
    {
        Active = true;
    }
    // Use this for initialization
    void Start()
    {
        ReInit();

        ClickOutside = true;

        Fon = transform.Find("HorseStateWindowFon");
        AText = Fon.Find("Text").GetComponent<Text>();
        Icon = Fon.Find("Icon").GetComponent<Image>();
        gameObject.SetActive(false);
    }

    private void Update()
    {
        UpdateInput();
    }

    private void Awake()
    {
        base.Awake();
        // Subscribed in Awake and removed in OnDestroy so the handler never outlives this object.
        EventManager.OnHorseStateChangedEvent += OnHorseStateChange;
    }

    private void OnDestroy()
    {
        base.OnDestroy();
        EventManager.OnHorseStateChangedEvent -= OnHorseStateChange;
    }

    void OnHorseStateChange(EventData e)
    {
        Refill();
    }


    private void Refill()
    {
        GameData.HorseState state = GameManager.Instance.Settings.User.HorseCurrentState;

        // HorseType is used directly as an index into the sprite list on the background object.
        Icon.sprite = Fon.GetComponent<SpritesKeeper>().Sprites[GameManager.Instance.Settings.User.HorseType];

        string stateText = string.Empty, bonusLine = string.Empty;

        if (state == GameData.HorseState.Healthy)
        {
            stateText = string.Format(Localer.GetText("HorseNameIsHealthy"), GameManager.Instance.Player.HorseName);
            // Only the healthy bonus gets an explicit "+" prefix; the other states pass their
            // constant unchanged.
            bonusLine = string.Format(Localer.GetText("HorseStateBonus_Halthy"),"+" + MatchConsts.HORSE_HEALTHY_MOVES_BONUS);
        }
        else
            if (state == GameData.HorseState.Normal)
        {
            stateText = string.Format(Localer.GetText("HorseNameIsNormal"), GameManager.Instance.Player.HorseName);
            bonusLine = string.Format(Localer.GetText("HorseStateBonus_Normal"), MatchConsts.HORSE_NORMAL_MOVES_BONUS);

        }
        else
            if (state == GameData.HorseState.Malnourished)
        {
            stateText = string.Format(Localer.GetText("HorseNameIsMalnourished"), GameManager.Instance.Player.HorseName);
            bonusLine = string.Format(Localer.GetText("HorseStateBonus_Malnourished"), MatchConsts.HORSE_MALNOURISHED_MOVES_BONUS.ToString());

        }
        else
        {
            // Any state other than the three checked above is shown with the dying texts.
            stateText = string.Format(Localer.GetText("HorseNameIsDying"), GameManager.Instance.Player.HorseName);
            bonusLine = string.Format(Localer.GetText("HorseStateBonus_Dying"), MatchConsts.HORSE_DYING_MOVES_BONUS.ToString());
        }

        // The final text is the name line, then the bonus line, then the shared closing text,
        // joined with no separators added here.
        stateText += bonusLine;
        stateText += Localer.GetText("KeepHorseHealthy");
        AText.text = stateText;
    }
}
