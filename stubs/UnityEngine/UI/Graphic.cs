/*
 * Stand-in for Unity's UnityEngine.UI.Graphic: the base of the drawn UI components (Text, Image).
 * It keeps the colour and raycast flag, gives the RectTransform and the CanvasRenderer (added if
 * missing, as Unity's required component), and fades the renderer's alpha with CrossFadeAlpha:
 * at once when the duration is zero or the object is inactive, otherwise frame by frame in a
 * coroutine on scaled or unscaled time.
 */
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private bool m_RaycastTarget = true;

        private Coroutine m_AlphaTween;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                if (rt == null)
                    rt = GetComponent<RectTransform>();
                if (rt == null)
                    rt = gameObject.AddComponent<RectTransform>();
                return rt;
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer cr = GetComponent<CanvasRenderer>();
                if (cr == null)
                    cr = gameObject.AddComponent<CanvasRenderer>();
                return cr;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (GetComponent<CanvasRenderer>() == null)
                gameObject.AddComponent<CanvasRenderer>();
        }

        /// <summary>Fades the renderer's alpha to the target over the duration in seconds.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (m_AlphaTween != null)
            {
                StopCoroutine(m_AlphaTween);
                m_AlphaTween = null;
            }
            CanvasRenderer cr = canvasRenderer;
            float start = cr.GetAlpha();
            if (start == alpha)
                return;
            if (duration <= 0f || !gameObject.activeInHierarchy)
            {
                cr.SetAlpha(alpha);
                return;
            }
            m_AlphaTween = StartCoroutine(FadeAlpha(cr, start, alpha, duration, ignoreTimeScale));
        }

        private IEnumerator FadeAlpha(CanvasRenderer cr, float from, float to, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                float t = elapsed / duration;
                if (t > 1f)
                    t = 1f;
                if (cr != null)
                    cr.SetAlpha(from + (to - from) * t);
                yield return null;
            }
            if (cr != null)
                cr.SetAlpha(to);
            m_AlphaTween = null;
        }
    }
}
