/*
 * Slides a notification banner down into view for a few seconds and back up, showing either a
 * tiles cleared or a board cleared message. Start stores the rest position and parks the banner
 * 100 units higher. Each show event restarts ShowSequence, which first hides the banner and
 * switches icon and text when the message type differs from the shown one, then slides in, waits
 * 4.5 seconds and slides out. A hide event stops the sequence and slides the banner out at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ClearedTilesNotification : MonoBehaviour
{
    public enum NotifyType
    {
        LevelTilesCleared = 0,
        BoardCleared = 1
    }

    /// <summary>
    /// Height above the rest position where the banner waits hidden.
    /// </summary>
    private const float MOVE_OFFSET = 100f;
    private const float HIDE_SHOW_TIME = 0.5f;

    public GameObject LevelTileIcon = null;
    public Text NotifyText = null;

    private Vector3 _startPosition = Vector3.zero;
    private Vector3 _endPosition = Vector3.zero;

    private NotifyType _currentNotifyType;
    private NotifyType _nextNotifyType;

    private RectTransform _rectTransform = null;

    // Use this for initialization
    void Start()
    {
        EventManager.OnShowLevelTilesClearedNotify += OnShowLevelTilesClearedNotify;
        EventManager.OnHideLevelTilesClearedNotify += OnHideLevelTilesClearedNotify;

        _rectTransform = gameObject.GetComponent<RectTransform>();

        _startPosition = _rectTransform.anchoredPosition3D;
        _endPosition = _startPosition + new Vector3(0f, MOVE_OFFSET, 0f);

        _rectTransform.anchoredPosition3D = _endPosition;

        // The starting type is LevelTilesCleared, so a first show of that type keeps the icon and
        // text already set on the object.
        _currentNotifyType = NotifyType.LevelTilesCleared;
    }

    private void OnDestroy()
    {
        EventManager.OnShowLevelTilesClearedNotify -= OnShowLevelTilesClearedNotify;
        EventManager.OnHideLevelTilesClearedNotify -= OnHideLevelTilesClearedNotify;
    }

    private void OnShowLevelTilesClearedNotify(EventData e)
    {
        // The type is stored before the restart, so the new sequence reads the latest request.
        _nextNotifyType = (NotifyType)e.Data["Type"];
        // Stopping by name works because the coroutine is also started by name, so a new request
        // replaces any running sequence.
        StopCoroutine("ShowSequence");
        StartCoroutine("ShowSequence");
    }

    private void OnHideLevelTilesClearedNotify(EventData e)
    {
        StopCoroutine("ShowSequence");
        HidePopup();
    }

    private void HidePopup()
    {
        LeanTween.cancel(gameObject);

        LeanTween.value(gameObject, _rectTransform.anchoredPosition3D, _endPosition, HIDE_SHOW_TIME).setOnUpdate((Vector3 val) =>
        {
            _rectTransform.anchoredPosition3D = val;
        }
        ).setEase(LeanTweenType.easeInBack);
    }

    IEnumerator ShowSequence()
    {
        LeanTween.cancel(gameObject);

        if (_currentNotifyType != _nextNotifyType)
        {
            HidePopup();

            // Waits as long as the hide tween so the text changes only while the banner is out of
            // view.
            yield return new WaitForSeconds(0.5f);

            if (_nextNotifyType == NotifyType.BoardCleared)
            {
                LevelTileIcon.SetActive(false);
                NotifyText.text = Localer.GetText("BoardClearedNotify");
            }
            else
            {
                LevelTileIcon.SetActive(true);
                NotifyText.text = Localer.GetText("TilesClearedNotify");
            }

            _currentNotifyType = _nextNotifyType;
        }

        LeanTween.value(gameObject, _rectTransform.anchoredPosition3D, _startPosition, HIDE_SHOW_TIME).setOnUpdate((Vector3 val) =>
        {
            _rectTransform.anchoredPosition3D = val;
        }
        ).setEase(LeanTweenType.easeOutBack);

        // The banner stays in view 4.5 seconds before sliding back up.
        yield return new WaitForSeconds(4.5f);

        LeanTween.value(gameObject, _rectTransform.anchoredPosition3D, _endPosition, HIDE_SHOW_TIME).setOnUpdate((Vector3 val) =>
        {
            _rectTransform.anchoredPosition3D = val;
        }
        ).setEase(LeanTweenType.easeInBack);
    }
}
