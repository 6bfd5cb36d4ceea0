/*
 * The consent dialog of the first start: loading waits until the player ticks the agreement and
 * taps the agree button. The agreement is kept in PlayerPrefs, so later starts skip the dialog.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Services
{
    /// <summary>
    /// Blocks the flow until the player agrees, calling the action given to Show only after the
    /// agreement has been stored.
    /// </summary>
    public class GdprModal : MonoBehaviour
    {
        [SerializeField] private Canvas _canvas;
        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private Button _agreeTick;
        [SerializeField] private GameObject _tickMark;
        [SerializeField] private TextMeshProUGUI _agreeTickText;
        [SerializeField] private Button _agreeButton;
        [SerializeField] private TextMeshProUGUI _agreeButtonText;

        /// <summary>
        /// Only the presence of this PlayerPrefs key matters; NeedToShow never reads its value.
        /// </summary>
        private const string GdprAgreedKey = "GdprAgreed";

        private bool _isTicked;
        private Action _onDone;

        public bool NeedToShow()
        {
            return !PlayerPrefs.HasKey(GdprAgreedKey);
        }

        /// <summary>
        /// Must run before either button does anything, since it stores the callback and binds both
        /// buttons. Old listeners are removed first, so repeated calls don't stack handlers. The
        /// dialog always opens unticked, with the agree button disabled.
        /// </summary>
        public void Show(Action onDone)
        {
            _onDone = onDone;
            gameObject.SetActive(true);
            _titleText.text = ScriptLocalization.System.gdpr_agree_title;
            _descriptionText.text = ScriptLocalization.System.gdpr_text;
            _agreeTickText.text = ScriptLocalization.System.gdpr_agree_tick;
            _agreeButtonText.text = ScriptLocalization.System.gdpr_agree_button;

            SetTicked(false);
            _agreeTick.onClick.RemoveAllListeners();
            _agreeTick.onClick.AddListener(() => SetTicked(!_isTicked));
            _agreeButton.onClick.RemoveAllListeners();
            _agreeButton.onClick.AddListener(Agree);

            _canvas.gameObject.SetActive(true);
        }

        /// <summary>
        /// Keeps the tick mark and the agree button's interactable state in step with _isTicked.
        /// </summary>
        private void SetTicked(bool isTicked)
        {
            _isTicked = isTicked;
            _tickMark.SetActive(isTicked);
            _agreeButton.interactable = isTicked;
        }

        /// <summary>
        /// Checks the tick again, then saves the key before hiding and calling _onDone, so the
        /// agreement is stored even if the callback fails.
        /// </summary>
        private void Agree()
        {
            if (!_isTicked)
            {
                return;
            }

            PlayerPrefs.SetInt(GdprAgreedKey, 1);
            PlayerPrefs.Save();
            gameObject.SetActive(false);
            _canvas.gameObject.SetActive(false);
            _onDone.Invoke();
        }
    }
}
