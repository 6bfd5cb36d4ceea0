/*
 * Drives a brick's Animator and FMOD one-shot sounds. SetAnimation maps each BrickAnimationType to
 * animator triggers, the IsFreeze bool and sounds, and records the last state in
 * _currentAnimation. Update counts down a random period of up to one second. When it expires, a
 * frozen brick returns to default idle; otherwise, with the configured chance, a weighted idle
 * trigger fires after a random delay. Start subscribes to the level's ball-death event so that
 * living bricks may react, and OnDestroy unsubscribes.
 */
using System.Collections;
using System.Linq;
using FMODUnity;
using Welvalin.Level.Balls.Scripts;
using UnityEngine;

namespace Welvalin.Bricks.Animations
{
    [RequireComponent(typeof(Animator))]
    public class BrickAnimator : MonoBehaviour
    {
        /// <summary>
        /// Upper bound, in seconds, of the random interval between idle checks.
        /// </summary>
        private const float CheckPeriod = 1f;

        public static readonly int Appearance = Animator.StringToHash("Appearance");
        public static readonly int Idle = Animator.StringToHash("Idle");
        public static readonly int IsFreeze = Animator.StringToHash("IsFreeze");
        public static readonly int Action1 = Animator.StringToHash("Action1");
        public static readonly int Action2 = Animator.StringToHash("Action2");
        public static readonly int Action3 = Animator.StringToHash("Action3");
        public static readonly int Die = Animator.StringToHash("Die");
        public static readonly int DamagedUnderArmor = Animator.StringToHash("DamagedUnderArmor");
        public static readonly int Healing = Animator.StringToHash("Healing");

        /// <summary>
        /// Static, so one counter is shared by every brick animator.
        /// </summary>
        public static float BricksAppearanceSoundCounter = 0;

        [SerializeField, EventRef] protected string BrickEventKick;
        [SerializeField, EventRef] protected string BrickEventKickUnderArmor;

        [SerializeField, EventRef] protected string BrickAidle2 = "event:/Bricks/brick_aidle2"; 
        [SerializeField, EventRef] protected string BrickAidle3 = "event:/Bricks/brick_aidle3"; 
        [SerializeField, EventRef] protected string BrickAidle4 = "event:/Bricks/brick_aidle4"; 
        [SerializeField, EventRef] protected string BrickAction1Laugh = "event:/Bricks/brick_action1_laugh";
        [SerializeField, EventRef] protected string BrickAction2Panic = "event:/Bricks/brick_action2_panic"; 
        [SerializeField, EventRef] protected string BrickAppearance1 = "event:/Bricks/brick_appear";
        
        /// <summary>
        /// Probability from 0 to 1 that an idle check plays a weighted idle animation; it is
        /// compared against Random.value.
        /// </summary>
        [Range(0, 1), SerializeField]
        private float _animationChancePercent;

        [SerializeField] protected float _maxDeltaSeconds;

        /// <summary>
        /// Probability from 0 to 1 that a living brick reacts when the level reports a dead ball.
        /// </summary>
        [Range(0, 1), SerializeField]
        private float _ballLooseAnimationPercent;

        /// <summary>
        /// Idle triggers with integer weights; an entry's chance is its value divided by the sum of
        /// all values.
        /// </summary>
        [SerializeField] private Weight[] _weights;

        [SerializeField] private Brick _brick;

        private Animator _animator;

        private float _currentCheckPeriod;
        protected BrickAnimationType _currentAnimation;
        /// <summary>
        /// Handle of the pending delayed trigger; while it is set, further delayed requests are
        /// dropped.
        /// </summary>
        private Coroutine _coroutine;

        /// <summary>
        /// Both are resolved lazily: the animator from this object, and the brick from a parent
        /// when it is not assigned in the inspector.
        /// </summary>
        public Animator Animator => _animator ?? (_animator = GetComponent<Animator>());
        protected Brick Brick => _brick ?? (_brick = GetComponentInParent<Brick>());

        /// <summary>
        /// Starts a delayed trigger only when none is pending and the object is active, since Unity
        /// cannot start a coroutine on an inactive object; otherwise the request is ignored.
        /// </summary>
        public void PlayeWithDelay(int trigger, float delay)
        {
            if (_coroutine == null && gameObject.activeSelf)
            {
                _coroutine = StartCoroutine(PlayAnimation(trigger, delay));
            }
        }

