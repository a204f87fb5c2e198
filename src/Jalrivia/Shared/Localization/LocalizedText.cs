/*
 * Fills a Text and/or InputField on the same object with the string looked up for Key. Awake
 * caches the two components. Start then calls OnLocalize, which assigns the lookup result through
 * the write-only Value setter. That setter ignores a null or empty result, so the existing text
 * stays.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.Shared.Localization
{
    public class LocalizedText : BaseMonoBehaviour
    {
        public string Key;

        public string Value
        {
            set
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    SetText(value);
                    SetInputField(value);
                }
            }
        }

        private Text text;
        private InputField inputField;

        /// <summary>
        /// The components are cached here so that they are ready before Start runs OnLocalize.
        /// Either one may be absent, and each setter skips a null component.
        /// </summary>
        private void Awake()
        {
            text = GetComponent<Text>();
            inputField = GetComponent<InputField>();
        }

        private void Start()
        {
            OnLocalize();
        }

        private void SetText(string value)
        {
            if (text == null)
            {
                return;
            }

            text.text = value;
        }

        private void SetInputField(string value)
        {
            if (inputField == null)
            {
                return;
            }

            inputField.text = value;
        }

        private void OnLocalize()
        {
            if (string.IsNullOrEmpty(Key) == false)
            {
                Value = Localization.Get(Key);
            }
        }
    }
}
