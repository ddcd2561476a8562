/*
 * Runs a one-reel slot machine reward screen. On enable it collects the power-ups whose state is
 * above -1, initializes the reel with them and blinks the spin knob. SpinKnobDown locks the knob,
 * plays the lever animation and starts the reel with a random winPosition; when the reel stops it
 * calls OnStopSpin, which grants and shows the reward. Closing the reward popup hides the machine
 * and raises the OnOneSlotMachineClosed event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SimpleSlotMachineController : MonoBehaviour
{
    public SimpleSlotController Slot;

    public GameObject knobeUp;
    public Sprite knobeUpN;
    public Sprite knobeUpH;

    public GameObject knobeDown;

    /// <summary>
    /// True from a lever pull until the reward popup closes, blocking further pulls.
    /// </summary>
    public bool isPlay;

    public AudioSource spinningSound;

    public List<GameData.PowerUpType> AvialablePowerUps;
    public AfterQuestPopup AAfterQuestPopup { get; set; }
    /// <summary>
    /// 0 means hard currency; k above 0 means AvialablePowerUps[k - 1]. Also given to the reel as
    /// the item index to stop on.
    /// </summary>
    int winPosition;

    private Coroutine _blinkKnobeUp = null;

    private void Awake()
    {
        AvialablePowerUps = new List<GameData.PowerUpType>();
    }

    private void Start()
    {
        // The reward popup is created once as a sibling of this machine and kept hidden until a
        // reward is shown.
        GameObject go = Instantiate(Resources.Load("Prefabs/Quests/AfterQuestPopup")) as GameObject;
        go.transform.parent = transform.parent;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        AAfterQuestPopup = go.GetComponent<AfterQuestPopup>();
        AAfterQuestPopup.HidePopupForce();
    }

    private void OnEnable()
    {
        int avialablePowerUps = 0;
        // Restores the knob labels to full opacity, undoing the fade from BlockSpinButton.
        LeanTween.textAlpha(knobeUp.transform.FindChild("txtSpin").GetComponent<RectTransform>(), 1f, 0.01f);
        LeanTween.textAlpha(knobeDown.transform.FindChild("txtSpin").GetComponent<RectTransform>(), 1f, 0.01f);

        AvialablePowerUps.Clear();
        foreach (GameData.PowerUpType value in System.Enum.GetValues(typeof(GameData.PowerUpType)))
        {
            // A power-up counts as available when its PowerUpsState value is above -1.
            if (Singleton<GameManager>.Instance.Settings.User.PowerUpsState[value] > -1)
            {
                avialablePowerUps++;
                AvialablePowerUps.Add(value);
            }
        }
        if (avialablePowerUps < 3)
        {
            Debug.LogWarning("Avialable PowerUps < 3");
        }

        Slot.Initialize(AvialablePowerUps);
        knobeUp.GetComponent<Button>().interactable = true;

        _blinkKnobeUp = StartCoroutine(BlinkSpinButton());
    }

    private void OnDisable()
    {
        StopSpinBlink();
    }

    private void BlockSpinButton()
    {
        StopSpinBlink();

        float alpha = 0.1f;
        float delay = 0f;

        knobeUp.GetComponent<Button>().interactable = false;
        LeanTween.textAlpha(knobeUp.transform.FindChild("txtSpin").GetComponent<RectTransform>(), alpha, 0.3f).setDelay(delay);
        LeanTween.textAlpha(knobeDown.transform.FindChild("txtSpin").GetComponent<RectTransform>(), alpha, 0.3f).setDelay(delay);
    }

    /// <summary>
    /// Alternates the knob between its normal and highlighted sprite every 0.5 seconds until
    /// StopSpinBlink stops it.
    /// </summary>
    private IEnumerator BlinkSpinButton()
    {
        for (int i = 0; i < int.MaxValue; i++)
        {
            if (i % 2 != 0)
            {
                knobeUp.GetComponent<Button>().image.sprite = knobeUpH;
            }
            else
            {
                knobeUp.GetComponent<Button>().image.sprite = knobeUpN;
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    private void StopSpinBlink()
    {
        if (null != _blinkKnobeUp)
        {
            StopCoroutine(_blinkKnobeUp);
            _blinkKnobeUp = null;
        }

        knobeUp.GetComponent<Button>().image.sprite = knobeUpN;
    }

    public void StartTween()
    {
        spinningSound.volume = Singleton<GameManager>.Instance.Settings.User.SoundVolume;
        spinningSound.Play();
        SimpleSlotController slot = Slot.GetComponent<SimpleSlotController>();

        // Random.Range with ints excludes the upper bound, so the result runs from 0 to
        // AvialablePowerUps.Count. Example: 3 power-ups give 0 to 3, and 2 selects
        // AvialablePowerUps[1].
        winPosition = Random.Range(0, AvialablePowerUps.Count + 1);

        slot.winPosition = winPosition;
        slot.StartTween();
    }

    private IEnumerator ShowRewardPopup(GameData.RewardType rewardType, string rewardInfo)
    {
        // The popup appears 2.4 seconds after GetRewards starts this coroutine.
        yield return new WaitForSeconds(2.4f); //time of spinning
        Singleton<GameManager>.Instance.EventManager.CallOnNeedUpdateBlacksmithBubbleEvent(null);
        //ShowPopup
        AAfterQuestPopup.transform.SetAsLastSibling();
        AAfterQuestPopup.SetSlotMachineType();
        AAfterQuestPopup.ShowAfterQuestPopup(rewardType, rewardInfo);
        AAfterQuestPopup.onHide += OnClosePopup;
    }

    void OnClosePopup()
    {
        // Allows another pull, then hides the machine after a short delay.
        isPlay = false;
        Invoke("OnRewardReceived", 0.1f);
    }

    private IEnumerator PlaySound3Times()
    {
        for (int i = 0; i < 3; i++)
        {
            MusicManager.playSound("rewarding chime 33");
            yield return new WaitForSeconds(0.8f); //2 times sound clip: to avoid overlaping
        }
    }

    void GetRewards()
    {
        // Hard currency is shown with amount 1 in the popup; only the power-up branch updates a
        // counter here.
        if (winPosition == 0)
        {
            GameData.RewardType rewardType = GameData.RewardType.RT_HardCurrency;
            int rewardCoeff = 1;

            StartCoroutine(ShowRewardPopup(rewardType, rewardCoeff.ToString()));
        }
        else
        {
            StartCoroutine(ShowRewardPopup(GameData.RewardType.RT_PowerUp, AvialablePowerUps[winPosition-1].ToString() + " " + 1));

            // The won power-up's counter in the user settings goes up by one.
            Singleton<GameManager>.Instance.Settings.User.PowerUpCounter[AvialablePowerUps[winPosition - 1]]++;
        }
    }

    void OnRewardReceived()
    {
        Hide();
        // Waits twice the hide tween time so the close event follows the hide animation.
        Invoke("StartMatch3Level", UIConsts.HIDE_TWEEN_TIME * 2);
    }

    void StartMatch3Level()
    {
        EventData eventData = new EventData("OnOneSlotMachineClosed");
        Singleton<GameManager>.Instance.EventManager.CallOnOneSlotMachineClosed(eventData);
    }

    #region Stop rolling

    bool IsRotate()
    {
        bool isRotate = false;
        if (Slot.GetComponent<SimpleSlotController>().isTween)
        {
            isRotate = true;
        }
        return isRotate;
    }

    public void OnStopSpin()
    {
        // Called by the reel after it clears isTween, so the reward branch runs; the stop sound
        // plays in either case.
        MusicManager.playSound("slow_machine_slot_stop");
        bool isRotate = IsRotate();
        if (!isRotate)
        {
            spinningSound.Stop();
            GetRewards();
        }

    }

    public void SpinKnobDown()
    {
        if (!isPlay)
        {
            isPlay = true;
            BlockSpinButton();
            StartCoroutine("WaitAnkPickUpKnobe");
        }
    }

    IEnumerator WaitAnkPickUpKnobe()
    {
        // Shows the pulled knob for 0.9 seconds while the reel starts, then brings the raised knob
        // back.
        MusicManager.playSound("slot_machine_level_pull");
        knobeUp.SetActive(false);
        knobeDown.SetActive(true);
        StartTween();
        yield return new WaitForSeconds(0.9f);
        knobeDown.SetActive(false);
        knobeUp.SetActive(true);
    }

    #endregion

    void Hide()
    {
        SimpleSlotMachineUIController uiController = transform.parent.parent.GetComponent<SimpleSlotMachineUIController>();
        uiController.Hide();
    }
}
