/*
 * Base handler for a spell button in the level UI. OnClick runs only in the SelectBall and Game
 * phases and then goes through three stages. A locked spell shows the unlock popup, and a spell
 * with no charges that is not enabled opens the purchase offer. Otherwise the spell is activated
 * through the info card or, for toggle spells, switched off. Subclasses supply the spell through
 * the Spell property, which is null here and is read by OnClick and SpellView.
 */
using System.Collections;
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.InfoCard;
using Welvalin.Arkanoid.UI;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Arkanoid.Spells
{
    using Level = Welvalin.Arkanoid.Level;

    public class AbstractSpellController : MonoBehaviour
    {
        [SerializeField]
        private Button _button;

        [SerializeField]
        private CloseSpellController _closeSpellController;

        private SpellView _spellView;
        private Level _level;
        private InfoCardController _infoCardController;
        private UiController _uiController;

        public virtual BaseSpell Spell => null;

        public SpellView View => _spellView ? _spellView : _spellView = GetComponent<SpellView>();

        public Button Button => _button;

        /// <summary>
        /// These lookups use Unity's bool conversion, so a destroyed cached object is searched for
        /// again.
        /// </summary>
        protected Level Level => _level ? _level : _level = FindObjectOfType<Level>();

        private InfoCardController InfoCardController => _infoCardController ? _infoCardController : _infoCardController = FindObjectOfType<InfoCardController>();

        private UiController UiController => _uiController ? _uiController : _uiController = FindObjectOfType<UiController>();

        public void OnClick()
        {
            if (Level.LevelPhase != LevelPhase.SelectBall && Level.LevelPhase != LevelPhase.Game)
            {
                return;
            }

            // The tap effect plays even when the checks below then stop the click.
            View.OnTap();

            if (!MapManager.IsSpellUnlocked(Spell.SpellCategory))
            {
                // The localized text is formatted with the id of the level that unlocks this spell
                // category.
                _closeSpellController.Show(gameObject, string.Format(I2.Loc.ScriptLocalization.Main.popup_closed_spell, MapManager.GetSpellUnlockLevelId(Spell.SpellCategory)));
                return;
            }

            if (Player.GetSpellCount(Spell.SpellCategory) <= 0 && !Spell.IsSpellEnabled)
            {
                FMODUnity.RuntimeManager.PlayOneShot("event:/UI/button_press");

                // When a Wall or SlowTime view is still marked open, the offer is skipped and the
                // click falls through to the switch below, which takes the activation branch
                // because the spell is not enabled.
                var needToShowOfferWindow = !(View.IsOpened && (Spell.SpellCategory == SpellCategory.Wall || Spell.SpellCategory == SpellCategory.SlowTime));
                if (needToShowOfferWindow)
                {
                    UiController.BuySpell(Spell.SpellCategory, () =>
                    {
                        // Refresh(true) plays the add animation on the view.
                        View.Refresh(true);
                    });
                    return;
                }
            }

            switch (Spell.SpellCategory)
            {
                case SpellCategory.Bombing:
                case SpellCategory.Earthshake:
                    View.Open();
                    InfoCardController.OnSpellActivation(Spell.SpellCategory, () =>
                    {
                        Spell.Activate();
                        
                        if (Spell.SpellCategory == SpellCategory.Earthshake)
                        {
                            var spell = (EarthshakeSpell) Spell;
                            StartCoroutine(ActivateSpellAnimatorForPeriod(spell.Duration));
                        }
                        else
                        {
                            StartCoroutine(ActivateSpellAnimatorForPeriod(1.5f));
                        }

                        View.Refresh();
                    });
                    break;
                case SpellCategory.Wall:
                // Wall and SlowTime toggle: a click activates them through the info card when off,
                // and deactivates them at once when on.
                case SpellCategory.SlowTime:				
                    if (!Spell.IsSpellEnabled)
                    {
                        View.Open();
                        InfoCardController.OnSpellActivation(Spell.SpellCategory, () =>
                        {
                            Spell.Activate();
                            ActivateSpellButtonAnimator();
                            View.Select(true);
                            View.Refresh();
                        });
                    }
                    else
                    {
                        View.Close();
                        Spell.Deactivate();
                        FMODUnity.RuntimeManager.PlayOneShot("event:/UI/button_press");
                        DeactivateSpellButtonAnimator();
                        View.Select(false);
                        View.Refresh();
                    }					
                    break;
            }
        }

        protected virtual void Awake()
        {
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(OnClick);
        }

        private void OnEnable()
        {
            Level.OnLevelPhaseChanged += OnLevelPhaseChanged;
        }

        private void OnDisable()
        {
            Level.OnLevelPhaseChanged -= OnLevelPhaseChanged;
        }

        private void OnLevelPhaseChanged(LevelPhase levelPhase)
        {
            // CloseSpellController.OnClosed acts only while the popup is in its Closing state, so
            // this finishes a closing popup and leaves an opened one as it is.
            if (levelPhase != LevelPhase.Game)
            {
                return;
            }

            if (_closeSpellController != null && _closeSpellController.IsOpened)
            {
                _closeSpellController.OnClosed();
            }
        }

        /// <summary>
        /// Turns the button animator on for the given number of seconds, measured in scaled time by
        /// WaitForSeconds.
        /// </summary>
        private IEnumerator ActivateSpellAnimatorForPeriod(float period)
        {
            ActivateSpellButtonAnimator();
            yield return new WaitForSeconds(period);
            DeactivateSpellButtonAnimator();
        }

        public void ActivateSpellButtonAnimator()
        {
        }

        public void DeactivateSpellButtonAnimator()
        {
        }
    }
}
