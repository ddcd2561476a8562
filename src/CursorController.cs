/*
 * Draws a custom cursor for the match-three board inside the parent canvas and moves it with the
 * mouse. A container object holds the current cursor prefab and a sunburst rod that is hidden
 * until enabled. Events set or remove the cursor prefab, fix its position from outside, play a
 * smash swing and fade or toggle the rod. Each frame Update converts the mouse position into
 * canvas-local coordinates unless the cursor is stuck, in which case only position events move it.
 */
using UnityEngine;

public class CursorController : MonoBehaviour
{
    private GameObject _cursorContainer;
    private GameObject _cursor;
    private GameObject _dowsonRod;
    private CanvasGroup _dowsonRodCanvas;
    private Canvas _canvas;
    /// <summary>
    /// Screen offset added to the mouse before conversion; power-up cursors use one cell height,
    /// others zero.
    /// </summary>
    private Vector3 _cursorDelta;
    /// <summary>
    /// While true, Update leaves the container alone and only OnUpdateMatch3Cursor positions it.
    /// </summary>
    private bool _cursorStucked;
    
    void Start ()
    {
        _cursorStucked = false;
        _cursorDelta = Vector3.zero;
        // The canvas is searched from the parent upward; its camera and size are needed to convert
        // mouse positions.
        _canvas = transform.parent.GetComponentInParent<Canvas>();
        _cursor = null;

        _cursorContainer = new GameObject();
        _cursorContainer.name = "Cursor";
        _cursorContainer.transform.SetParent(transform, false);

        GameObject dowsonRodTemplate = Resources.Load("Prefabs/Effects/Sunburst/SunburstCursor", typeof(GameObject)) as GameObject;
        _dowsonRod = Instantiate<GameObject>(dowsonRodTemplate);
        _dowsonRod.transform.SetParent(_cursorContainer.transform, false);
        _dowsonRodCanvas = _dowsonRod.GetComponent<CanvasGroup>();
        _dowsonRod.SetActive(false);

        EventManager.OnSetMatch3Cursor += OnSetMatch3Cursor;
        EventManager.OnRemoveMatch3Cursor += OnRemoveMatch3Cursor;
        EventManager.OnPlaySmashAnim += OnPlaySmashAnim;
        EventManager.OnDownsonRodEvent += OnDownsonRodEvent;
        EventManager.OnChangeCursorSystemCustom += OnChangeCursorSystemCustom;
        EventManager.OnUpdateMatch3Cursor += OnUpdateMatch3Cursor;

        // The rod gets its default placement for the standard cursor before any event arrives.
        EventData data = new EventData(string.Empty);
        data.Data["custom"] = false;
        OnChangeCursorSystemCustom(data);
    }

    void OnDestroy()
    {
        EventManager.OnUpdateMatch3Cursor -= OnUpdateMatch3Cursor;
        EventManager.OnPlaySmashAnim -= OnPlaySmashAnim;
        EventManager.OnSetMatch3Cursor -= OnSetMatch3Cursor;
        EventManager.OnRemoveMatch3Cursor -= OnRemoveMatch3Cursor;
        EventManager.OnDownsonRodEvent -= OnDownsonRodEvent;
        EventManager.OnChangeCursorSystemCustom -= OnChangeCursorSystemCustom;
    }
    
    void OnChangeCursorSystemCustom(EventData data)
    {
        bool isCustom = (bool)data.Data["custom"];
        if (!isCustom)
        {
            // position of rod without snow rod, without custom canvas for snowmen
            _dowsonRod.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
            _dowsonRod.transform.localPosition = new Vector3(7.0f, -15.0f, 0.0f);
        }
        else
        {
            // position of rod with snow rod, with custom canvas for snowmen
            _dowsonRod.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            _dowsonRod.transform.localPosition = new Vector3(23.0f, -38.0f, 0.0f);
        }
    }

    void OnDownsonRodEvent(EventData e)
    {
        object valueObj;
        // The alpha, disable and enable keys are handled independently; with both disable and
        // enable present, enable is applied last and wins.
        if (e.Data.TryGetValue("alpha", out valueObj))
        {
            float val = (float)valueObj;
            
            LeanTween.cancel(_dowsonRod);
            // Fades from the current alpha to the new one over 0.1 seconds after cancelling any
            // running fade.
            LeanTween.value(_dowsonRod, _dowsonRodCanvas.alpha, val, 0.1f).setOnUpdate((float val2) =>
                {
                    _dowsonRodCanvas.alpha = val2;
                }
            );
        }
        
        if (e.Data.ContainsKey("disable"))
        {
            _dowsonRod.SetActive(false);
        }
        
        if (e.Data.ContainsKey("enable"))
        {
            _dowsonRod.SetActive(true);
        }
    }

