/* Stand-in for UnityEngine.Screen (Unity engine display): a fixed 1366 x 768 pixel screen. */
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1366; } }
        public static int height { get { return 768; } }
    }
}
