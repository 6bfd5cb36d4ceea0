/*
 * The boss brick. Its KingStates come from the level JSON: each waits for its trigger (at start,
 * health at or below a value, a number of bricks destroyed, seconds of play), then plays its
 * Action (laugh or anger) and becomes the current state. While the level is in the Game phase the
 * king runs the current state's cycle of moves and skills, one after the other: each step ends
 * when its behaviour raises OnEnd. Every health change is announced by
 * KingBrickHealthChangedMessage.
 */
using System.Linq;
using Welvalin.Bricks.Animations;
using Welvalin.Bricks.BrickSkills;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Bricks.King
{
    /// <summary>
    /// Update drives the steps, and each step ends through OnStepEnd, which every move behaviour
    /// and skill subscribes to in Init. _isStepRunning is the single flag that keeps a new step
    /// from starting.
    /// </summary>
    public class KingBrick : Brick
    {
        [SerializeField] private KingBrickConfig _config = new KingBrickConfig();
        [SerializeField] private KingMoveBehaviour _kingMoveBehaviour;
        [SerializeField] private KingJumpBehaviour _kingJumpBehaviour;
        [SerializeField] private SpownBonusesSkillBase _spownBonusesSkill;
        [SerializeField] private SuperHitSkill _superHitSkill;
        [SerializeField] private BricksRecoverySkill _bricksRecoverySkill;
        [SerializeField] private FogSkill _fogSkill;

        private KingState _currentState;
        /// <summary>
        /// Starts at -1 so the first NextStep, and the first one after a state change, lands on
        /// index 0.
        /// </summary>
        private int _stepIndex = -1;
        private bool _isStepRunning;
        /// <summary>
        /// Countdown for Idle and Wait steps only; other steps leave it at 0 and end when their
        /// behaviour raises OnEnd.
        /// </summary>
        private float _waitTime;
        /// <summary>
        /// Grows only in frames spent in the Game phase, unpaused and with health left, so pauses
        /// don't advance time triggers.
        /// </summary>
        private float _playTime;
        private int _bricksDestroyed;
        private bool _isInited;

        public KingBrickConfig Config => _config;
        public KingBrickAnimator KingBrickAnimator => (KingBrickAnimator) BrickAnimator;
        public KingMoveBehaviour KingMoveBehaviour => _kingMoveBehaviour;
        public KingJumpBehaviour KingJumpBehaviour => _kingJumpBehaviour;
        public FogSkill FogSkill => _fogSkill;

        public Vector3 LeftPosition
        {
            get => _kingMoveBehaviour.LeftPosition;
            set => _kingMoveBehaviour.LeftPosition = value;
        }

        public Vector3 RightPosition
        {
            get => _kingMoveBehaviour.RightPosition;
            set => _kingMoveBehaviour.RightPosition = value;
        }

        public override int Health
        {
            get => base.Health;
            protected set
            {
                var prevHealth = base.Health;
                base.Health = value;
                // Compares with what the base setter stored, so a set that leaves health unchanged
                // sends no message.
                if (prevHealth != base.Health)
                    MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new KingBrickHealthChangedMessage(base.Health));
            }
        }

        protected override BrickCategory Category => BrickCategory.King;

        protected override void OnEnable()
        {
            base.OnEnable();
            Level.OnBrickDestroyed += OnBrickDestroyed;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Level.OnBrickDestroyed -= OnBrickDestroyed;
        }

        private void Start()
        {
            Init();
        }

        private void Init()
        {
            // Guards against a second Init adding OnStepEnd to each behaviour's OnEnd again.
            if (_isInited)
                return;

            _isInited = true;
            _kingMoveBehaviour.Init(KingBrickAnimator);
            _kingMoveBehaviour.OnEnd += OnStepEnd;
            _kingJumpBehaviour.Init(this);
            _kingJumpBehaviour.OnEnd += OnStepEnd;

            foreach (SkillBase skill in new SkillBase[] {_spownBonusesSkill, _superHitSkill, _bricksRecoverySkill, _fogSkill})
            {
                // Unassigned skills are skipped; the others get this king and report completion
                // through OnStepEnd.
                if (skill == null)
                    continue;

                skill.Init(this);
                skill.OnEnd += OnStepEnd;
            }
        }

        /// <summary>
        /// The king's own destruction is not counted toward BricksDestroyedCount triggers.
        /// </summary>
        private void OnBrickDestroyed(Brick brick)
        {
            if (brick != this)
                _bricksDestroyed++;
        }

        private void Update()
        {
            // A dead king or any phase other than Game freezes the whole state machine, timers
            // included.
            if (Health <= 0 || Level.LevelPhase != LevelPhase.Game)
                return;

            // The mover's pause flag is copied from the level every frame, before the early return
            // for a paused level.
            _kingMoveBehaviour.IsPause = Level.Paused;
            if (Level.Paused)
                return;

            _playTime += Time.deltaTime;
            // States are checked before the step logic, so a newly accepted state's cycle can
            // start in this same frame when no step is running.
            CheckStates();

            if (_currentState == null || _currentState.KingBrickConfigData == null)
                return;

            if (_isStepRunning && _waitTime > 0)
            {
                _waitTime -= Time.deltaTime;
                // When the wait runs out the step ends, and NextStep below starts the following
                // step in the same frame.
                if (_waitTime <= 0)
                    OnStepEnd();
            }

            if (!_isStepRunning)
                NextStep();
        }

        private void CheckStates()
        {
            foreach (var state in _config.KingStates)
            {
                // Each state fires at most once. If several trigger in one frame, each plays its
                // action and the last one in the array becomes current.
                if (state.IsAccepted || !IsTriggered(state))
                    continue;

                state.IsAccepted = true;
                _currentState = state;
                // Only the index resets; a step still running from the old state finishes before
                // the new cycle begins.
                _stepIndex = -1;

                switch (state.Action)
                {
                    case ActionType.Laught:
                        BrickAnimator.SetAnimation(BrickAnimator.BrickAnimationType.BallLoose);
                        break;
                    case ActionType.Anger:
                        KingBrickAnimator.Anger();
                        break;
                }
            }
        }

        private bool IsTriggered(KingState state)
        {
            switch (state.KingTriggerType)
            {
                case KingTriggerType.HealthValue:
                    // With a ConditionValue of 50, the state triggers once the king has 50 health
                    // or less.
                    return Health <= state.ConditionValue;
                case KingTriggerType.BricksDestroyedCount:
                    return _bricksDestroyed >= state.ConditionValue;
                case KingTriggerType.TimeFromStartInSeconds:
                    return _playTime >= state.ConditionValue;
                default:
                    // Any other trigger type counts as met immediately.
                    return true;
            }
        }

        private void NextStep()
        {
            var data = _currentState.KingBrickConfigData;
            // With no states the flag stays false, so this check is repeated every frame without
            // effect.
            if (data.States.Length == 0)
                return;

            // With three states the index runs 0, 1, 2, 0 and so on.
            _stepIndex = (_stepIndex + 1) % data.States.Length;
            _isStepRunning = true;
            _waitTime = 0;
            // Speeds are taken from the current state's data at every step, so a state change
            // applies them from its next step.
            _kingMoveBehaviour.SpeedMin = data.SpeedMin;
            _kingMoveBehaviour.SpeedMax = data.SpeedMax;

            switch (data.States[_stepIndex])
            {
                case State.MoveLeft:
                    _kingMoveBehaviour.MoveToLeft();
                    break;
                case State.MoveCenter:
                    _kingMoveBehaviour.MoveToCenter();
                    break;
                case State.MoveRight:
                    _kingMoveBehaviour.MoveToRight();
                    break;
                case State.Jump:
                    // Steps that can't run (no jump positions, no last jump path, a negative
                    // recovery area, an unhandled state) clear the flag, so Update starts the next
                    // step on the following frame.
                    if (_kingJumpBehaviour.IsHaveJumpPositions())
                        _kingJumpBehaviour.Jump();
                    else
                        _isStepRunning = false;
                    break;
                case State.MoveBack:
                    // MoveBack retraces the last jump path in reverse order.
                    var path = _kingJumpBehaviour.LastPath;
                    if (path != null && path.Length > 0)
                        _kingMoveBehaviour.MoveBack(path.Reverse().ToArray());
                    else
                        _isStepRunning = false;
                    break;
                case State.AntibonusSkill:
                    _spownBonusesSkill.Activate();
                    break;
                case State.SupperHitSkill:
                    _superHitSkill.Activate();
                    break;
                case State.RecoveryBricksSkill:
                    _bricksRecoverySkill.NextAreaId = data.RecoveryAreaId;
                    if (data.RecoveryAreaId >= 0)
                        _bricksRecoverySkill.Activate();
                    else
                        _isStepRunning = false;
                    break;
                case State.FogSkill:
                    _fogSkill.NextAreaId = data.FogAreaId;
                    _fogSkill.Activate();
                    break;
                case State.Idle:
                case State.Wait:
                    // No behaviour ends these steps; Update's countdown calls OnStepEnd once
                    // WaitTime has elapsed.
                    _waitTime = data.WaitTime;
                    break;
                default:
                    _isStepRunning = false;
                    break;
            }
        }

        private void OnStepEnd()
        {
            _isStepRunning = false;
            _waitTime = 0;
        }

        public override void PlayDestroy()
        {
            // Marking a step as running keeps Update from starting another one while the
            // destruction plays.
            _isStepRunning = true;
            if (_kingMoveBehaviour.IsMove)
                _kingMoveBehaviour.IsMove = false;
            if (_bricksRecoverySkill != null)
                _bricksRecoverySkill.Break();

            base.PlayDestroy();
        }
    }
}