    void OnPlaySmashAnim(EventData e)
    {
        if (_cursor != null)
        {
            // Swings the cursor to 350 degrees and back to 270 degrees, 0.08 seconds each way.
            LeanTween.rotateZ(_cursor, 350f, 0.08f).setEase(LeanTweenType.easeInOutSine).setOnComplete(
                () =>
                {
                    LeanTween.rotateZ(_cursor, 270f, 0.08f).setEase(LeanTweenType.easeInOutSine);
                }
                );
        }

    }

    void OnUpdateMatch3Cursor(EventData e)
    {
        if (e.Data.ContainsKey("stucked"))
        {
            _cursorStucked = (bool)e.Data["stucked"];
        }

        if (e.Data.ContainsKey("posX"))
        {
            // posY is read whenever posX is present, so both keys have to be sent together.
            _cursorContainer.transform.localPosition = new Vector3((float)e.Data["posX"], (float)e.Data["posY"], 0);
        }
    }

    void OnSetMatch3Cursor(EventData e)
    {
        string path = e.Data["cursor"].ToString();
        GameObject pedestalTemplatePrefab = Resources.Load("Prefabs/UI/match_3_cursors/" + path, typeof(GameObject)) as GameObject;
        _cursor = Instantiate(pedestalTemplatePrefab, pedestalTemplatePrefab.transform.position, pedestalTemplatePrefab.transform.rotation) as GameObject;
        _cursor.transform.SetParent(_cursorContainer.transform, false);
        // Placed last among its siblings so the cursor draws above the rod.
        _cursor.transform.SetAsLastSibling();
        // Naming the object after its prefab path lets OnRemoveMatch3Cursor find it by that name.
        _cursor.name = path;

        if (e.Data.ContainsKey("powerup"))
        {
            _cursorDelta = new Vector3(0, MatchConsts.CELL_SIZE.y, 0);

            Vector3 scale = _cursor.transform.localScale;
            // Power-up cursors scale with camera zoom plus 0.1; when both camera sizes are equal
            // the scale is 1.1, and a camera twice as large gives 0.6.
            scale.y = BoardCameraScaler.DEFAULT_CAMERA_SIZE / Camera.main.orthographicSize;
            scale.y += 0.1f;
            scale.x = scale.y;
            _cursor.transform.localScale = scale;

            // This event requires a stucked value whenever powerup is present.
            if ((bool)e.Data["stucked"])
            {
                _cursorStucked = true;
            }
            else
            {
                _cursorStucked = false;
            }
        }
        else
        {
            _cursorDelta = Vector3.zero;
        }

        if (e.Data.ContainsKey("hide_original"))
        {
            // Hides the system cursor so only the custom one is visible.
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            Cursor.visible = false;
        }
    }

    void OnRemoveMatch3Cursor(EventData e)
    {
        if (e.Data.ContainsKey("cursor"))
        {
            string path = e.Data["cursor"].ToString();
            Transform t = _cursorContainer.transform.Find(path);
            if (t != null)
            {
                GameObject go = t.gameObject;

                if (go != null)
                {
                    Destroy(go);
                }
            }

            // The system cursor is shown again only when the event names a cursor as well.
            if (e.Data.ContainsKey("show_original"))
            {
                Cursor.visible = true;
            }
        }

        // The field is cleared even when no cursor was named or found, which stops the smash
        // swing.
        _cursor = null;
    }

    public void AttachToCursor(GameObject obj)
    {
        // SetParent without a second argument keeps the object's world position, and from then on
        // it moves with the cursor.
        obj.transform.SetParent(_cursorContainer.transform);
    }

    void SetCursorPosition(Vector3 mousePos)
    {
        Vector2 pos = mousePos + _cursorDelta;

        Vector3 viewPortPos = _canvas.worldCamera.ScreenToViewportPoint(pos);

        RectTransform cr = _canvas.GetComponent<RectTransform>();

        // Viewport fractions are scaled to canvas size and shifted by the pivot; on a 1920 by 1080
        // canvas with a centred pivot, viewport (0.75, 0.5) becomes (480, 0).
        viewPortPos.x *= cr.sizeDelta.x;
        viewPortPos.x -= cr.sizeDelta.x * cr.pivot.x;
        viewPortPos.y *= cr.sizeDelta.y;
        viewPortPos.y -= cr.sizeDelta.y * cr.pivot.y;
        viewPortPos.z = 10;

        _cursorContainer.transform.localPosition = viewPortPos;
    }

    void Update()
    {
        if (_cursorStucked == true)
        {
            return;
        }

        SetCursorPosition(Input.mousePosition);
    }
}
