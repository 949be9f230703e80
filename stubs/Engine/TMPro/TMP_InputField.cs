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
        public enum ContentType { Standard, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineNewline }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        public TMP_Text textComponent;
        public Graphic placeholder;
        [SerializeField] string m_Text = "";
        [SerializeField] ContentType m_ContentType;
        public CharacterValidation characterValidation;
        public TMP_InputValidator inputValidator;
        public LineType lineType;
        public int characterLimit;
        public bool readOnly;
        public bool onFocusSelectAll = true;
        public bool restoreOriginalTextOnEscape = true;
        public char asteriskChar = '*';
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }

        [NonSerialized] bool m_Focused, m_SelectAll, m_WasCanceled;
        [NonSerialized] int m_Caret;
        [NonSerialized] string m_OriginalText = "";

        public bool isFocused => m_Focused;
        public int caretPosition { get => Math.Min(m_Caret, m_Text.Length); set { m_Caret = Mathf.Clamp(value, 0, m_Text.Length); m_SelectAll = false; } }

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
                switch (value)
                {
                    case ContentType.IntegerNumber: characterValidation = CharacterValidation.Integer; break;
                    case ContentType.DecimalNumber: characterValidation = CharacterValidation.Decimal; break;
                    case ContentType.Alphanumeric: characterValidation = CharacterValidation.Alphanumeric; break;
                    case ContentType.Name: characterValidation = CharacterValidation.Name; break;
                    case ContentType.EmailAddress: characterValidation = CharacterValidation.EmailAddress; break;
                    case ContentType.Pin: characterValidation = CharacterValidation.Digit; break;
                    case ContentType.Custom: break;
                    default: characterValidation = CharacterValidation.None; break;
                }
                UpdateLabel();
            }
        }

        void OnEnable() => UpdateLabel();
        void OnDisable() => DeactivateInputField();

        // What the screen shows: the text (masked for passwords and pins) and the placeholder while it is empty.
        void UpdateLabel()
        {
            if (textComponent != null)
                textComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? new string(asteriskChar, m_Text.Length) : m_Text;
            if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
        }

        public void ActivateInputField()
        {
            if (m_Focused || !IsActive() || !IsInteractable()) return;
            m_Focused = true;
            m_WasCanceled = false;
            m_OriginalText = m_Text;
            m_Caret = m_Text.Length;
            m_SelectAll = onFocusSelectAll && m_Text.Length > 0;
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_Focused) return;
            m_Focused = false;
            m_SelectAll = false;
            if (m_WasCanceled && restoreOriginalTextOnEscape) text = m_OriginalText;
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

        // One key from the keyboard while focused: Enter submits (or breaks the line), Escape cancels, Backspace deletes.
        internal void KeyChar(char c)
        {
            if (!m_Focused || !IsInteractable()) return;
            if (c == '\x1b') { m_WasCanceled = true; DeactivateInputField(); return; }
            if ((c == '\n' || c == '\r') && lineType != LineType.MultiLineNewline)
            {
                m_OnSubmit.Invoke(m_Text);
                DeactivateInputField();
                return;
            }
            if (readOnly) return;
            if (c == '\b')
            {
                if (m_SelectAll) { m_SelectAll = false; m_Caret = 0; text = ""; }
                else if (caretPosition > 0) { int p = caretPosition - 1; m_Caret = p; text = m_Text.Remove(p, 1); }
                return;
            }
            if (c == '\r') c = '\n';
            Append(c);
        }

        // A typed character goes through the inputValidator when one is set (it edits the text itself),
        // else through characterValidation and is inserted at the caret.
        void Append(char c)
        {
            string t = m_SelectAll ? "" : m_Text;
            int pos = m_SelectAll ? 0 : caretPosition;
            if (characterLimit > 0 && t.Length >= characterLimit) return;
            if (inputValidator != null)
            {
                if (inputValidator.Validate(ref t, ref pos, c) == (char)0) return;
            }
            else
            {
                if (!Accepts(t, pos, c)) return;
                t = t.Insert(pos, c.ToString());
                pos++;
            }
            m_SelectAll = false;
            m_Caret = pos;
            text = t;
        }

        bool Accepts(string t, int pos, char c)
        {
            bool digit = c >= '0' && c <= '9', letter = char.IsLetter(c);
            switch (characterValidation)
            {
                case CharacterValidation.Digit: return digit;
                case CharacterValidation.Integer: return digit || c == '-' && pos == 0 && !t.Contains('-');
                case CharacterValidation.Decimal: return digit || c == '-' && pos == 0 && !t.Contains('-') || c == '.' && !t.Contains('.');
                case CharacterValidation.Alphanumeric: return digit || letter;
                case CharacterValidation.Name: return letter || (c == ' ' || c == '\'') && pos > 0 && t[pos - 1] != ' ' && t[pos - 1] != '\'';
                case CharacterValidation.EmailAddress: return digit || letter || "!#$%&'*+-/=?^_`{|}~.".IndexOf(c) >= 0 || c == '@' && !t.Contains('@');
                default: return c != '\n' || lineType == LineType.MultiLineNewline;
            }
        }
    }
}
