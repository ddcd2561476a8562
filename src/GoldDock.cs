/*
 * Shows the player's gold in a counter that counts toward each new value and pops a "+n" label
 * when gold rises. Start sets the first value directly. After that, each gold-changed event
 * compares the new total with the last target in _count and spawns the popup only for a positive
 * difference. It then tweens the shown number from _currentCount toward the new target.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoldDock : MonoBehaviour
{
    /// <summary>
    /// Seconds of counting per unit of change, so a change of 200 takes 2 s.
    /// </summary>
    private const float CHANGE_SPEED = 0.01f;
    /// <summary>
    /// Cap on the count animation, reached at a change of 500 or more.
    /// </summary>
    private const float MAX_TIME = 5f;

    private Text _countText;
    private GameObject _heartDockPlusPopupPrefab;

    /// <summary>
    /// Target the counter is heading to; _currentCount is the value on screen, which lags behind
    /// during a tween.
    /// </summary>
    private int _count;
    private int _currentCount;

    // Use this for initialization
    void Awake()
    {
        EventManager.OnGoldCountChangedEvent += OnGoldCountChanged;

        _heartDockPlusPopupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/HeartDockPlusPopup", typeof(GameObject)) as GameObject;
    }

    void OnDestroy()
    {
        EventManager.OnGoldCountChangedEvent -= OnGoldCountChanged;
    }

    private void OnGoldCountChanged(EventData e)
    {
        int goldCount = GameManager.Instance.Settings.User.GetGoldCount();
        int diff = goldCount - _count;
        if (diff > 0)
        {
            GameObject instance = Instantiate(_heartDockPlusPopupPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            instance.GetComponent<HeartDockPlusPopup>().SetAmount(diff);
            instance.GetComponent<HeartDockPlusPopup>().StartAnimation();
            instance.transform.SetParent(this.transform, false);
            instance.transform.localPosition = new Vector3(-45, -10, 0);
            instance.transform.SetAsLastSibling();
        }
        SetCount(goldCount);
    }
    
    // Use this for initialization
    void Start()
    {
        _countText = transform.Find("CountText").GetComponent<Text>();
        SetCountForce(GameManager.Instance.Settings.User.GetGoldCount());
    }

    private void SetCountForce(int count)
    {
        // Cancelling stops a running count tween from overwriting the value set here.
        LeanTween.cancel(this.gameObject);
        _count = count;
        UpdateCount(count);
    }

    private void UpdateCount(int count)
    {
        _countText.text = count.ToString();
        _currentCount = count;
    }

    private void SetCount(int count)
    {
        _count = count;
        GameObject obj = this.gameObject;
        // Only one count tween runs at a time, and the new one starts from the value on screen, so
        // an interrupted count continues without a jump.
        LeanTween.cancel(obj);
        float time = CHANGE_SPEED * Mathf.Abs(_count - _currentCount);
        if (time > MAX_TIME)
            time = MAX_TIME;
        LeanTween.value(obj, (float)_currentCount, (float)_count, time).setOnUpdate(
            delegate (float val)
            {
                // Truncating the float makes the shown number step in whole units.
                UpdateCount((int)val);
            });
    }

    //--------------------------------------
    //  Actions
    //--------------------------------------

    public void PlusButtonOnClick()
    {
        EventData data = new EventData("OnOpenFormNeededEvent");
		data.Data["tab"] = "gold";
        data.Data["form"] = UIConsts.FORM_ID.SHOP;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(data);
    }

}
