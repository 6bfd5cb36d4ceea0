/*
 * Stores a language code for one flag button and routes taps on its Unity Button back to a
 * caller-supplied handler, which receives the button itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Assets.Scripts.UI.Languages
{
    public class LanguageFlagButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private string _languageCode;

        public string LanguageCode => _languageCode;
        
        public void Initialize(Action<LanguageFlagButton> onTap)
        {
            // Clearing first means calling Initialize again replaces the handler instead of
            // stacking a second one, so one tap never fires twice.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() => onTap(this));
        }
    }
}
