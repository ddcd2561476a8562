/*
 * The host's share of the editor's prefabs: parts of the map windows that the game's code expects
 * and the blank placeholder prefabs lack, put on the cached prefabs before the first scene so that
 * every instance is cloned with them. They are the editor's click wiring that GameFlow can't guess
 * (a Button's onClick or an EventTrigger entry calling a method whose name is not "NameOnClick"),
 * the blacksmith craft button's two hints, and the slot machine's token counter and three reels.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Prefabs
{
    /// <summary>
    /// A call that the editor keeps on a prefab's Button, or else its EventTrigger: a click calls
    /// Method on the nearest object upwards that has it. The stand-in's events hold only listeners
    /// added from code, which a clone does not copy, so each instance adds its listener on waking.
    /// </summary>
    public class PersistentCall : MonoBehaviour
    {
        public string Method;

        void Awake()
        {
            Button[] buttons = GetComponents<Button>();
            if (buttons.Length > 0)
            {
                buttons[0].onClick.AddListener(() => SendMessageUpwards(Method));
                return;
            }
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.callback.AddListener(data => SendMessageUpwards(Method));
            GetComponents<EventTrigger>()[0].triggers.Add(entry);
        }
    }

    /// <summary>Puts the parts on the prefabs; Program.Start calls it once, before the first scene.</summary>
    public static void Make()
    {
        BlacksmithSlot slot = Resources.Load<GameObject>("Prefabs/UI/blacksmith/BlacksmithSlot").GetComponent<BlacksmithSlot>();
        Call(slot._trigger, "OnClickSlot");
        // the craft button's hints: materials missing, no royal commendation
        GameObject craft = Resources.Load<GameObject>("Prefabs/UI/blacksmith").transform.Find("BlacksmithPopup/ButtonCraft").gameObject;
        craft.AddComponent<PopupTrigger>().TextId = "MissingMaterials";
        craft.AddComponent<PopupTrigger>().TextId = "NoCommendation";

        // a day's button calls DailyRewardsSlot.ButtonSlotOnClick, as GameFlow wires a form's own buttons
        Resources.Load<GameObject>("Prefabs/UI/daily_rewards/DailyRewardsSlot").transform.Find("ButtonSlot").gameObject.AddComponent<UIButton>();

        Transform machine = Resources.Load<GameObject>("Prefabs/UI/slot_machine").transform.Find("SlotMachineObj/SlotMachine");
        SlotMachineController controller = machine.GetComponent<SlotMachineController>();
        Call(controller.knobeUp.GetComponent<Button>(), "SpinKnobDown");
        Call(controller.btnDailyRewards, "OnDailyRewardsClick");
        // the token counter, found by name, on the button that buys more when none is left
        Call(machine.Find("RemainingTokens/TokenCount").parent.GetComponent<Button>(), "OnBuyMoreButtonClick");
        controller.Slots = Keep(controller.Slots, 3).ToArray();
        foreach (GameObject reelObject in controller.Slots)
        {
            SlotController reel = reelObject.GetComponent<SlotController>();
            reel.maxSpeed = 2000f;
            reel.minSpeed = 300f;
            reel.spinTime = 1f;
            // five pictures, one for each stop the controller pays for
            reel.objectsInSlot = Keep(reel.objectsInSlot, 5);
        }
    }

    static void Call(Component clicked, string method)
    {
        clicked.gameObject.AddComponent<PersistentCall>().Method = method;
    }

    /// <summary>The first count of the parts that a placeholder list was filled with; the rest leave the prefab.</summary>
    static List<GameObject> Keep(IEnumerable<GameObject> parts, int count)
    {
        foreach (GameObject extra in parts.Skip(count))
        {
            Object.DestroyImmediate(extra);
        }
        return parts.Take(count).ToList();
    }
}
