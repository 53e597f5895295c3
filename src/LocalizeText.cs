/*
 * Fills the legacy Text, TextMeshProUGUI or TextMeshPro component on the same object with the
 * localized string for localizationKey, every time the object is enabled. Awake looks up Text
 * first and searches for the two TextMeshPro types only when there is no Text. The string comes
 * from LocalizationAndPlatform.Instance, whose dictionary must already be loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
    public class LocalizeText : MonoBehaviour
    {
        public string localizationKey;

        private Text _textComponent;
        private TextMeshProUGUI _textMeshProUGUIComponent;
        private TextMeshPro _textMeshProComponent;

        private void Awake()
        {
            _textComponent = GetComponent<Text>();
            if (_textComponent == null)
            {
                _textMeshProUGUIComponent = GetComponent<TextMeshProUGUI>();
                _textMeshProComponent = GetComponent<TextMeshPro>();
            }
        }

        private void OnEnable()
        {
            UpdateText();
        }

        public void UpdateText()
        {
            // With no text component or an empty key, an error is logged and the authored text
            // stays unchanged.
            if ((_textComponent == null && _textMeshProUGUIComponent == null && _textMeshProComponent == null) || localizationKey == string.Empty)
            {
                Debug.LogError("Missing localization key or text component for instance of LocalizeText on " + gameObject.name);
                return;
            }

            string localizedString = LocalizationAndPlatform.Instance.LocalizedString(localizationKey);

            // Null means the key is absent from the current language's file; the authored text is
            // kept.
            if (localizedString == null)
            {
                Debug.LogError("Un-localized key  '" + localizationKey + "' on LocalizeText component for language '" + LocalizationAndPlatform.Instance.displayedLocalization.ToString() + "' on " + gameObject.name);
                return;
            }

            // The order sets Text first, then the UGUI component, then the 3D component, so only
            // one is written even if both TextMeshPro types exist.
            if (_textComponent)
            {
                _textComponent.text = localizedString;
            }
            else if (_textMeshProUGUIComponent)
            {
                _textMeshProUGUIComponent.text = localizedString;
            }
            else if (_textMeshProComponent)
            {
                _textMeshProComponent.text = localizedString;
            }
        }
    }
}
