/*
 * The host's share of the editor's prefabs: parts of the map windows that the game's code expects
 * and the blank placeholder prefabs lack, put on the cached prefabs before the first scene so that
 * every instance is cloned with them. They are the editor's click wiring that ButtonWiring can't
 * guess (a Button's onClick, a Toggle's or an EventTrigger entry calling a method whose name is not
 * "NameOnClick"), the blacksmith craft button's two hints, the slot machine's token counter and
 * three reels, and the other editor content listed in Make. ButtonWiring, on an object of every
 * scene, gives the forms their "NameOnClick" buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Prefabs
{
    /// <summary>
    /// A call that the editor keeps on a prefab's Button, Toggle (with its new state), or else its
    /// EventTrigger: a click calls Method on the nearest object upwards that has it. The stand-in's
    /// events hold only listeners added from code, which a clone does not copy, so each instance
    /// adds its listener on waking.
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
            Toggle[] toggles = GetComponents<Toggle>();
            if (toggles.Length > 0)
            {
                toggles[0].onValueChanged.AddListener(state => SendMessageUpwards(Method, state));
                return;
            }
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.callback.AddListener(data => SendMessageUpwards(Method));
            GetComponents<EventTrigger>()[0].triggers.Add(entry);
        }
    }

    /// <summary>
    /// The editor's button wiring that the blank prefabs lack: a child "Name" of a form or popup,
    /// or of a game component inside it, gets a UIButton (which calls the nearest "NameOnClick")
    /// when the component has a method "NameOnClick" (looked for once the components have found
    /// their parts). The forms and popups are wired when the scene's UI is ready, a window when it
    /// shows, and all again every WireEveryFrames frames for parts made later (list items, docks).
    /// </summary>
    public class ButtonWiring : MonoBehaviour
    {
        const int WireEveryFrames = 30;
        /// <summary>Button names ("Name" for each method "NameOnClick") of each component type.</summary>
        static readonly Dictionary<Type, string[]> buttonNames = new Dictionary<Type, string[]>();
        bool ready;

        void OnEnable()
        {
            EventManager.OnShowWindowEvent += OnShowWindow;
        }

        void OnDisable()
        {
            EventManager.OnShowWindowEvent -= OnShowWindow;
        }

        void LateUpdate()
        {
            GameFlow flow = GameManager.Instance != null ? GameManager.Instance.GameFlow : null;
            bool now = flow != null && flow.IsUICreatorReady();
            if (now && (!ready || Time.frameCount % WireEveryFrames == 0))
            {
                foreach (UIConsts.FORM_ID id in Enum.GetValues(typeof(UIConsts.FORM_ID)))
                    Wire(flow.GetFormFromID(id));
                GameObject canvas = GameObject.Find("UICanvas");
                for (int i = 0; canvas != null && i < canvas.transform.childCount; i++)
                {
                    Transform child = canvas.transform.GetChild(i);
                    if (child.GetComponents<BasePopUpController>().Length > 0)
                        Wire(child.gameObject);
                }
            }
            ready = now;
        }

        void OnShowWindow(EventData e)
        {
            if (e != null && e.Data.ContainsKey("form") && e.Data["form"] is UIConsts.FORM_ID id)
                Wire(GameManager.Instance.GameFlow.GetFormFromID(id));
        }

        static void Wire(GameObject root)
        {
            if (root == null)
                return;
            Assembly game = typeof(GameFlow).Assembly;
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
                if (mb != null && !(mb is UIButton) && mb.GetType().Assembly == game)
                    WireComponent(mb);
        }

        internal static void WireComponent(MonoBehaviour owner)
        {
            foreach (string buttonName in ButtonNames(owner.GetType()))
            {
                // A component on the button itself answers its own clicks.
                Transform button = owner.name == buttonName ? owner.transform : FindDeep(owner.transform, buttonName);
                if (button == null)
                    button = owner.transform.Find(buttonName);
                if (button != null && button.GetComponent<UIButton>() == null)
                    button.gameObject.AddComponent<UIButton>();
            }
        }

        static string[] ButtonNames(Type componentType)
        {
            string[] names;
            if (buttonNames.TryGetValue(componentType, out names))
                return names;
            List<string> found = new List<string>();
            for (Type type = componentType; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    string buttonName = m.Name.Substring(0, Math.Max(0, m.Name.Length - "OnClick".Length));
                    if (m.Name.EndsWith("OnClick") && buttonName.Length > 0 && m.GetParameters().Length == 0 && !found.Contains(buttonName))
                        found.Add(buttonName);
                }
            names = buttonNames[componentType] = found.ToArray();
            return names;
        }

        static Transform FindDeep(Transform parent, string childName)
        {
            for (int i = 0; i < parent.childCount; i++)
                if (parent.GetChild(i).name == childName)
                    return parent.GetChild(i);
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform found = FindDeep(parent.GetChild(i), childName);
                if (found != null)
                    return found;
            }
            return null;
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

        // the intro that the map's main form puts up for a player without a horse is the narrated Intro
        ButtonWiring.WireComponent(Resources.Load<GameObject>("Prefabs/UI/map_main_menu/intro").AddComponent<Intro>());
        // the remove-ads window's store button sells the product that the options window sells
        Resources.Load<GameObject>("Prefabs/UI/remove_ads_window").transform.Find("RemoveAdsBuy").GetComponent<IAPButton>().productId = "com.melletix.removeads";
        // the map menu's inventory button is tagged for the tutorial's arrow
        Resources.Load<GameObject>("Prefabs/UI/map_main_menu").transform.Find("ButtonInventory").gameObject.tag = "InventoryButton";
        // a friend row's toggle reports its state to the row
        GameObject friends = Resources.Load<GameObject>("Prefabs/UI/select_friends_window");
        Call(friends.transform.Find("SelectFriendsDialog").GetComponent<SelectFriendsScript>().m_friendElementPrefab.GetComponent<FriendElementController>().CheckBox, "OnCheckBoxChangeState");

        // a map bubble's collider is on the bubble itself, which hears the mouse through it
        foreach (string name in new[] { "BlacksmithBubble", "ArtifactsBubble", "SlotMachineBubble", "NewQuestBubble", "QuestBubble" })
        {
            GameObject prefab = Resources.Load<GameObject>("Prefabs/Map/" + name);
            MapBubble bubble = prefab.GetComponent<MapBubble>();
            UnityEngine.Object.DestroyImmediate(bubble.PolygonCollider.gameObject);
            bubble.PolygonCollider = prefab.AddComponent<PolygonCollider2D>();
        }

        // each dialogue character has a portrait image for each portrait its speeches name
        var speeches = XDocument.Parse(Resources.Load<TextAsset>("Data/dialogs").text).Descendants("speech");
        foreach (var speaker in speeches.GroupBy(speech => (string)speech.Attribute("speaker")))
        {
            Character character = Resources.Load<GameObject>(DialogsViewer.CHARACTERS_PREFABS_PATH + speaker.Key).GetComponent<Character>();
            character.m_PortraitsNames = speaker.Select(speech => (string)speech.Attribute("portrait")).Distinct().ToList();
            character.m_Portraits = Keep(character.m_Portraits.Select(image => image.gameObject), character.m_PortraitsNames.Count).ConvertAll(go => go.GetComponent<Image>());
            for (int i = 0; i < character.m_Portraits.Count; i++)
                character.m_Portraits[i].sprite = Resources.Load<Sprite>("Sprites/Dialogues/" + speaker.Key + "_" + character.m_PortraitsNames[i]);
        }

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
            UnityEngine.Object.DestroyImmediate(extra);
        }
        return parts.Take(count).ToList();
    }
}
