/*
 * Sets up one spell avatar button in the spell-use panel. Init reads whether the spell's category
 * is unlocked and shows the lock or glint to match. It then wires the button either to a
 * locked-spell popup or to closing the parent panel and passing the click on to the spell
 * controller.
 */
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;
using UnityEngine.UI;
using Shared.Scripts.Panels.Controllers;

namespace Welvalin.UI.Arkanoid.Spells
{
    public class SpellViewHintAvatar : MonoBehaviour
    {
        [SerializeField] private GameObject _noSpell;
        [SerializeField] private AbstractSpellController _spellController;
        [SerializeField] private Button _button;
        [SerializeField] private GameObject _lock;
        [SerializeField] private GameObject _glint;
        [SerializeField] private CloseSpellController _closeSpellController;

        /// <summary>
        /// Assigned only on the unlocked path of Init, which is also the only path that wires
        /// OnClick.
        /// </summary>
        private UseSpellPanel ParentPanel { get; set; }

        public void Init(UseSpellPanel parentPanel)
        {
            bool isUnlocked = MapManager.IsSpellUnlocked(_spellController.Spell.SpellCategory);
            if (_lock != null)
            {
                _lock.SetActive(!isUnlocked);
            }

            if (_glint != null)
            {
                _glint.SetActive(isUnlocked);
            }

            if (!isUnlocked)
            {
                // Clearing listeners first keeps repeated Init calls from stacking handlers on the
                // button.
                _button.onClick.RemoveAllListeners();
                _button.onClick.AddListener(OnLockedClick);
                return;
            }

            ParentPanel = parentPanel;

            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(OnClick);

            var count = Player.GetSpellCount(_spellController.Spell.SpellCategory);
            // The no-spell marker shows only when the count is zero or less and the spell is not
            // already enabled; for example, a count of 0 with the spell disabled shows it. The
            // locked path returns before this and leaves the marker unchanged.
            _noSpell.SetActive(count <= 0 && !_spellController.Spell.IsSpellEnabled);
        }

        private void OnLockedClick()
        {
            // The localized popup text receives the level id that unlocks this spell category as
            // its format argument.
            _closeSpellController.Show(gameObject,
                string.Format(I2.Loc.ScriptLocalization.Main.popup_closed_spell,
                    MapManager.GetSpellUnlockLevelId(_spellController.Spell.SpellCategory)));
        }

        private void OnClick()
        {
            if (_spellController == null)
            {
                return;
            }

            // The parent panel is closed before the click is passed on to the spell controller.
            ParentPanel.Close(true);

            _spellController.OnClick();
        }
    }
}
