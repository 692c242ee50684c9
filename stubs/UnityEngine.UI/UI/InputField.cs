// Stand-in for Unity's UnityEngine.UI.InputField: holds its text (shown on its text component), limit and focus; raises onValueChanged and onEndEdit.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        string textValue = string.Empty;
        int characterLimitValue;

        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public bool shouldHideMobileInput { get; set; }
        public bool isFocused { get; private set; }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get { return textValue; }
            set
            {
                string v = value ?? string.Empty;
                if (characterLimitValue > 0 && v.Length > characterLimitValue) v = v.Substring(0, characterLimitValue);
                if (v == textValue) return;
                textValue = v;
                if (textComponent != null) textComponent.text = v;
                if (placeholder != null) placeholder.enabled = v.Length == 0;
                if (onValueChanged != null) onValueChanged.Invoke(v);
            }
        }

        public int characterLimit
        {
            get { return characterLimitValue; }
            set
            {
                characterLimitValue = Math.Max(0, value);
                if (characterLimitValue > 0 && textValue.Length > characterLimitValue) text = textValue.Substring(0, characterLimitValue);
            }
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            // Focus is taken at once here, while Unity's InputField only takes it on its next
            // update.
            isFocused = true;
        }

        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            if (onEndEdit != null) onEndEdit.Invoke(textValue);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            ActivateInputField();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
