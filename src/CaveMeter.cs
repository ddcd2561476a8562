/*
 * Moves a marker along a vertical track for cave levels, at a fraction between StartMarkerY and
 * EndMarkerY taken from events. Once the match board is ready the meter destroys itself on other
 * level types, and otherwise resets the marker to the start.
 */
using UnityEngine;

public class CaveMeter : MonoBehaviour 
{
    public float StartMarkerY;
    public float EndMarkerY;

    public float BottomCavePositionY;
    public GameObject Marker;
    
    private void Awake()
    {
        EventManager.OnCaveMarkerPositionChangedEvent += OnCaveMarkerPositionChangedEvent;
    }

    private void OnDestroy()
    {
        EventManager.OnCaveMarkerPositionChangedEvent -= OnCaveMarkerPositionChangedEvent;
    }

    void OnCaveMarkerPositionChangedEvent(EventData e)
    {
        // The key is checked exactly as spelled; with it present the marker slides to
        // BottomCavePositionY over three seconds and no percentage is read.
        if (e.Data.ContainsKey("MoveToBotoom"))
        {
            // Move bottom
            LeanTween.cancel(Marker);
            LeanTween.moveLocalY(Marker, BottomCavePositionY, 3.0f);
        }
        else
        {
            float percent = (float)e.Data["Position"];
            bool animated = (bool)e.Data["Animated"];

            UpdatePosition(percent, animated);
        }
        
    }

    /// <summary>
    /// Polls every half second until the match board exists and is initialized.
    /// </summary>
    void TryInit()
    {
        if (Singleton<GameManager>.Instance.Player.MatchBoardData != null && Singleton<GameManager>.Instance.Player.MatchBoardData.Initialized)
        {
            Init();
        }
        else
        {
            Invoke("TryInit", 0.5f);
        }
    }

    void Init()
    {
        if (Singleton<GameManager>.Instance.Player.MatchBoardData.LevelType != LevelType.Cave)
        {
            Destroy(gameObject);
        }
        else
        {
            UpdatePosition(0, false);
        }
    }

    void Start()
    {
        TryInit();
    }

    void UpdatePosition(float percent, bool animated)
    {
        Vector3 markerPos = Marker.transform.localPosition;
        // Lerp clamps the fraction to 0..1; with StartMarkerY -100 and EndMarkerY 100, 0.5 puts
        // the marker at 0.
        markerPos.y = Mathf.Lerp(StartMarkerY, EndMarkerY, percent);

        LeanTween.cancel(Marker);
        // Even an instant update runs as a 0.01 second tween, after any running tween is
        // cancelled.
        LeanTween.moveLocalY(Marker, markerPos.y, animated ? 1.0f : 0.01f);
    }
}
