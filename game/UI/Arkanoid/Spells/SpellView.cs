/*
 * Visual state of one spell button: lock, remaining-charge label, empty marker, and tap, add and
 * selected effects. Refresh reads the unlock state and charge count for the controller's spell. It
 * is called on enable, when the spell deactivates, and by the controller after clicks and
 * purchases. IsOpened is only a flag that AbstractSpellController reads to decide on the purchase
 * offer.
 */
using System.Collections;
using Welvalin.Arkanoid;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Arkanoid.Spells
{
    using Level = Welvalin.Arkanoid.Level;

    public class SpellView : MonoBehaviour
    {
        [SerializeField]
        private AbstractSpellController _spellController;

        [SerializeField]
        private TextMeshProUGUI _spellCountLabel;

        [SerializeField]
        private GameObject _noSpell;

        [SerializeField]
        private GameObject _onTapEffect;

        [SerializeField]
        private GameObject _onAddEffect;

        [SerializeField]
        private GameObject _selectedEffectEffect;
		
        [SerializeField]
        private GameObject _lock;

        private Level _level;
        private ParticleSystem _onAddEffectParticles;
        private bool _playAddAnimationOnStart;
        public bool IsOpened { get; private set; }

        public Level Level => _level ? _level : _level = FindObjectOfType<Level>();

        public void Open()
        {
            IsOpened = true;
        }

        public void Close()
        {
            IsOpened = false;
        }

        public void Refresh(bool playAddAnimation = false)
        {
	        var spellCategory = _spellController.Spell.SpellCategory;

	        // A locked spell shows only the lock and returns early, leaving the label and effects
	        // as they were.
	        if (MapManager.IsSpellUnlocked(spellCategory))
	        {
		        if (_lock != null)
		        {
			        _lock.SetActive(false);
		        }
	        }
	        else
	        {
		        if (_lock != null)
		        {
			        _lock.SetActive(true);
		        }
				
		        return;
	        }

            var spellCount = Player.GetSpellCount(spellCategory);
            // The empty marker shows when there are no charges and the spell is not running, so an
            // active toggle spell with 0 charges is not marked empty.
            _noSpell.SetActive(spellCount <= 0 && !_spellController.Spell.IsSpellEnabled);
            _spellCountLabel.text = spellCount.ToString();
            
            if (_selectedEffectEffect != null)
            {
                _selectedEffectEffect.SetActive(_spellController.Spell.IsSpellEnabled);
            }

            if (playAddAnimation)
            {
                // Coroutines cannot start on an inactive object, so the animation is deferred to
                // the next OnEnable.
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(PlayOnAddAnimation());
                }
                else
                {
                    _playAddAnimationOnStart = true;
                }
            }
        }

        private IEnumerator PlayOnAddAnimation()
        {
            // Switching the effect off and on restarts it after the 0.8 s wait.
            yield return new WaitForSeconds(0.8f);
            _onAddEffect.SetActive(false);
            _onAddEffect.SetActive(true);
            _onAddEffectParticles.Play();
        }

        private void Awake()
        {
            _onAddEffectParticles = _onAddEffect.GetComponent<ParticleSystem>();
        }

        private void OnEnable()
        {
            Refresh(_playAddAnimationOnStart);
            _playAddAnimationOnStart = false;

            // The view refreshes itself when the spell deactivates on its own.
            _spellController.Spell.OnDeactivate += OnDeactivateSpell;
        }

        private void Start()
        {
	        // Views other than Bombing follow Level.CanShowSpells; the Bombing view is not changed
	        // here.
	        if (_spellController.Spell != null && _spellController.Spell.SpellCategory != SpellCategory.Bombing)
			{
				gameObject.SetActive(Level.CanShowSpells);
	        }
        }

		public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            if (_spellController.Spell != null)
            {
                _spellController.Spell.OnDeactivate -= OnDeactivateSpell;
            }
        }

        private void OnDeactivateSpell()
        {
            Refresh();
        }

        public void OnHide()
        {
            // Clears all three effects; the null checks let views without some of them use this.
            if (_onTapEffect != null)
            {
                _onTapEffect.SetActive(false);
            }

            if (_onAddEffect != null)
            {
                _onAddEffect.SetActive(false);
            }

            if (_selectedEffectEffect != null)
            {
                _selectedEffectEffect.SetActive(false);
            }
        }

        public void OnTap()
        {
            // Switching off then on restarts the effect even while it is still showing.
            _onTapEffect.SetActive(false);
            _onTapEffect.SetActive(true);
        }

        public void Select(bool setSelection)
        {
            _selectedEffectEffect.SetActive(setSelection);
        }
    }
}
