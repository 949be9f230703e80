// Stand-in for Unity's UnityEngine.UI.ScrollRect: normalized scroll position moving the content inside the viewport.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        [SerializeField] float m_HorizontalPosition;
        [SerializeField] float m_VerticalPosition = 1f;

        // x: 0 left, 1 right; y: 0 bottom, 1 top.
        public Vector2 normalizedPosition
        {
            get => new Vector2(m_HorizontalPosition, m_VerticalPosition);
            set { m_HorizontalPosition = Mathf.Clamp01(value.x); m_VerticalPosition = Mathf.Clamp01(value.y); MoveContent(); }
        }

        // Content larger than the view is shifted so that the chosen part of it shows.
        void MoveContent()
        {
            if (content == null) return;
            var view = viewport != null ? viewport : transform as RectTransform;
            if (view == null) return;
            var p = content.anchoredPosition;
            if (horizontal) p.x = -m_HorizontalPosition * Mathf.Max(0f, content.sizeDelta.x - view.sizeDelta.x);
            if (vertical) p.y = (1f - m_VerticalPosition) * Mathf.Max(0f, content.sizeDelta.y - view.sizeDelta.y);
            content.anchoredPosition = p;
        }
    }
}
