/*
 * Stand-in for Unity's UnityEngine.RectTransformUtility. ScreenPointToLocalPointInRectangle
 * maps a screen point into a rectangle's local space: through the camera to the world (with no
 * camera, an overlay canvas, screen and world are the same), then down the hierarchy undoing
 * each level's local position and scale. Rotations are not undone; the game's UI is not rotated.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null)
                return false;

            Vector3 p = cam == null
                ? new Vector3(screenPoint.x, screenPoint.y, 0f)
                : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));

            List<Transform> chain = new List<Transform>();
            for (Transform t = rect; t != null; t = t.parent)
                chain.Add(t);
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                Vector3 offset = p - chain[i].localPosition;
                Vector3 scale = chain[i].localScale;
                p = new Vector3(
                    scale.x != 0f ? offset.x / scale.x : 0f,
                    scale.y != 0f ? offset.y / scale.y : 0f,
                    scale.z != 0f ? offset.z / scale.z : 0f);
            }
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
    }
}
