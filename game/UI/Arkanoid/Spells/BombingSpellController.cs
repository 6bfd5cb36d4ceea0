/*
 * Bombing spell button that adds particle bursts and an animator flag on top of the shared click
 * handling. The effects fire on one of three triggers: the remaining bricks fall to a percentage,
 * the king brick's health falls to a percentage, or a repeating idle timer runs out. Brick and
 * king messages arrive through the messaging system, and the timer counts down in Update only
 * while no effect coroutine runs. ActivateEffects restarts the single effect coroutine. Visibility
 * is gated by CanBeOpened, set from the unlock state in Awake and overridden by the tutorial
 * methods.
 */
using System.Collections;
using System.Linq;
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.UI;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Bricks;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.UI.Arkanoid.Spells
{
    public class BombingSpellController : AbstractSpellController, IGamePhasePanelItem
    {
        [SerializeField]
        private ParticleSystem _particleSystem1;

        [SerializeField]
        private ParticleSystem _particleSystem2;

        [SerializeField]
        private Trigger _bricksPercent;

        [SerializeField]
        private Trigger _delayTime;

        [SerializeField]
        private Trigger _kingBrickHealth;

        [SerializeField]
        private float _delay;

        [SerializeField]
        private int _emitCount1;

        [SerializeField]
        private int _emitCount2;

        [SerializeField]
        private Animator _animator;

        /// <summary>
        /// Set while an effect sequence runs and cleared when it ends or the object is disabled;
        /// Update skips the countdown while it is set.
        /// </summary>
        private Coroutine _coroutine;
        private int _maxBricksCount;
        private int _maxKingHealth;
        private float _time;
        private static readonly int PlayKey = Animator.StringToHash("Play");

        private bool Play
        {
            // Writes the animator only when the value changes, so each per-burst Play = true after
            // the first does nothing.
            set
            {
                if (value == _isPlay)
                {
                    return;
                }

                _isPlay = value;
                _animator.SetBool(PlayKey, _isPlay);
            }
        }

        private bool _isPlay;

        private BaseSpell _spell;

        public override BaseSpell Spell => _spell ? _spell : _spell = FindObjectOfType<BombingBuff>();

        public bool CanBeOpened { get; private set; }

        public void HideForTutorial()
        {
            CanBeOpened = false;
            Close();
        }

        public void ShowForTutorial()
        {
            CanBeOpened = true;
            Open();
        }

        public void Open()
        {
            if (!CanBeOpened)
            {
                return;
            }

            gameObject.SetActive(true);
            View.Show();
        }

        public void Close()
        {
            gameObject.SetActive(false);
            View.Hide();
        }

        private void OnLevelPhaseChanged(LevelPhase levelPhase)
        {
            if (levelPhase == LevelPhase.Game)
            {
                _time = _delayTime.Value;
            }
        }

        private bool BrickDestroyedMessageHandler(IMessage message)
        {
            // Compares the remaining share of bricks, as a percent of the count read in Start, to
            // the threshold: 10 of 40 left is 25, which fires a Value of 30. With float math a
            // zero maximum gives NaN or infinity, and the comparison never passes.
            if (_bricksPercent.Value >= Level.GetBricks().Length * 1f / _maxBricksCount * 100)
            {
                ActivateEffects(_bricksPercent);
            }

            return false;
        }

        private bool KingBrickHealthChangedMessageHandler(IMessage message)
        {
            var m = (KingBrickHealthChangedMessage) message;

            // Same test against the king's health as read in Start; with no king that maximum
            // stays 0 and the test fails.
            if (_kingBrickHealth.Value >= m.Value * 1f / _maxKingHealth * 100)
            {
                ActivateEffects(_kingBrickHealth);
            }

            return false;
        }

        private void ActivateEffects(Trigger trigger)
        {
            // Only non-repeatable triggers are ever marked as triggered, so repeatable ones can
            // fire again and restart the sequence.
            if (trigger.IsTriggerd)
            {
                return;
            }

            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }

            if (!trigger.IsRepeatabel)
            {
                trigger.IsTriggerd = true;
            }

            _coroutine = StartCoroutine(RunEffectsAnimation(trigger));
        }

        private IEnumerator RunEffectsAnimation(Trigger trigger)
        {
            // A looped trigger emits every _delay seconds until a later ActivateEffects or
            // OnDisable stops it, so _coroutine stays set and the idle timer is halted meanwhile.
            if (trigger.IsLooped)
            {
                while (true)
                {
                    Play = true;
                    _particleSystem1.Emit(_emitCount1);
                    _particleSystem2.Emit(_emitCount2);
                    yield return new WaitForSeconds(_delay);
                }
            }

            // Count bursts spaced by _delay: Count 3 with a 0.5 s delay emits at 0, 0.5 and 1.0 s
            // and ends at 1.5 s; Count 0 ends at once.
            for (var i = 0; i < trigger.Count; i++)
            {
                Play = true;
                _particleSystem1.Emit(_emitCount1);
                _particleSystem2.Emit(_emitCount2);
                yield return new WaitForSeconds(_delay);
            }

            Play = false;
            _coroutine = null;
        }

        protected override void Awake()
        {
            base.Awake();
            CanBeOpened = MapManager.IsSpellUnlocked(SpellCategory.Bombing);
        }

        private void OnEnable()
        {
            Level.OnLevelPhaseChanged += OnLevelPhaseChanged;

            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.BrickDestroyed, BrickDestroyedMessageHandler);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.KingBrickHealthChanged, KingBrickHealthChangedMessageHandler);
        }

        protected void Start()
        {
            _maxBricksCount = Level.GetBricks().Length;
            _time = _delayTime.Value;
            // The king is found by the KingBrick tag; without one, the king trigger never fires.
            var king = Level.GetBricks().FirstOrDefault(b => b.gameObject.CompareTag("KingBrick"));

            if (king != null)
            {
                _maxKingHealth = king.Health;
            }
        }

        void Update()
        {
            if (_coroutine != null)
            {
                return;
            }

            _time -= Time.deltaTime;

            if (_time <= 0)
            {
                // The timer is reset before firing; once a non-repeatable delay trigger has fired,
                // ActivateEffects ignores later expiries.
                _time = _delayTime.Value;
                ActivateEffects(_delayTime);
            }
        }

        private void OnDisable()
        {
            Level.OnLevelPhaseChanged -= OnLevelPhaseChanged;

            if (MonoSingleton<MessagingSystem>.Instance != null)
            {
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.BrickDestroyed, BrickDestroyedMessageHandler);
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.KingBrickHealthChanged, KingBrickHealthChangedMessageHandler);
            }

            // Clearing _coroutine lets the idle countdown resume after the object is enabled
            // again.
            StopAllCoroutines();
            _coroutine = null;
        }

        [System.Serializable]
        private class Trigger
        {
            [Range(0, 100)]
            public float Value;

            public int Count;

            public bool IsLooped;

            public bool IsRepeatabel;

            public bool IsTriggerd { get; set; }
        }
    }
}
