/*
 * Spins one reel of the slot machine by sliding its items down in fixed time steps. Any item that
 * falls three item-heights below the origin is moved back to the top. StartTween sets the speed
 * and flags, and FixedUpdate then drives RotateCylinder. RotateCylinder slows the reel over
 * spinTime, waits for the item at winPosition to wrap, brakes, and stops once that item sits at y
 * near zero. It then calls OnStopSpin on the parent's SlotMachineController, and Blink later
 * flashes that item's Glow child.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotController : MonoBehaviour {
    public float maxSpeed;
    public float minSpeed;

    public float spinTime;

    //number from 0 to 4
    public int winPosition;
    public System.Collections.Generic.List<GameObject> objectsInSlot;

    [HideInInspector]
    public float currentSpeed;

    float offset;
    float currentTime;
    float itemHeight;
    
    public int itemOnTop;
    bool needStop;
    [HideInInspector]
    public bool isTween;

    public Sprite standaloneSprite;
    public Sprite standaloneSpriteGlow;
    public Sprite freetoplaySprite;
    public Sprite freetoplaySpriteGlow;

    Transform myTransform;

    /// <summary>
    /// Looks up base.transform on first access and reuses the cached value after that.
    /// </summary>
    public Transform transform
    { 
        get 
        {
            if (myTransform == null)
            {
                myTransform = base.transform;
            }
            return myTransform;
        }
    }

    void Awake()
    {
        // Both layout and wrapping use the first item's height, so every item is spaced one such
        // height apart.
        itemHeight = objectsInSlot[0].GetComponent<RectTransform>().sizeDelta.y;
        InitializeSlot();
    }

    void Start () 
    {
        objectsInSlot[2].GetComponent<Image>().sprite = standaloneSprite;
        objectsInSlot[2].transform.FindChild("Glow").GetComponent<Image>().sprite = standaloneSpriteGlow;
        objectsInSlot[2].transform.FindChild("Glow").GetComponent<Image>().SetNativeSize();
    }

    void FixedUpdate()
    {
        if (isTween)
        {
            RotateCylinder();
        }
    }

    void InitializeSlot()
    {
        isTween = false;
        int c = Random.Range(0, objectsInSlot.Count);
        for (int i = 0; i < objectsInSlot.Count; i++)
        {
            // With five items this stacks them at 3h, 2h, h, 0 and -h, starting from the random
            // index c and wrapping, so the item at y 0 is random at rest.
            SetYPosition(objectsInSlot[c], (objectsInSlot.Count - i - 2) * itemHeight);
            c = c >= objectsInSlot.Count - 1 ? 0 : c + 1;
        }
    }

    public void StartTween()
    {
        if (!isTween)
        {
            currentSpeed = maxSpeed;
            isTween = true;
            needStop = false;
            currentTime = 0;
        }
    }

    void RotateCylinder()
    {
        if (currentSpeed > minSpeed)
        {
            // Lerp clamps its t, so the speed falls linearly from maxSpeed at time 0 to minSpeed -
            // 1 at spinTime and stays there, which drops it below minSpeed and ends this phase.
            currentSpeed = Mathf.Lerp(minSpeed - 1, maxSpeed, 1 - currentTime / spinTime);
            // Capping the step at itemHeight keeps an item from moving more than one slot per
            // step.
            offset = Mathf.Clamp(Time.fixedDeltaTime * currentSpeed, 1 ,itemHeight);
            currentTime += Time.fixedDeltaTime;
        }

        if (needStop)
        {
            // Round(y / 10) is zero only for y within about 5 units of 0, so the reel stops with
            // the winning item at the centre row.
            if (Mathf.Round(objectsInSlot[winPosition].transform.localPosition.y / 10 ) == 0)
            {
                isTween = false;
                transform.parent.GetComponent<SlotMachineController>().OnStopSpin();
            }

            // Brakes at 280 units per second but never below 20, so the item still reaches the
            // stop window.
            currentSpeed = Mathf.Clamp(currentSpeed - Time.fixedDeltaTime * 280, 20, float.PositiveInfinity);
            offset = Mathf.Clamp(Time.fixedDeltaTime * currentSpeed, 1, float.PositiveInfinity);
        }
        
        for (int i = 0; i < objectsInSlot.Count; i++)
        {
            objectsInSlot[i].transform.localPosition -= new Vector3(0, offset, 0);

            if (objectsInSlot[i].transform.localPosition.y <= -itemHeight * 3)
            {
                MoveToTop(objectsInSlot[i]);

                // needStop is armed only when the winning item wraps to the top after the slow
                // phase, so it then travels a full cycle down to y 0 while braking.
                if (currentSpeed < minSpeed && i == winPosition)
                {
                    needStop = true;
                }
            }
        }
    }

    void MoveToTop(GameObject item)
    {
        float maxY = objectsInSlot[0].transform.localPosition.y;
        for (int i = 1; i < objectsInSlot.Count; i++)
        {
            maxY = Mathf.Max(maxY, objectsInSlot[i].transform.localPosition.y);
        }
        SetYPosition(item, maxY + itemHeight);
    }

    void SetYPosition(GameObject item, float y)
    {
        item.transform.localPosition = new Vector3(item.transform.localPosition.x, y, item.transform.localPosition.z);
    }

    public void Blink()
    {
        Image outline = objectsInSlot[winPosition].transform.FindChild("Glow").GetComponent<Image>();
        // Tweens from 7 to 1 over 2.4 s and shows the glow while the whole part is even (6, 4, 2),
        // so it flashes three times and is hidden on completion.
        LeanTween.value(gameObject,7,1, 2.4f).setOnUpdate(
                (float val)=>
                {
                    outline.enabled = (int)val % 2 == 0 ? true : false;       
                }).setOnComplete(()=> outline.enabled = false);
    }
}
