/*
 * Drives one moving ball on the level's physics plane. Awake finds the Level and creates the start
 * sound instance, and Start, which Spawn also calls, resets every multiplier. Nearly every setter
 * then calls RecalculateVelocity, RecalculateRadius or RecalculateDamage to rebuild speed, scale
 * and damage from the base values. FixedUpdate re-applies the speed on each physics step, so speed
 * also grows with LifeTime and is divided inside an active slow-time zone. OnCollisionExit flags
 * bounces off wall-like surfaces, and LateUpdate uses that flag to bend shallow, repeating bounce
 * paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welvalin.Arkanoid;
using Welvalin.Balls.Enums;
using Welvalin.BuffsDebuffs.Bonuses;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Bricks;
using Welvalin.Bricks.LevelObjects;
using Welvalin.Enums;
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Audio = FMODUnity.RuntimeManager;

namespace Welvalin.Level.Balls.Scripts
{
    /// <summary>
    /// Базовый класс шаров
    /// </summary>
    public abstract class Ball : BaseSceneObject
    {
        #region GameMechanicFields

        /// <summary>
        /// Extra speed that non-additional balls get from Start until a contact with a brick,
        /// shield, protective wall or level object sets the rate to 0.
        /// </summary>
        [SerializeField]
        protected float SpeedStartupRate;
        [SerializeField]
        protected float BaseSpeed;
        [SerializeField]
        protected float BaseRadius;
        [SerializeField]
        protected int BaseDamage;
        /// <summary>
        /// Raised by Die when Update finds the ball outside the field, before the close animation
        /// plays.
        /// </summary>
        public QAction<Ball> OnDied = new QAction<Ball>();
        public QAction<GameObject> OnCollision = new QAction<GameObject>();
        /// <summary>
        /// Raised with the new rate only when the startup rate changes by more than 0.01.
        /// </summary>
        public QAction<float> OnSpeedStartupRateChange = new QAction<float>();
        [SerializeField]
        protected ParticleSystem BonusActivateFlash;
        [SerializeField]
        protected GameObject BonusSpeedUp;
        [SerializeField]
        protected GameObject BonusSlowDown;
        [SerializeField]
        private Animation _animation;
        [SerializeField]
        private GameObject _visualEffectElement;
        [SerializeField]
        private GameObject[] _shadow;
        /// <summary>
        /// Seconds of LifeTime per step of extra speed; see AdditionalSpeed.
        /// </summary>
        [SerializeField]
        [Range(0, 100)]
        private float _additionalSpeedPeriod = 1.5f;
        /// <summary>
        /// Percent of BaseSpeed added per period, so the default 1.1 adds 1.1 percent, not 110
        /// percent.
        /// </summary>
        [SerializeField]
        private float _additionalSpeedPercent = 1.1f;
        /// <summary>
        /// Caps only the time-based extra speed; the Speed setter clamps the total to 0..100
        /// separately.
        /// </summary>
        [SerializeField]
        private float _maxSpeed = 50;
        [SerializeField]
        private Collider _collider;
        [SerializeField]
        private Transform _modelTransform;

        /// <summary>
        /// Clip names looked up in _animation; UpdateAnimation plays Close as the Idle clip.
        /// </summary>
        private const string RotateTrigger = "rotation";
        private const string SelectTrigger = "drop";
        private const string CloseTrigger = "Close";
        public const string MoveTrigger = "Idle";

        protected const string BallBounce = "event:/Balls/ball_bounce";
        protected const string BallBouncePaddle = "event:/Balls/ball_bounce_paddle";
        protected const string BallBounceBrick = "event:/Balls/hit_brick";
        protected const string BallBounceWall = "event:/Balls/ball_bounce_wall";
        protected const string BallBounceFence = "event:/Balls/ball_bounce_fence";
        private const string BallToStart = "event:/Balls/ball_to_start";

        private const string BallSlowtimeHit = "event:/Balls/ball_slowtime_hit";

        /// <summary>
        /// Width in degrees of the band around same-direction and straight-back bounces that
        /// LateUpdate treats as a repeating path.
        /// </summary>
        private const float AngleToStartCorrection = 25f;
        /// <summary>
        /// Count of flagged bounces that must be reached before LateUpdate starts bending the
        /// direction.
        /// </summary>
        private const int HitsCountToStartCorrection = 2;

        /// <summary>
        /// Start-sound instance created in Awake, driven through its OnStart and OnCancel
        /// parameters by UpdateAnimation, stopped in OnDisable and released in OnDestroy.
        /// </summary>
        private FMOD.Studio.EventInstance _musicEv;

        /// <summary>
        /// Множество активных усиления/ослабления эффекта
        /// </summary>
        private readonly Dictionary<BonusMode, bool> _activeBonuses = new Dictionary<BonusMode, bool>
        {
            {BonusMode.BigBall, false},
            {BonusMode.SlowBall, false},
            {BonusMode.SmallBall, false},
            {BonusMode.QuickBall, false},
            {BonusMode.SlickPaddle, false},
            {BonusMode.StickyPaddle, false},
            {BonusMode.ShootingPaddle, false},
            {BonusMode.ExtraBalls, false}
        };

        /// <summary>
        /// Velocity saved by Pause while the ball is moving and put back by Unpause.
        /// </summary>
        private Vector3 _beforePauseVelocity;
        /// <summary>
        /// Whether the ball was already kinematic before the first Pause; if so, Unpause leaves it
        /// asleep.
        /// </summary>
        private bool _beforePauseSleeping;
        /// <summary>
        /// Set while the ball is inside an active slow-time zone, so the hit sound plays once per
        /// entry and not on every physics step.
        /// </summary>
        private bool _isEnterSlowTimeArea;
        private Vector3[] _collisionBuffer;
        private Transform _transform;
        private string _lastTrigger;
        private Rigidbody _rigidbody;
        private float _speed;
        private float _speedPaddleSummand;
        /// <summary>
        /// All multipliers start at the neutral value 1, and Start resets them to 1.
        /// </summary>
        private float _speedBuffMultiplier = 1f;
        private float _speedBrickMultiplier = 1f;
        private float _speedSkillMultiplier = 1f;
        private float _radius;
        private float _radiusBuffMultiplier = 1f;
        private int _damage;
        private float _damageBuffMultiplier = 1f;
        private float _damageSkillMultiplier = 1f;
        private float _currentSpeedStartupRate;
        private Arkanoid.FingerPaddle.FingerPaddleController _fingerPaddleController;

        /// <summary>
        /// Returns the live dictionary, so callers can read and change the bonus flags directly.
        /// </summary>
        public Dictionary<BonusMode, bool> ActiveBonuses
        {
            get { return _activeBonuses; }
        }

        public bool IsAdditionalBall { get; set; }

        public Collider Collider
        {
            get { return _collider; }
        }

        public GameObject WallHited { get; set; }

        /// <summary>
        /// Grows in whole steps. BaseSpeed 10, percent 1.1 and period 1.5 give 0.11 per step, so at
        /// a LifeTime of 4 s two steps have passed and 0.22 is added, never more than _maxSpeed.
        /// </summary>
        private float AdditionalSpeed // Additional speed per time
        {
            get
            {
                // скорость которая выдаётся шару за 1 период _additionalSpeedPeriod, в Percent от базовой скорости BaseSpeed
                var additionalSpeedPerPeriod = BaseSpeed * (_additionalSpeedPercent / 100);
                // число периодов которые прошли
                var countPeriods = Mathf.FloorToInt(LifeTime / _additionalSpeedPeriod);
                // на сколько скорость шара была увеличена
                var aditionalSpeed = Mathf.Clamp((countPeriods * additionalSpeedPerPeriod), 0, _maxSpeed);
                return aditionalSpeed;
            }
        }

        /// <summary>
        /// Seconds spent in the Game phase while unpaused; Die sets it back to 0.
        /// </summary>
        private float LifeTime { get; set; }

        /// <summary>
        /// Restarts the flash particles from a cleared state; every ActivateBonus overload ends
        /// with this call.
        /// </summary>
        public void ActivateCatchBonusEffetct()
        {
            BonusActivateFlash.gameObject.SetActive(true);
            BonusActivateFlash.Clear();
            BonusActivateFlash.Play();
        }

        private GameObject BonusSpeedUpEffect
        {
            get { return BonusSpeedUp; }
        }

        private GameObject BonusSlowDownEffect
        {
            get { return BonusSlowDown; }
        }

        /// <summary>
        /// Rigidbody для ускорения получения необходимых данных
        /// </summary>
        private Rigidbody Rigidbody
        {
            // Looked up on first use and cached; Unity's bool conversion also fetches it again if
            // the cached component was destroyed.
            get { return _rigidbody ? _rigidbody : _rigidbody = GetComponent<Rigidbody>(); }
        }

        /// <summary>
        /// Reads whether this component is active and enabled, but writing sets the active state of
        /// the whole GameObject.
        /// </summary>
        public bool Used
        {
            get { return isActiveAndEnabled; }
            set { gameObject.SetActive(value); }
        }
        public Vector3 Position
        {
            get { return Rigidbody.transform.position; }
            set { Rigidbody.transform.position = value; }
        }
        protected float Speed
        {
            get { return _speed; }
            private set
            {
                // Clamps to 0..100, so no result of RecalculateVelocity can exceed 100.
                value = Mathf.Clamp(value, 0, 100);
                _speed = value < 0 ? 0 : value;
            }
        }
        /// <summary>
        /// Each speed setter here turns negative values into 0 and calls RecalculateVelocity at
        /// once, so the rigidbody picks up the change immediately.
        /// </summary>
        private float SpeedPaddleSummand
        {
            get { return _speedPaddleSummand; }
            set
            {
                _speedPaddleSummand = value < 0 ? 0 : value;
                RecalculateVelocity();
            }
        }
        public float CurrentSpeedStartupRate
        {
            get { return _currentSpeedStartupRate; }
            private set
            {
                var temp = _currentSpeedStartupRate;
                _currentSpeedStartupRate = value < 0 ? 0 : value;
                // Changes of 0.01 or less are stored, but they neither raise the event nor
                // recalculate the velocity.
                if (Math.Abs(temp - CurrentSpeedStartupRate) > 0.01f)
                {
                    OnSpeedStartupRateChange.Invoke(CurrentSpeedStartupRate);
                    RecalculateVelocity();
                }
            }
        }
        private float SpeedBuffMultiplier
        {
            get { return _speedBuffMultiplier; }
            set
            {
                _speedBuffMultiplier = value < 0 ? 0 : value;
                RecalculateVelocity();
            }
        }
        private float SpeedBrickMultiplier
        {
            get { return _speedBrickMultiplier; }
            set
            {
                _speedBrickMultiplier = value < 0 ? 0 : value;
                RecalculateVelocity();
            }
        }
        private float SpeedSkillMultiplier
        {
            get { return _speedSkillMultiplier; }
            set
            {
                _speedSkillMultiplier = value < 0 ? 0 : value;
                RecalculateVelocity();
            }
        }

        /// <summary>
        /// Reads the raw rigidbody velocity. Assigning sets it, and then RecalculateVelocity keeps
        /// only its direction and rescales it to Speed.
        /// </summary>
        public Vector3 Direction
        {
            get { return Rigidbody.velocity; }
            set
            {
                Velocity = value;
                RecalculateVelocity();
            }
        }
        public Vector3 Velocity
        {
            private get { return Rigidbody.velocity; }
            set { Rigidbody.velocity = value; }
        }

        /// <summary>
        /// Velocity sampled at the start of each FixedUpdate, before the speed is re-applied.
        /// </summary>
        public Vector3 OldVelocity { get; private set; }

        public float Radius
        {
            get { return _radius; }
            // Stores a non-negative radius and scales the transform to the diameter; for example,
            // radius 0.5 gives scale 1 on every axis.
            private set
            {
                _radius = value <= 0 ? 0 : value;
                float newDiameter = _radius * 2;
                Transform.localScale = new Vector3(newDiameter, newDiameter, newDiameter);
            }
        }
        private float RadiusBuffMultiplier
        {
            get { return _radiusBuffMultiplier; }
            // Negative values fall back to 1 here and in both damage multipliers, whereas the
            // speed multipliers turn negatives into 0.
            set
            {
                _radiusBuffMultiplier = value < 0 ? 1 : value;
                RecalculateRadius();
            }
        }

        public int Damage
        {
            get { return _damage; }
            private set { _damage = value < 0 ? 0 : value; }
        }
        private float DamageBuffMultiplier
        {
            get { return _damageBuffMultiplier; }
            set
            {
                _damageBuffMultiplier = value < 0 ? 1 : value;
                RecalculateDamage();
            }
        }
        protected float DamageSkillMultiplier
        {
            get { return _damageSkillMultiplier; }
            set
            {
                _damageSkillMultiplier = value < 0 ? 1 : value;
                RecalculateDamage();
            }
        }

        #endregion

        public abstract BallCategory Category { get; }
        
        /// <summary>
        /// Перемещение шара
        /// </summary>
        public bool Sleeping
        {
            // Sleeping means kinematic, so while it is true the physics engine stops moving the
            // ball.
            get { return Rigidbody.isKinematic; }
            set
            {
                if (value == Sleeping) return;
                if (value)
                {
                    // The velocity is read before Sleep and written back after the switch, so the
                    // rigidbody keeps reporting it while kinematic.
                    var velocity = Rigidbody.velocity;
                    Rigidbody.Sleep();
                    Rigidbody.isKinematic = true;
                    Rigidbody.velocity = velocity;
                }
                else
                {
                    Rigidbody.isKinematic = false; // should be before WakeUp()
                    Rigidbody.WakeUp();
                    // Rebuilds the velocity from the current direction and all multipliers instead
                    // of relying on whatever value was kept while asleep.
                    RecalculateVelocity();
                }
            }
        }

        public bool IsVisualEffectEnable
        {
            set
            {
                if (_visualEffectElement != null)
                    _visualEffectElement.SetActive(value);
            }
        }

        protected Arkanoid.Level CurrentLevel { get; private set; }

        #region Pause

        public override void Pause()
        {
            // Captured only on the first Pause, so a repeated Pause cannot record the ball as
            // already sleeping.
            if (!Paused)
                _beforePauseSleeping = Sleeping;
            base.Pause();
            if (!Sleeping)
            {
                // Stored only while the ball is moving; a sleeping ball keeps the value saved by
                // an earlier Pause.
                _beforePauseVelocity = Velocity;
            }
            Sleeping = true;
        }
        public override void Unpause()
        {
            base.Unpause();
            if (!_beforePauseSleeping)
            {
                Velocity = _beforePauseVelocity;
                Sleeping = false;
            }
        }

        #endregion
        /// <summary>
        /// Runs Start first, which resets the multipliers, startup rate and bounce correction, and
        /// then wakes the ball, so a previously active ball loses all its bonuses.
        /// </summary>
        public void Spawn(Vector3 position, Vector3 direction)
        {
            Start();

            Sleeping = false;
            Position = position;
            Direction = direction;
            // Scales the ball to its base radius times the buff and sets its y position equal to
            // the radius.
            RecalculateRadius();
        }

        /// <summary>
        /// Unlike Spawn, this skips Start, so bonuses and the startup rate carry over.
        /// </summary>
        public void Unstick(Vector3 position, Vector3 direction)
        {
            Direction = Vector3.forward;

            Sleeping = false;
            Position = position;
            Direction = direction;
        }


        /// <summary>
        /// Удаление шара с уровня
        /// </summary>
        private void Die()
        {
            // Resetting LifeTime also drops the time-based extra speed back to 0.
            LifeTime = 0;

            OnDied.Invoke(this);
            UpdateAnimation(CloseTrigger);
        }

        /// <summary>
        /// Plays the clip named by the trigger and hides the shadows during the drop clip. It also
        /// drives the start sound: a new rotation trigger starts it, a new Idle sets OnStart to 1,
        /// and Close sets OnCancel to 1.
        /// </summary>
        public void UpdateAnimation(string triggerName)
        {
            var lastTriggerName = triggerName;

            triggerName = triggerName == CloseTrigger ? MoveTrigger : triggerName;

            foreach (var shadow in _shadow)
            {
                shadow.SetActive(triggerName != SelectTrigger);
            }
            
            // The drop clip hides the shadows, and Run turns them back on once the clip's length
            // has passed.
            if (triggerName == SelectTrigger)
                StartCoroutine(Run(_animation.GetClip(triggerName).length));

            // Leaving the drop clip for another animated trigger cross-fades, while Close and Idle
            // switch the clip at once.
            if (_animation.clip != null && _animation.clip.name == SelectTrigger
                && triggerName != CloseTrigger && triggerName != MoveTrigger)
            {
                _animation.CrossFade(_animation.GetClip(triggerName).name);
            }
            else
            {
                _animation.clip = _animation.GetClip(triggerName);
                _animation.Play();
            }

            // This compares the unmapped name, but _lastTrigger holds the mapped one. So after
            // Close, a following Idle call finds _lastTrigger already Idle and skips the Idle
            // branch.
            if (_lastTrigger != lastTriggerName && lastTriggerName == RotateTrigger)
            {
                _musicEv.start();
                _musicEv.setParameterValue("OnStart", 0);
                _musicEv.setParameterValue("OnCancel", 0);
            }
            else if (_lastTrigger != lastTriggerName && lastTriggerName == MoveTrigger)
            {
                // Returning to Idle or Close resets the model's local height to 0 and its scale to
                // a fixed value.
                _animation.transform.localPosition = new Vector3(_animation.transform.localPosition.x, 0,
                    _animation.transform.localPosition.z);
                _animation.transform.localScale = new Vector3(0.5168275f, 0.5168275f, 0.5168275f);

                _musicEv.setParameterValue("OnStart", 1f);
                _musicEv.setParameterValue("OnCancel", 0f);
            }
            else if (lastTriggerName == CloseTrigger)
            {
                _animation.transform.localPosition = new Vector3(_animation.transform.localPosition.x, 0,
                    _animation.transform.localPosition.z);
                _animation.transform.localScale = new Vector3(0.5168275f, 0.5168275f, 0.5168275f);

                _musicEv.setParameterValue("OnStart", 0);
                _musicEv.setParameterValue("OnCancel", 1);
            }

            _lastTrigger = triggerName;
        }

        private IEnumerator Run(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            foreach (var shadow in _shadow)
            {
                shadow.SetActive(true);
            }
        }

        /// <summary>
        /// Spawns a simple clash effect at the ball's position; subclasses override this to pick
        /// another category.
        /// </summary>
        protected virtual void ClashBrick()
        {
            CurrentLevel.PrefabFactory.InstantiateClashBall(BallCategory.Simple, Position);
        }

        protected virtual void ClashWall()
        {
            CurrentLevel.PrefabFactory.InstantiateClashBall(BallCategory.Simple, Position);
        }

        private Transform Transform
        {
            get { return _transform ? _transform : _transform = gameObject.transform; }
        }

        #region Bonuses

        /// <summary>
        /// Clears only the size and speed flags and buff multipliers. The paddle and extra-ball
        /// entries keep their state, and the skill multipliers are left unchanged.
        /// </summary>
        public void DisableAllBonuses()
        {
            ActiveBonuses[BonusMode.SmallBall] = false;
            ActiveBonuses[BonusMode.BigBall] = false;
            ActiveBonuses[BonusMode.QuickBall] = false;
            ActiveBonuses[BonusMode.SlowBall] = false;

            RadiusBuffMultiplier = 1;
            DamageBuffMultiplier = 1;
            SpeedBuffMultiplier = 1;
            BonusSpeedUpEffect.SetActive(false);
            BonusSlowDownEffect.SetActive(false);
        }

        /// <summary>
        /// Opposite bonuses cancel each other: catching Big while Small is active returns size and
        /// damage to neutral instead of making the ball big.
        /// </summary>
        public void ActivateBonus(BigBallBuff bonus)
        {
            if (ActiveBonuses[BonusMode.SmallBall])
            {
                ActiveBonuses[BonusMode.SmallBall] = false;
                RadiusBuffMultiplier = 1;
                DamageBuffMultiplier = 1;
            }
            else
            {
                // A second Big while the ball is already big only re-applies the same multipliers,
                // so nothing stacks.
                ActiveBonuses[BonusMode.BigBall] = true;
                RadiusBuffMultiplier = bonus.radiusMultiplier;
                DamageBuffMultiplier = bonus.damageMultiplier;
            }
            ActivateCatchBonusEffetct();
        }

        public void ActivateBonus(SmallBallDebuff bonus)
        {
            if (ActiveBonuses[BonusMode.BigBall])
            {
                ActiveBonuses[BonusMode.BigBall] = false;
                RadiusBuffMultiplier = 1;
                DamageBuffMultiplier = 1;
            }
            else
            {
                ActiveBonuses[BonusMode.SmallBall] = true;
                RadiusBuffMultiplier = bonus.radiusMultiplier;
                DamageBuffMultiplier = bonus.damageMultiplier;
            }
            ActivateCatchBonusEffetct();
        }

        /// <summary>
        /// The quick and slow speed bonuses cancel each other in the same way and switch the
        /// matching speed effect object on or off.
        /// </summary>
        public void ActivateBonus(QuickBallDebuff bonus)
        {
            if (ActiveBonuses[BonusMode.SlowBall])
            {
                ActiveBonuses[BonusMode.SlowBall] = false;
                SpeedBuffMultiplier = 1;
                BonusSlowDownEffect.SetActive(false);
            }
            else
            {
                ActiveBonuses[BonusMode.QuickBall] = true;
                SpeedBuffMultiplier = bonus.speedMultiplier;
                BonusSpeedUpEffect.SetActive(true);
            }
            ActivateCatchBonusEffetct();        }

        public void ActivateBonus(SlowBallBuff bonus)
        {
            if (ActiveBonuses[BonusMode.QuickBall])
            {
                ActiveBonuses[BonusMode.QuickBall] = false;
                SpeedBuffMultiplier = 1;
                BonusSpeedUpEffect.SetActive(false);
            }
            else
            {
                ActiveBonuses[BonusMode.SlowBall] = true;
                BonusSlowDownEffect.SetActive(true);
                SpeedBuffMultiplier = bonus.speedMultiplier;
            }
            ActivateCatchBonusEffetct();
        }

        #endregion

        #region LifeCycle

        protected void Awake()
        {
            // Must run before any setter is used, because RecalculateVelocity reads the slow-time
            // spell through CurrentLevel.
            CurrentLevel = FindObjectOfType<Arkanoid.Level>();
            Rigidbody.velocity = Vector3.forward;
            Direction = Vector3.forward;
            LifeTime = 0;
            _musicEv = Audio.CreateInstance(BallToStart);
        }

        protected virtual void Start()
        {
            // Each assignment below goes through its setter, so velocity, radius and damage are
            // recalculated right away.
            SpeedPaddleSummand = 0;

            SpeedBuffMultiplier = 1;
            SpeedBrickMultiplier = 1;
            SpeedSkillMultiplier = 1;

            RadiusBuffMultiplier = 1;

            DamageBuffMultiplier = 1;
            DamageSkillMultiplier = 1;

            WallHited = null;
            
            _modelTransform.eulerAngles = new Vector3(0, 90, 0);
            // Freezing Y keeps the ball moving only on the horizontal plane.
            Rigidbody.constraints = RigidbodyConstraints.FreezePositionY;
            
            // Additional balls start without the startup speed.
            CurrentSpeedStartupRate = !(IsAdditionalBall) ? SpeedStartupRate : 0;

            // Clears the bounce-loop state that OnCollisionExit and LateUpdate share.
            _collisionHappened = false;
            _prevHitPosition = Vector2.zero;
            _range = 0;
            _currentHitsCount = 0;
        }

        private void Update()
        {
            // Outside the Game phase or while paused, LifeTime does not grow and the field check
            // is skipped.
            if (Paused || CurrentLevel.LevelPhase != LevelPhase.Game) return;

            LifeTime += Time.deltaTime;

            // Checked on every frame, so Die runs on each frame that the enabled ball stays
            // outside the field.
            if (!CurrentLevel.IsObjectInField(Transform.position))
                Die();
        }

        private void FixedUpdate()
        {
            if (Paused || CurrentLevel.LevelPhase != LevelPhase.Game) return;

            OldVelocity = Rigidbody.velocity;
            // Re-applied on every physics step because AdditionalSpeed and slow-time zones change
            // the speed without any setter being called.
            RecalculateVelocity();

            var eulerAngles = _modelTransform.eulerAngles;
            eulerAngles.x = 0;
            // Atan2 gives the heading in radians, and the negated radians-to-degrees factor turns
            // it into a yaw angle.
            eulerAngles.y = Mathf.Atan2(Direction.z, Direction.x) * -57.29578f;
            // Rolls the model by 50 degrees per second for each unit of speed.
            eulerAngles.z = eulerAngles.z - Speed * Time.deltaTime * 50;
            
            _modelTransform.eulerAngles = eulerAngles;
        }

        /// <summary>
        /// Set by OnCollisionExit for wall-like surfaces and consumed by the next LateUpdate.
        /// </summary>
        private bool _collisionHappened;
        /// <summary>
        /// Strength of the correction; it grows with each corrected bounce until
        /// ResetHitsCorrection runs.
        /// </summary>
        private float _range;
        private Vector3 _prevHitVelocity = Vector3.zero;
        private Vector3 _prevHitPosition = Vector3.zero;
        private int _currentHitsCount;

        /// <summary>
        /// Выполняется для всех коллайдеров вплоть до угла
        /// </summary>
        private void LateUpdate()
        {

            // After a flagged bounce, compares the new direction with the direction after the
            // previous bounce. From the second counted hit on, a heading within 25 degrees of
            // parallel or reversed gets _range added sideways.
            if (_collisionHappened)
            {
                // Vector3.Angle returns 0..180, so hitCurrentAngle is 180 for the same direction
                // and 0 for a straight reversal; both ends fall inside the band.
                var hitCurrentAngle = 180 - Vector3.Angle(_prevHitVelocity.normalized, Direction.normalized);

                // если угол хитов слишком маленький
                if (Mathf.Abs(180 - hitCurrentAngle) < AngleToStartCorrection || Mathf.Abs(hitCurrentAngle) < AngleToStartCorrection)
                {
                    // The hit count is raised in OnCollisionExit before this runs, so the first
                    // counted hit only records the reference and correction starts at the second.
                    if (_currentHitsCount < HitsCountToStartCorrection)
                    {
                        _collisionHappened = false;
                        _prevHitVelocity = Direction;
                        _prevHitPosition = Transform.position;
                        return;
                    }
                    var distance = Vector3.Distance(_prevHitPosition, Transform.position);

                    // расстояние между хитами и из него вычисляется множитель ослабления поправки (коректировки угла)
                    _range += distance < 33 ? 4 : 9;
                    _range += distance < 2 ? 2 : 0;
                    _range += distance > 60 ? -7 : 0;

                    // When the ball travels mainly along x, the push goes along z, and otherwise
                    // along x; in both cases it points away from the previous hit position.
                    var closestDirection = ClosestDirection(Direction);

                    if (closestDirection == Vector3.right || closestDirection == Vector3.left)
                    {
                        // The sum only bends the heading, because the Direction setter rescales
                        // the velocity back to Speed.
                        Direction = Direction + new Vector3(0, 0, _prevHitPosition.z < Transform.position.z ? _range : -_range);
                    }
                    else
                    {
                        Direction = Direction + new Vector3(_prevHitPosition.x < Transform.position.x ? _range : -_range, 0, 0);
                    }

                    // если угол после поправки всё ещё слишком мал, то сбрасываем параметры поправки, чтобы в следующий раз поправка была заново расчитана
                    var hitNewAngle = 180 - Vector3.Angle(_prevHitVelocity.normalized, Direction.normalized);
                    // Resets once the bent path is outside the band on both sides. Otherwise
                    // _range and the hit count carry over, so the next correction pushes harder.
                    if (Mathf.Abs(180 - hitNewAngle) > AngleToStartCorrection && Mathf.Abs(hitNewAngle) > AngleToStartCorrection)
                    {
                        ResetHitsCorrection();
                    }
                }
                else ResetHitsCorrection();
                // Every bounce processed here becomes the reference for the next comparison.
                _collisionHappened = false;
                _prevHitVelocity = Direction;
                _prevHitPosition = Transform.position;
            }
        }

        private void ResetHitsCorrection()
        {
            _currentHitsCount = 0;
            _range = 0;
        }

        /// <summary>
        /// Returns the axis with the largest dot product. Ties keep the earlier entry in the order
        /// right, forward, left, back, and a zero vector gives right.
        /// </summary>
        private Vector3 ClosestDirection(Vector3 v)
        {
            float maxDot = float.NegativeInfinity;
            Vector3 ret = Vector3.zero;
            foreach (var direction in _directions)
            {
                float dot = Vector3.Dot(v, direction);

                if (dot > maxDot)
                {
                    ret = direction;
                    maxDot = dot;
                }
            }

            return ret;
        }

        readonly Vector3[] _directions = new Vector3[] { Vector3.right, Vector3.forward, Vector3.left, Vector3.back };

        /// <summary>
        /// Paddle hits are counted and the startup speed is cleared even while the ball sleeps;
        /// only the event and the clash effect need a moving ball.
        /// </summary>
        protected virtual void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.CompareTag("Paddle"))
            {
                CurrentLevel.LevelStatistic.OnBallHitsPaddle();
            }

            if (collision.gameObject.CompareTag("Brick") 
                || collision.gameObject.CompareTag("ShieldBrickShield")
                || collision.gameObject.CompareTag("ProtectiveWall")
                || LevelObject.IsLevelObject(collision.gameObject))
            {
                CurrentSpeedStartupRate = 0;
            }
            if (Sleeping)
                return;

            OnCollision.Invoke(collision.gameObject);

            // Brick and level-object hits use ClashBrick, Wall and ProtectiveWall both use
            // ClashWall, and other tags get no clash effect.
            if (collision.gameObject.CompareTag("Brick") ||
                LevelObject.IsLevelObject(collision.gameObject))
                ClashBrick();
            else if (collision.gameObject.CompareTag("Wall"))
                ClashWall();
            else if (collision.gameObject.CompareTag("ProtectiveWall"))
                ClashWall();
        }

        private void OnCollisionExit(Collision collision)
        {
            if (collision.gameObject.CompareTag("Brick") ||
                collision.gameObject.CompareTag("ShieldBrickShield") ||
                collision.gameObject.CompareTag("ProtectiveWall") ||
                LevelObject.IsLevelObject(collision.gameObject))
            {
                CurrentSpeedStartupRate = 0;
            }

            var currentObject = collision.gameObject;

            // Wall-like surfaces, including children of a KingBrick, count toward the bounce-loop
            // check. Any other contact, such as the paddle or a plain brick, clears the tracking.
            if (currentObject.CompareTag("Wall") ||
                currentObject.CompareTag("ProtectiveWall") ||
                currentObject.CompareTag("ShieldBrickShield") ||
                LevelObject.IsLevelObject(currentObject) ||
                (currentObject.transform.parent != null && currentObject.transform.parent.CompareTag("KingBrick")))
            {
                _collisionHappened = true;
                _currentHitsCount++;
            }
            else
            {
                _collisionHappened = false;
                _prevHitVelocity = Vector3.zero;
                _prevHitPosition = Vector3.zero;
                _currentHitsCount = 0;
            }
        }

        #endregion

        private void OnDisable()
        {
            _musicEv.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }

        private void OnDestroy()
        {
            _musicEv.release();
        }

        private void RecalculateVelocity()
        {
             
            // For example, base 10, paddle 2, startup 3 and a buff of 1.5 with the other
            // multipliers at 1 give (10 + 2 + 3) × 1.5 = 22.5, plus an extra 0.22 for 22.72.
            Speed = (BaseSpeed + SpeedPaddleSummand + CurrentSpeedStartupRate) * SpeedBuffMultiplier *
               SpeedBrickMultiplier * SpeedSkillMultiplier + AdditionalSpeed;

            // Requires the level to provide a SlowTime spell controller whose spell is a
            // SlowTimeBuff.
            var spell = (SlowTimeBuff)CurrentLevel.GetSpellController(SpellCategory.SlowTime).Spell;
            if (spell.IsSpellEnabled && spell.IsObjectInBuffZone(Transform))
            {
                // With a divider of 2, for example, 22.72 becomes 11.36.
                Speed /= spell.BallSpeedDivider;
                if (!_isEnterSlowTimeArea)
                {
                    _isEnterSlowTimeArea = true;
                    Audio.PlayOneShot(BallSlowtimeHit);
                }
            }
            else
            {
                _isEnterSlowTimeArea = false;
            }

            // The current velocity supplies only the direction; a zero velocity stays zero because
            // its normalized vector is zero.
            Velocity = Direction.normalized * Speed;
        }

        private void RecalculateRadius()
        {
            Radius = BaseRadius * RadiusBuffMultiplier;

            var spawnPosition = Position;
            spawnPosition.y = Radius;
            Position = spawnPosition;
        }

        private void RecalculateDamage()
        {
            // The cast truncates toward zero: BaseDamage 3 with a multiplier of 1.5 gives 4.5,
            // which is stored as 4.
            Damage = (int)(BaseDamage * DamageBuffMultiplier * DamageSkillMultiplier);
        }
    }
}
