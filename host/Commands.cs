/*
 * The host's typed commands: wait, click, hover, mouse, down, up, key, type, drag, screen, scene, quit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>Runs one command line; false when the host should stop.</summary>
    public static bool Run(string line)
    {
        string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
            return true;
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        Console.WriteLine("> " + line.Trim());
        switch (parts[0])
        {
            case "wait": Program.Wait(Program.ParseFloat(arg)); break;
            case "click": Click(arg); break;
            case "hover": Hover(arg); break;
            case "mouse":
                string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Input.SetMousePosition(Program.ParseFloat(xy[0]), Program.ParseFloat(xy[1]));
                Engine.Step(Program.FrameTime);
                break;
            case "down": Input.SetMouseButton(0, true); Engine.Step(Program.FrameTime); break;
            case "up": Input.SetMouseButton(0, false); Engine.Step(Program.FrameTime); break;
            case "key": Input.PressKey(arg); Engine.Step(Program.FrameTime); break;
            case "type": Type(arg); break;
            case "drag": Drag(arg); break;
            case "screen": Console.Write(Screen()); break;
            case "scene": SceneManager.LoadScene(arg); Engine.Step(Program.FrameTime); break;
            case "quit": return false;
            default: Console.WriteLine("unknown command: " + parts[0]); break;
        }
        return !Application.QuitRequested;
    }

    /// <summary>
    /// Finds an active object by its hierarchy path from a root, walking the children that exist
    /// (Transform.Find on a placeholder would make them).
    /// </summary>
    public static GameObject FindPath(string path)
    {
        string[] names = path.Trim('/').Split('/');
        foreach (GameObject root in Engine.Roots())
        {
            if (root == null || !root.activeInHierarchy || root.name != names[0])
                continue;
            Transform t = root.transform;
            for (int i = 1; i < names.Length && t != null; i++)
                t = Child(t, names[i]);
            if (t != null)
                return t.gameObject;
        }
        return null;
    }

    /// <summary>The active child of that name; "name[N]" picks the Nth of several (from 0).</summary>
    static Transform Child(Transform parent, string name)
    {
        int nth = 0, open = name.LastIndexOf('[');
        if (open > 0 && name.EndsWith("]") && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out nth))
            name = name.Substring(0, open);
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name && child.gameObject.activeSelf && nth-- == 0)
                return child;
        }
        return null;
    }

    static GameObject hovered, pointed;

    /// <summary>
    /// The pointer moves onto the object. A world object takes the mouse when it has no Collider2D
    /// or an enabled one (Unity sends OnMouse* only through an enabled collider): it hears
    /// OnMouseEnter, and the one left OnMouseExit. On the UI, as the event system does, the
    /// nearest pointer enter handler up the hierarchy hears OnPointerEnter, and the object left
    /// OnPointerExit; a click on the UI leaves the hovered world object be. False when a world
    /// object takes no mouse.
    /// </summary>
    static bool Point(GameObject go, PointerEventData data)
    {
        bool ui = UnderCanvas(go.transform);
        var colliders = go.GetComponents<Component>().OfType<Collider2D>().ToList();
        bool takes = ui || colliders.Count == 0 || colliders.Any(c => c.enabled);
        if (!ui && hovered != (takes ? go : null))
        {
            if (hovered != null)
                hovered.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
            hovered = takes ? go : null;
            if (takes)
                go.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
        }
        GameObject target = ui ? Nearest<IPointerEnterHandler>(go) : null;
        if (target != pointed)
        {
            if (pointed != null)
                Send<IPointerExitHandler>(pointed, h => h.OnPointerExit(data));
            pointed = target;
            if (target != null)
                Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
        }
        return takes;
    }

    /// <summary>The pointer enters the object without a click (a hover popup), for a frame.</summary>
    static void Hover(string path)
    {
        GameObject go = FindPath(path);
        if (go == null)
        {
            Console.WriteLine("no active object at " + path);
            return;
        }
        Point(go, new PointerEventData(EventSystem.current) { position = Input.mousePosition });
        Engine.Step(Program.FrameTime);
    }

    /// <summary>
    /// A pointer click: the pointer enters the object (see Point), the button goes down for a
    /// frame (pointer down, OnMouseDown) and up for the next (pointer up and click, OnMouseUp,
    /// OnMouseUpAsButton). Pointer events go, as the event system sends them, to the nearest
    /// object up the hierarchy that handles each.
    /// </summary>
    public static void Click(string path)
    {
        GameObject go = FindPath(path);
        if (go == null)
        {
            Console.WriteLine("no active object at " + path);
            return;
        }
        var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        bool mouse = Point(go, data);
        Input.SetMouseButton(0, true);
        Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
        if (mouse)
            go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
        Engine.Step(Program.FrameTime);
        Input.SetMouseButton(0, false);
        if (go == null)
            return;
        Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
        Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
        if (mouse)
        {
            go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
            go.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
        }
        Engine.Step(Program.FrameTime);
    }

    /// <summary>Whether the object has a T, without GetComponent (which fills placeholders).</summary>
    static bool Has<T>(Transform t)
    {
        return t.GetComponents<Component>().OfType<T>().Any();
    }

    static bool UnderCanvas(Transform t)
    {
        for (; t != null; t = t.parent)
            if (Has<Canvas>(t))
                return true;
        return false;
    }

    /// <summary>The object itself or the nearest up the hierarchy that has a T, or null.</summary>
    static GameObject Nearest<T>(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
            if (Has<T>(t))
                return t.gameObject;
        return null;
    }

    static void Send<T>(GameObject go, Action<T> call) where T : class
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            var handlers = t.GetComponents<Component>().OfType<T>().ToList();
            if (handlers.Count == 0)
                continue;
            foreach (T h in handlers)
                if (!(h is Behaviour b) || b.isActiveAndEnabled)
                    call(h);
            return;
        }
    }

    /// <summary>Sets an InputField's text and raises its end-edit event.</summary>
    static void Type(string arg)
    {
        string[] parts = arg.Split(' ', 2);
        GameObject go = FindPath(parts[0]);
        InputField field = go != null ? go.GetComponent<InputField>() : null;
        if (field == null)
        {
            Console.WriteLine("no input field at " + parts[0]);
            return;
        }
        field.text = parts.Length > 1 ? parts[1] : "";
        field.onEndEdit.Invoke(field.text);
        Engine.Step(Program.FrameTime);
    }

    /// <summary>Drags a Scrollbar's handle to a value from 0 to 1, which raises its value-changed event.</summary>
    static void Drag(string arg)
    {
        string[] parts = arg.Split(' ', 2);
        GameObject go = FindPath(parts[0]);
        Scrollbar bar = go != null ? go.GetComponent<Scrollbar>() : null;
        if (bar == null || parts.Length < 2)
        {
            Console.WriteLine("no scrollbar at " + parts[0]);
            return;
        }
        bar.value = Program.ParseFloat(parts[1]);
        Engine.Step(Program.FrameTime);
    }

    /// <summary>The active objects of the open scene and forms, with what they show.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        foreach (GameObject root in Engine.Roots())
            if (root != null && root.activeInHierarchy)
                Print(sb, root.transform, 0);
        return sb.ToString();
    }

    static void Print(StringBuilder sb, Transform t, int depth)
    {
        sb.Append(' ', depth * 2).Append(t.name);
        foreach (Component c in t.GetComponents<Component>())
        {
            if (c is Text text) sb.Append(" text=\"").Append(text.text).Append('"');
            else if (c is Image image) sb.Append(" image=").Append(image.sprite != null ? image.sprite.name : "none");
            else if (c is Toggle toggle) sb.Append(toggle.isOn ? " [on]" : " [off]");
            else if (c is Scrollbar bar) sb.Append(" value=").Append(bar.value.ToString("0.##"));
            else if (c is Button button) sb.Append(button.interactable ? " [button]" : " [button disabled]");
            else if (c is CanvasGroup group && group.alpha < 1f) sb.Append(" alpha=").Append(group.alpha.ToString("0.##"));
            else if (c is CanvasRenderer renderer && renderer.GetAlpha() < 1f) sb.Append(" faded=").Append(renderer.GetAlpha().ToString("0.##"));
        }
        // A form or popup under the canvas shows where its slide tween has put it.
        if (depth == 1 && Has<Canvas>(t.parent) && t.localPosition != Vector3.zero)
            sb.Append(" at=(").Append(t.localPosition.x.ToString("0.#")).Append(", ").Append(t.localPosition.y.ToString("0.#")).Append(')');
        if (t.lossyScale.x < 0f)
            sb.Append(" mirrored");
        sb.AppendLine();
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.activeSelf)
                Print(sb, child, depth + 1);
        }
    }
}
