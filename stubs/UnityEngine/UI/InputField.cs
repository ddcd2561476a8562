/*
 * Stand-in for Unity's UnityEngine.UI.InputField: the typed text. Setting text drops null
 * characters, line breaks and tabs (single-line field), cuts it to characterLimit when that is
 * above zero, shows it in the field's text component and invokes onValueChanged when it changed.
 * onEndEdit is raised by whoever ends the edit (the host's `type` command). On a blank
 * placeholder the text component is the "Text" child a default input field has.
 */
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private Text m_TextComponent;
        [SerializeField]
        private string m_Text = string.Empty;
        [SerializeField]
        private int m_CharacterLimit;
        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                    return;
                string v = value ?? string.Empty;
                v = v.Replace("\0", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty);
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit)
                    v = v.Substring(0, m_CharacterLimit);
                if (m_Text == v)
                    return;
                m_Text = v;
                if (m_TextComponent == null && gameObject.placeholder)
                    m_TextComponent = transform.Find("Text").GetComponent<Text>();
                if (m_TextComponent != null)
                    m_TextComponent.text = m_Text;
                if (m_OnValueChanged != null)
                    m_OnValueChanged.Invoke(m_Text);
            }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }
    }
}
