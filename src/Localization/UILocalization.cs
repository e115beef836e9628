/*
 * Keeps a UI Text filled with the localized text of its key. It registers with LocalizationService
 * on Awake or when Key is set, refreshes whenever the language changes, and unregisters when
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZaldeTra.Localization
{
    /// <summary>
    /// Puts the text of its key, in the selected language, into the Text on the same object.
    /// </summary>
    public class UILocalization : MonoBehaviour
    {
        [SerializeField]
        private string key;
        private Text uiText;

        public string Key
        {
            get { return key; }
            set
            {
                key = value;
                LocalizationService.Instance.Register(this);
                OnChangeLocalization();
            }
        }

        public Text UiText
        {
            get
            {
                // The Text is found lazily and cached. If the object has no Text, the field stays
                // null and the lookup is tried again on the next access.
                if (uiText == null)
                {
                    uiText = GetComponent<Text>();
                }
                return uiText;
            }
        }

        private void Awake()
        {
            LocalizationService.Instance.Register(this);
            OnChangeLocalization();
        }

        private void OnDestroy()
        {
            LocalizationService.Instance.Unregister(this);
        }

        public void OnChangeLocalization()
        {
            // With no key or no Text nothing is written, so the Text keeps whatever it already
            // had.
            if (string.IsNullOrEmpty(key) || UiText == null)
            {
                return;
            }
            UiText.text = LocalizationService.Instance.GetText(key);
        }
    }
}
