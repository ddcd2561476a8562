/* Stand-in for UnityEngine.Input (Unity engine input): the host sets the mouse and keys, the game reads them.
 * Button and key "Down"/"Up" edges last one frame: Engine.Step calls EndFrame after each frame to clear them.
 * The stand-in screen is a touch screen with one finger driven by the left mouse button: while it is held
 * (and on the frame it is released) touches holds one Touch at the mouse position. */
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        const int ButtonCount = 3;

        static Vector3 s_MousePosition;
        static Vector3 s_LastFrameMousePosition;
        static readonly bool[] s_Held = new bool[ButtonCount];
        static readonly bool[] s_Down = new bool[ButtonCount];
        static readonly bool[] s_Up = new bool[ButtonCount];

        static readonly HashSet<string> s_KeysHeld = new HashSet<string>();
        static readonly HashSet<string> s_KeysDown = new HashSet<string>();
        static readonly HashSet<string> s_KeysToRelease = new HashSet<string>();

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButton(int button) { return Valid(button) && s_Held[button]; }
        public static bool GetMouseButtonDown(int button) { return Valid(button) && s_Down[button]; }
        public static bool GetMouseButtonUp(int button) { return Valid(button) && s_Up[button]; }

        public static bool GetKey(string name)
        {
            string key = Normalize(name);
            int button;
            if (IsMouseKey(key, out button)) return GetMouseButton(button);
            return s_KeysHeld.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            string name = Normalize(key.ToString());
            int button;
            if (IsMouseKey(name, out button)) return GetMouseButtonDown(button);
            return s_KeysDown.Contains(name);
        }

        public static int touchCount
        {
            get { return s_Held[0] || s_Up[0] ? 1 : 0; }
        }

        public static Touch[] touches
        {
            get { return touchCount == 0 ? new Touch[0] : new[] { CurrentTouch() }; }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount)
                throw new System.ArgumentException("Index out of bounds.");
            return CurrentTouch();
        }

        static Touch CurrentTouch()
        {
            TouchPhase phase;
            if (s_Down[0] && !s_Up[0]) phase = TouchPhase.Began;
            else if (s_Up[0]) phase = TouchPhase.Ended;
            else if (s_MousePosition != s_LastFrameMousePosition) phase = TouchPhase.Moved;
            else phase = TouchPhase.Stationary;
            return new Touch(0, new Vector2(s_MousePosition.x, s_MousePosition.y), phase);
        }

        // --- Host side ---

        public static void SetMousePosition(float x, float y)
        {
            s_MousePosition = new Vector3(x, y, 0f);
        }

        public static void SetMouseButton(int button, bool down)
        {
            if (!Valid(button) || s_Held[button] == down) return;
            s_Held[button] = down;
            if (down) s_Down[button] = true;
            else s_Up[button] = true;
        }

        // The key is down (GetKeyDown and GetKey true) for the next frame, then released.
        public static void PressKey(string keyName)
        {
            string key = Normalize(keyName);
            int button;
            if (IsMouseKey(key, out button))
            {
                SetMouseButton(button, true);
                s_KeysToRelease.Add(key);
                return;
            }
            if (s_KeysHeld.Add(key)) s_KeysDown.Add(key);
            s_KeysToRelease.Add(key);
        }

        internal static void EndFrame()
        {
            for (int i = 0; i < ButtonCount; i++)
            {
                s_Down[i] = false;
                s_Up[i] = false;
            }
            s_KeysDown.Clear();
            foreach (string key in s_KeysToRelease)
            {
                int button;
                if (IsMouseKey(key, out button)) SetMouseButton(button, false);
                else s_KeysHeld.Remove(key);
            }
            s_KeysToRelease.Clear();
            s_LastFrameMousePosition = s_MousePosition;
        }

        static bool Valid(int button) { return button >= 0 && button < ButtonCount; }

        // Unity names keys "a", "return", "mouse 0"...; KeyCode names map to the same (A -> "a", Mouse0 -> "mouse0").
        static string Normalize(string name)
        {
            return name == null ? string.Empty : name.Replace(" ", string.Empty).ToLowerInvariant();
        }

        static bool IsMouseKey(string key, out int button)
        {
            button = -1;
            if (key.Length == 6 && key.StartsWith("mouse") && char.IsDigit(key[5]))
            {
                button = key[5] - '0';
                return Valid(button);
            }
            return false;
        }
    }
}
