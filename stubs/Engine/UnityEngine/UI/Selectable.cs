// Stand-in for Unity's UnityEngine.UI selectables: Selectable, Button, Slider.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                // A selectable made non-interactable loses the selection.
                if (!value && gameObject != null && UIHost.selected == gameObject) UIHost.SetSelected(null);
            }
        }

        // Interactable itself and not blocked by any CanvasGroup above it.
        public virtual bool IsInteractable() => m_Interactable && UIHost.GroupsAllowInteraction(gameObject);

        public virtual void Select()
        {
            if (UIHost.selecting) return;
            UIHost.SetSelected(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable()) UIHost.SetSelected(gameObject);
        }
        /// <summary>
        /// Empty in this stub; in Unity these update the selectable's visual transition state.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    /// <summary>
    /// Unlike Unity's Button, this one handles no submit event, so only a left-button pointer click
    /// presses it.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float minValue { get => m_MinValue; set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value); } } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); } } }
        public virtual float value { get => m_Value; set => Set(value); }
        public float normalizedValue
        {
            get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
            set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
        }

        // The value is clamped to [minValue, maxValue]; listeners hear only real changes.
        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == v) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }
}
