/*
 * Animates one slot-machine reel of items stacked vertically in steps of itemHeight. Initialize
 * picks the items that take part and lays them out from a random start. After StartTween,
 * FixedUpdate moves every active item down each step and wraps any that fall too low above the
 * highest one. Speed falls from maxSpeed over spinTime; once the item at winPosition wraps at low
 * speed, the reel slows further until that item is near zero height, then calls OnStopSpin on the
 * parent's SimpleSlotMachineController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SimpleSlotController : MonoBehaviour
{
    public float maxSpeed;
    public float minSpeed;
    public float spinTime;
    public int winPosition;

    public List<GameObject> objectsInSlot;
    public List<GameObject> Activeobjects;

    public float currentSpeed;

    private float offset;
    private float currentTime;
    private float itemHeight;
    public int itemOnTop = 0;
    private bool needStop;
    public bool isTween = false;

    Transform myTransform = null;
    public new Transform transform
    {
        get
        {
            if (null == myTransform)
            {
                myTransform = base.transform;
            }
            return myTransform;
        }
    }

    private void Awake()
    {
        itemHeight = objectsInSlot[0].GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// Item 0 is always active; item i is active when the PowerUpType with value i is in the list.
    /// winPosition later indexes Activeobjects, which keeps the active items in their original
    /// order.
    /// </summary>
    public void Initialize(List<GameData.PowerUpType> avialablePowerUps)
    {
        objectsInSlot[0].SetActive(true);
        for (int i = 1; i < objectsInSlot.Count; i++)
        {
            objectsInSlot[i].SetActive(avialablePowerUps.Contains((GameData.PowerUpType)i));
        }

        Activeobjects = new List<GameObject>();
        foreach (var item in objectsInSlot)
        {
            if (item.activeSelf)
            {
                Activeobjects.Add(item);
            }
        }

        InitializeSlot();
    }

    private void FixedUpdate()
    {
        if (isTween)
        {
            RotateCylinder();
        }
    }

    private void InitializeSlot()
    {
        isTween = false;

        int floor = Random.Range(0, Activeobjects.Count);

        itemHeight = objectsInSlot[0].GetComponent<RectTransform>().sizeDelta.y;

        for (int i = 0; i < Activeobjects.Count; i++)
        {
            // Example with 4 active items of height 100: they are placed at 200, 100, 0 and -100,
            // starting from a random item and wrapping round the list.
            SetYPosition(Activeobjects[floor], (Activeobjects.Count - i - 2) * itemHeight);

            if (floor < Activeobjects.Count - 1)
            {
                floor++;
            }
            else
            {
                floor = 0;
            }
        }
    }

    public void StartTween()
    {
        if (!isTween)
        {
            currentSpeed = maxSpeed;
            isTween = true;
            needStop = false;
            currentTime = 0f;
        }
    }

    private void RotateCylinder()
    {
        if (currentSpeed > minSpeed)
        {
            // Lerp clamps its factor, so at spinTime the speed reaches minSpeed - 1, strictly
            // below minSpeed; that ends this branch and lets the winning item trigger the stop.
            currentSpeed = Mathf.Lerp(minSpeed - 1, maxSpeed, 1.0f - currentTime / spinTime);

            // The step stays between 1 and one item height, so no item jumps past the wrap point
            // in one step.
            offset = Mathf.Clamp(Time.fixedDeltaTime * currentSpeed, 1f, itemHeight);
            currentTime += Time.fixedDeltaTime;
        }

        if (needStop)
        {
            // Stops when the winning item's height divided by 10 rounds to 0, that is within about
            // 5 units of zero.
            if (Mathf.Round(Activeobjects[winPosition].transform.localPosition.y / 10f) == 0)
            {
                isTween = false;
                transform.parent.GetComponent<SimpleSlotMachineController>().OnStopSpin();
            }

            // While stopping, speed drops by 280 per second but never below 200.
            currentSpeed = Mathf.Clamp(currentSpeed - Time.fixedDeltaTime * 280, 200, Mathf.Infinity);
            offset = Mathf.Clamp(Time.fixedDeltaTime * currentSpeed, 1f, Mathf.Infinity);
        }

        for (int i = 0; i < Activeobjects.Count; i++)
        {
            Activeobjects[i].transform.localPosition -= new Vector3(0f, offset, 0f);
            // Example with height 100: an item at -150 or lower moves to 100 above the highest
            // item.
            if (Activeobjects[i].transform.localPosition.y <= -itemHeight * 1 - itemHeight * 0.5f)
            {
                MoveToTop(Activeobjects[i]);

                if (currentSpeed < minSpeed && i == winPosition)
                {
                    needStop = true;
                }
            }
        }
    }

    private void MoveToTop(GameObject item)
    {
        float maxY = Activeobjects[0].transform.localPosition.y;

        for (int i = 1; i < Activeobjects.Count; i++)
        {
            maxY = Mathf.Max(maxY, Activeobjects[i].transform.localPosition.y);
        }

        SetYPosition(item, maxY + itemHeight);
    }

    private void SetYPosition(GameObject item, float y)
    {
        item.transform.localPosition = new Vector3(
            item.transform.localPosition.x,
            y,
            item.transform.localPosition.z
            );
    }

    public void Blink()
    {
        var outline = Activeobjects[winPosition].transform.FindChild("Glow").GetComponent<Image>();
        // Toggles the winning item's Glow image while a value runs from 7 down to 1 over 2.4
        // seconds, on whenever its integer part is even, and switches it off at the end.
        LeanTween.value(gameObject, 7, 1, 2.4f).setOnUpdate((float val) =>
        {
            outline.enabled = (int)val % 2 == 0 ? true : false;
        }).setOnComplete(() =>
        {
            outline.enabled = false;
        });

    }
}
