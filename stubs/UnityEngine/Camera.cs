/* Stand-in for UnityEngine.Camera (Unity engine camera component): an orthographic camera filling the
 * Screen, mapping between screen pixels, viewport (0..1) and world coordinates. Nothing is drawn. */
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static Camera s_Main;

        /// <summary>
        /// Starts true in this stub, whereas a camera added in Unity starts in perspective; the
        /// size of 5 matches Unity's default.
        /// </summary>
        bool m_Orthographic = true;
        float m_OrthographicSize = 5f;

        // The first enabled camera on an active object tagged "MainCamera", or null.
        public static Camera main
        {
            get
            {
                if (IsMain(s_Main)) return s_Main;
                s_Main = null;
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (IsMain(camera))
                    {
                        s_Main = camera;
                        break;
                    }
                }
                return s_Main;
            }
        }

        static bool IsMain(Camera camera)
        {
            return camera != null && camera.isActiveAndEnabled && camera.gameObject.tag == "MainCamera";
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        // Half the view's height in world units.
        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // Half the view's size in world units.
        Vector2 HalfExtents { get { return new Vector2(orthographicSize * aspect, orthographicSize); } }

        Vector3 ViewportToWorld(Vector3 position)
        {
            Vector2 half = HalfExtents;
            Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>
        /// The mappings here always use the orthographic projection, even when orthographic is
        /// false, unlike Unity, which projects with perspective then.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector2 half = HalfExtents;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / half.x + 1f) * 0.5f, (local.y / half.y + 1f) * 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorld(ScreenToViewportPoint(position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }
}
