// Stand-in for TextMesh Pro's TMPro.TMP_InputField and TMP_InputValidator: focus, typed characters through validation, submit.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Password }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        public TMP_Text textComponent;
        public Graphic placeholder;
        [SerializeField] string m_Text = "";
        [SerializeField] ContentType m_ContentType;
        public TMP_InputValidator inputValidator;
        public char asteriskChar = '*';
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }

        [NonSerialized] bool m_Focused, m_SelectAll;
        [NonSerialized] int m_Caret;

        public bool isFocused => m_Focused;

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                m_Caret = Math.Min(m_Caret, m_Text.Length);
                UpdateLabel();
            }
        }

        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                UpdateLabel();
            }
        }

        void OnEnable() => UpdateLabel();
        void OnDisable() => DeactivateInputField();

        // What the screen shows: the text (masked for passwords) and the placeholder while it is empty.
        void UpdateLabel()
        {
            if (textComponent != null)
                textComponent.text = m_ContentType == ContentType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
            if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
        }

        /// <summary>
        /// Focus is given at once here, so isFocused is true right after this call; TextMesh Pro
        /// instead defers activation to its next update.
        /// </summary>
        public void ActivateInputField()
        {
            if (m_Focused || !IsActive() || !IsInteractable()) return;
            m_Focused = true;
            m_Caret = m_Text.Length;
            m_SelectAll = m_Text.Length > 0;
        }

        /// <summary>
        /// clearSelection is ignored here, unlike TextMesh Pro, where it also clears the selection.
        /// </summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_Focused) return;
            m_Focused = false;
            m_SelectAll = false;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        // One key from the keyboard while focused: Enter submits, Escape leaves the field, Backspace deletes.
        internal void KeyChar(char c)
        {
            if (!m_Focused || !IsInteractable()) return;
            if (c == '\x1b') { DeactivateInputField(); return; }
            if (c == '\n' || c == '\r')
            {
                m_OnSubmit.Invoke(m_Text);
                DeactivateInputField();
                return;
            }
            if (c == '\b')
            {
                if (m_SelectAll) { m_SelectAll = false; m_Caret = 0; text = ""; }
                else if (m_Caret > 0) { int p = m_Caret - 1; m_Caret = p; text = m_Text.Remove(p, 1); }
                return;
            }
            Append(c);
        }

        // A typed character goes through the inputValidator when one is set (it edits the text itself),
        // else it is inserted at the caret.
        void Append(char c)
        {
            string t = m_SelectAll ? "" : m_Text;
            int pos = m_SelectAll ? 0 : m_Caret;
            if (inputValidator != null)
            {
                if (inputValidator.Validate(ref t, ref pos, c) == (char)0) return;
            }
            else
            {
                t = t.Insert(pos, c.ToString());
                pos++;
            }
            m_SelectAll = false;
            m_Caret = pos;
            text = t;
        }
    }
}
