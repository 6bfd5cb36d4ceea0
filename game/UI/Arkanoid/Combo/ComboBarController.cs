/*
 * The combo bar of the level HUD: its fill follows the combo's progress and its text the combo
 * level. A level-up plays the bar's animation, during which IsPlayingAnimation is true.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Arkanoid.Combo
{
    public class ComboBarController : MonoBehaviour
    {
        private static readonly int LevelUpTrigger = Animator.StringToHash("LevelUp");

        [SerializeField] private ComboManager _comboManager;
        [SerializeField] private Image _fill;
        [SerializeField] private TextMeshProUGUI _levelText;
        [SerializeField] private Animator _animator;
        [SerializeField] private float _levelUpAnimationTime = 1f;

        private float _animationTimeLeft;

        /// <summary>
        /// Stays true for _levelUpAnimationTime seconds after a level-up, counted down by frame
        /// time in Update.
        /// </summary>
        public bool IsPlayingAnimation => _animationTimeLeft > 0;

        /// <summary>
        /// Subscribed in OnEnable and removed in OnDisable, so a disabled bar ignores changes and
        /// handlers don't pile up on re-enable.
        /// </summary>
        private void OnEnable()
        {
            _comboManager.OnProgressChanged += OnProgressChanged;
            _comboManager.OnLevelChanged += OnLevelChanged;
        }

        private void OnDisable()
        {
            _comboManager.OnProgressChanged -= OnProgressChanged;
            _comboManager.OnLevelChanged -= OnLevelChanged;
        }

        private void OnProgressChanged(float progress)
        {
            _fill.fillAmount = progress;
        }

        private void OnLevelChanged(int level)
        {
            // The level is zero-based: level 0 shows "x1" and level 2 shows "x3".
            _levelText.text = "x" + (level + 1);
            // Level 0 only updates the text, with no animation.
            if (level > 0)
            {
                _animator.SetTrigger(LevelUpTrigger);
                _animationTimeLeft = _levelUpAnimationTime;
            }
        }

        private void Update()
        {
            if (_animationTimeLeft > 0)
            {
                // The timer can go slightly below zero, and IsPlayingAnimation only checks for a
                // value above zero.
                _animationTimeLeft -= Time.deltaTime;
            }
        }
    }
}