        public virtual void SetAnimation(BrickAnimationType brickAnimationType)
        {
            switch (brickAnimationType)
            {
                case BrickAnimationType.DefaultIdle:
                    // The guard stops repeated requests from retriggering Idle; entering this
                    // state also clears the freeze flag.
                    if (_currentAnimation != BrickAnimationType.DefaultIdle)
                    {
                        _currentAnimation = BrickAnimationType.DefaultIdle;
                        Animator.SetBool(IsFreeze, false);
                        Animator.SetTrigger(Idle);
                    }

                    break;
                case BrickAnimationType.Idle:
                {
                    // Unlike the other cases, this one fires its trigger later through the delayed
                    // coroutine, and the trigger is dropped if one is already pending.
                    PlayIdleAnimationWithRandomDelay(SelectRandomIdleBrickAnimation(), _maxDeltaSeconds);

                    _currentAnimation = BrickAnimationType.Idle;
                    break;
                }
                case BrickAnimationType.BrickFreezed:
                {
                    Animator.SetBool(IsFreeze, true);
                    _currentAnimation = BrickAnimationType.BrickFreezed;
                    break;
                }
                case BrickAnimationType.BallLoose:
                {
                    Animator.SetTrigger(Action1);
                    _currentAnimation = BrickAnimationType.BallLoose;
                    RuntimeManager.PlayOneShot(BrickAction1Laugh);
                    break;
                }
                case BrickAnimationType.BrickDamaged:
                {
                    Animator.SetTrigger(Action3);
                    _currentAnimation = BrickAnimationType.BrickDamaged;
                    RuntimeManager.PlayOneShot(BrickEventKick);
                    break;
                }
                case BrickAnimationType.BrickDamagedUnderArmor:
                {
                    Animator.SetTrigger(DamagedUnderArmor);
                    _currentAnimation = BrickAnimationType.BrickDamagedUnderArmor;
                    RuntimeManager.PlayOneShot(BrickEventKickUnderArmor);
                    break;
                }
                case BrickAnimationType.Healing:
                {
                    Animator.SetTrigger(Healing);
                    _currentAnimation = BrickAnimationType.Healing;
                    break;
                }
                case BrickAnimationType.SpellBombing:
                {
                    // Only this trigger is guarded by isInitialized; the panic sound plays even
                    // when the trigger is skipped.
                    if (Animator.isInitialized)
                    {
                        Animator.SetTrigger(Action2);
                    }

                    _currentAnimation = BrickAnimationType.SpellBombing;
                    RuntimeManager.PlayOneShot(BrickAction2Panic);
                    break;
                }
                case BrickAnimationType.BrickAppearance:
                {
                    Animator.SetTrigger(Appearance);
                    _currentAnimation = BrickAnimationType.BrickAppearance;
                    // Post-increment: starting from the initial 0, the first appearing brick sends
                    // 0, the next sends 1, and so on.
                    RuntimeManager.PlayOneShot(BrickAppearance1, "quantity", BricksAppearanceSoundCounter++);
                    break;
                }
                case BrickAnimationType.Die:
                {
                    // Die sets only the trigger and leaves _currentAnimation unchanged.
                    Animator.SetTrigger(Die);
                    break;
                }
                default:
                    // Unlisted enum values only log an error; no animator state changes.
                    Debug.LogError("Bad brick animation type: " + brickAnimationType);
                    break;
            }
        }

        public void ResetAnimationState()
        {
            SetAnimation(BrickAnimationType.Idle);
        }

        public void PlayAppearanceAnimation()
        {
            SetAnimation(BrickAnimationType.BrickAppearance);
        }

        protected virtual void BallDied(Ball ball)
        {
            // Random.value lies in 0..1, so a setting of 0.3 reacts to roughly 30% of ball deaths;
            // dead bricks never react.
            if (Random.value <= _ballLooseAnimationPercent && Brick.Health > 0)
            {
                SetAnimation(BrickAnimationType.BallLoose);
            }
        }

        private void Start()
        {
            // A random start phase keeps bricks spawned together from running their idle checks on
            // the same frame.
            _currentCheckPeriod = Random.Range(0, CheckPeriod);
            // Subscribed in Start, so Brick.Level must already be set when Start runs.
            Brick.Level.OnBallDied += BallDied;
        }

        private void OnDisable()
        {
            // Deactivation stops this object's coroutines, so the pending handle is cleared to let
            // later delayed triggers start.
            _coroutine = null;
        }

        private void OnDestroy()
        {
            if (Brick != null && Brick.Level != null)
            {
                Brick.Level.OnBallDied -= BallDied;
            }
        }

        protected virtual void Update()
        {
            // Paused or dead bricks hold the countdown where it is.
            if (Brick.Paused || Brick.Health <= 0)
            {
                return;
            }

            if (_currentCheckPeriod > 0)
            {
                _currentCheckPeriod -= Time.deltaTime;
            }
            else
            {
                _currentCheckPeriod = Random.Range(0, CheckPeriod);

                // A frozen brick thaws to DefaultIdle on the next expiry instead of rolling for an
                // idle animation.
                if (_currentAnimation == BrickAnimationType.BrickFreezed)
                {
                    SetAnimation(BrickAnimationType.DefaultIdle);
                    return;
                }

                if (Random.value <= _animationChancePercent)
                {
                    SetAnimation(BrickAnimationType.Idle);
                }
            }
        }

        private int GetTotalIdleWeights()
        {
            return _weights.Sum(weight => weight.Value);
        }

        private void PlayIdleAnimationWithRandomDelay(int trigger, float maxDelay)
        {
            var delay = Random.Range(0, maxDelay);
            PlayeWithDelay(trigger, delay);
        }

        private IEnumerator PlayAnimation(int trigger, float delay)
        {
            yield return new WaitForSeconds(delay);
            Animator.SetTrigger(trigger);
            _coroutine = null;
        }

        private int SelectRandomIdleBrickAnimation()
        {
            int totalWeights = GetTotalIdleWeights();
            // Integer Random.Range excludes its max, giving 0..total-1. With weights 3 and 1
            // (total 4), draws 0 to 2 pick the first trigger and 3 picks the second.
            var randomWeight = Random.Range(0, totalWeights);
            var currentWeight = 0;

            foreach (var weight in _weights)
            {
                currentWeight += weight.Value;
                if (currentWeight > randomWeight)
                {
                    return Animator.StringToHash(weight.TriggerName);
                }
            }

            // Reached when all weights are 0: the range collapses to 0 and no running sum exceeds
            // it, so the first entry is used.
            return Animator.StringToHash(_weights[0].TriggerName);
        }

        public enum BrickAnimationType
        {
            DefaultIdle,
            Idle,
            BallLoose,
            SpellBombing,
            BrickDamaged,
            BrickFreezed,
            BrickAppearance,
            Die,
            BrickDamagedUnderArmor,
            Healing
        }

        [System.Serializable]
        private struct Weight
        {
            public string TriggerName;
            public int Value;
        }
    }
}
