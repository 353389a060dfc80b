// Stand-in for UnityEngine's Canvas and CanvasGroup: a canvas is only switched on and off
// (Behaviour.enabled); a canvas group keeps its alpha.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}
