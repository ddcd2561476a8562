/*
 * Stand-in for Unity's UnityEngine.CanvasRenderer: the per-object renderer of a UI graphic. Only
 * its alpha is kept, which Graphic.CrossFadeAlpha fades and SetAlpha sets.
 */
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private float m_Alpha = 1f;

        public void SetAlpha(float alpha)
        {
            m_Alpha = alpha;
        }

        public float GetAlpha()
        {
            return m_Alpha;
        }
    }
}
