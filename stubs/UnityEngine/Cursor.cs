/* Stand-in for UnityEngine.Cursor (Unity engine mouse cursor): keeps the cursor image and visibility. */
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        // The current cursor image (null: the system cursor), its hot spot and mode, for the host to look at.
        internal static Texture2D Texture { get; private set; }
        internal static Vector2 HotSpot { get; private set; }
        internal static CursorMode Mode { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Texture = texture;
            HotSpot = hotspot;
            Mode = cursorMode;
        }
    }
}
