/*
 * Watches the level and, once the player seems to be stuck, highlights the spell view by calling
 * Select(true) on it. OnEnable subscribes to damage events of the bricks present at that moment,
 * to brick-destroyed messages and to level phase changes, and OnDisable removes the same handlers.
 * Each brick destruction, or each switch into the Game phase, runs CheckPossibleStateTransition.
 * That method either activates at once when few bricks remain or, with three or fewer balls left,
 * starts a delay. After the delay, Update counts brick hits over repeated periods and activates
 * when a period ends with few enough hits.
 */
using System;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;
using Welvalin.Arkanoid;
using Welvalin.Bricks;
using Welvalin.Shared.Utils;

namespace Welvalin.UI.Arkanoid.Spells
{
    public class SpellViewEffectActivator : MonoBehaviour
    {
        /// <summary>
        /// Update steps through these states in this order: InitialState waits for a transition
        /// check, Delay counts down, LowHitrate measures hits per period, and Done ignores
        /// everything until OnEnable resets the state.
        /// </summary>
        private enum WaitingState
        {
            InitialState,
            Delay,
            LowHitrate,
            Done
        }

        [SerializeField] private SpellView _spellView;

        /// <summary>
        /// The long delay is used when exactly two balls are left; the short one is used for three,
        /// one or zero balls.
        /// </summary>
        [SerializeField] private float _spellActivateEffectLongDelay = 10f;
        [SerializeField] private float _spellActivateEffectShortDelay = 5f;
        /// <summary>
        /// The effect activates as soon as the brick count is at or below this value, e.g. 6 bricks
        /// left with the default.
        /// </summary>
        [SerializeField] private int _activationBricksCount = 6;

        [SerializeField] private float _checkHitPeriod = 2f;

        [SerializeField] private int _maxHitCount = 5;

        private WaitingState _waitingState;

        /// <summary>
        /// StartHitCounting overwrites this value with _checkHitPeriod before the timer is ever
        /// read.
        /// </summary>
        private float _checkHitTimer = 2f;
        /// <summary>
        /// Counts damage events, but only while the state is LowHitrate.
        /// </summary>
        private int _hintCount;
        private Welvalin.Arkanoid.Level _level;
        private float _spellActivateEffectTimer;

        private void OnEnable()
        {
            // Only bricks returned at enable time are subscribed; OnDisable unsubscribes whatever
            // GetBricks returns at that later point.
            foreach (Brick brick in _level.GetBricks())
            {
                brick.OnDamaged += OnBrickDamage;
            }

            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.BrickDestroyed,
                BrickDestroyedHandler,
                ListenerPriority.MiddleLevel);
            _level.OnLevelPhaseChanged += OnGamePhasedChanged;
            // Only the state is reset here; the timers keep their old values until
            // CheckPossibleStateTransition or StartHitCounting sets them again.
            _waitingState = WaitingState.InitialState;
        }

        private void OnDisable()
        {
            foreach (Brick brick in _level.GetBricks())
            {
                brick.OnDamaged -= OnBrickDamage;
            }

            if (MonoSingleton<MessagingSystem>.Instance != null)
            {
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.BrickDestroyed,
                    BrickDestroyedHandler,
                    ListenerPriority.MiddleLevel);
            }

            _level.OnLevelPhaseChanged -= OnGamePhasedChanged;
        }

        private void Awake()
        {
            // Awake runs before OnEnable, so _level is set before OnEnable uses it.
            _level = _spellView.Level;
        }

        private void Update()
        {
            switch (_waitingState)
            {
                case WaitingState.InitialState:
                    break;
                case WaitingState.Delay:
                    _spellActivateEffectTimer -= Time.deltaTime;
                    if (_spellActivateEffectTimer <= 0f)
                    {
                        StartHitCounting();
                    }

                    break;
                case WaitingState.LowHitrate:
                    _checkHitTimer -= Time.deltaTime;
                    if (_checkHitTimer <= 0f)
                    {
                        // Worked example with the defaults: 5 hits within a 2 second period
                        // activates the effect, while 6 hits resets both the counter and the timer
                        // and starts another period.
                        if (_hintCount <= _maxHitCount)
                        {
                            ActivateEffect();
                        }
                        else
                        {
                            _checkHitTimer = _checkHitPeriod;
                            _hintCount = 0;
                        }
                    }

                    break;
                case WaitingState.Done:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ActivateEffect()
        {
            _spellView.Select(true);
            _waitingState = WaitingState.Done;
        }

        private void OnBrickDamage(Brick brick)
        {
            if (_waitingState != WaitingState.LowHitrate)
            {
                return;
            }

            _hintCount++;
        }

        private bool BrickDestroyedHandler(IMessage message)
        {
            // Always returns false, whatever the message.
            CheckPossibleStateTransition();
            return false;
        }

        private void OnGamePhasedChanged(LevelPhase levelPhase)
        {
            if (levelPhase != LevelPhase.Game)
            {
                return;
            }

            CheckPossibleStateTransition();
        }

        private void CheckPossibleStateTransition()
        {
            if (_waitingState == WaitingState.Done)
            {
                return;
            }

            // Checked before the ball count, so few remaining bricks win even when more than three
            // balls are left. Any call that is not Done re-enters Delay and restarts the timer,
            // even from LowHitrate.
            if (_level.GetBricks().Length <= _activationBricksCount)
            {
                ActivateEffect();
            }
            else if (_level.BallsLeft <= 3)
            {
                _waitingState = WaitingState.Delay;

                _spellActivateEffectTimer = _level.BallsLeft == 2
                    ? _spellActivateEffectLongDelay
                    : _spellActivateEffectShortDelay;
            }
        }

        private void StartHitCounting()
        {
            _waitingState = WaitingState.LowHitrate;
            _hintCount = 0;
            _checkHitTimer = _checkHitPeriod;
        }
    }
}
