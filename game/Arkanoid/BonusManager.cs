/*
 * Applies pickups to the balls or the paddle, and spawns pickups when bricks break.
 * OnBrickDestroyed, subscribed while the component is enabled, asks the brick config for a random
 * bonus and instantiates it through PrefabFactory. ActivateBonus applies a bonus only while the
 * level is in play and only if the same bonus is not already running on any ball or on the paddle.
 * Ball bonuses play an FMOD one-shot and pass the factory's prefab to every current ball, while
 * paddle bonuses go to the paddle's bonus manager. A default level bonus, when set, stops random
 * drops and can be applied on demand.
 */
using FMODUnity;
using Welvalin.Balls.Enums;
using Welvalin.BuffsDebuffs;
using Welvalin.BuffsDebuffs.Bonuses;
using Welvalin.Enums;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Arkanoid
{
    using Welvalin.Shared.Scripts;

    public class BonusManager : MonoBehaviour
    {
        private Level _level;
        private PrefabFactory _prefabFactory;
        private FingerPaddle.FingerPaddleController _fingerPaddleController;

        private bool CanDropBonuses { get; set; }
        private BonusMode DefaultLevelBonus { get; set; }

        /// <summary>
        /// Found lazily and cached; Unity treats a destroyed object as false, so a destroyed
        /// reference triggers a new search.
        /// </summary>
        private Level Level
        {
            get { return _level ? _level : _level = FindObjectOfType<Level>(); }
        }

        private PrefabFactory PrefabFactory
        {
            get { return _prefabFactory ? _prefabFactory : _prefabFactory = FindObjectOfType<PrefabFactory>(); }
        }

        private FingerPaddle.FingerPaddleController FingerPaddleController
        {
            get
            {
                return _fingerPaddleController
                    ? _fingerPaddleController
                    : _fingerPaddleController = FindObjectOfType<FingerPaddle.FingerPaddleController>();
            }
        }

        public void SetDefaultLevelBonus(BonusMode bonusMode)
        {
            DefaultLevelBonus = bonusMode;
        }

        /// <summary>
        /// Does nothing while no default is set; otherwise the default passes the same checks as
        /// any pickup, so it is refused if that bonus is already active.
        /// </summary>
        public void EnableDefaultLevelBonus()
        {
            if (DefaultLevelBonus == BonusMode.None)
            {
                return;
            }

            ActivateBonus(DefaultLevelBonus);
        }

        public void SetCanDropBonuses(bool canDropBonuses)
        {
            CanDropBonuses = canDropBonuses;
        }

        public void DestroyInstantiatedBonuses()
        {
            foreach (var bonus in PrefabFactory.InstantiatedBonuses)
            {
                bonus.ImmediateBonusDestroy();
            }
        }

        /// <summary>
        /// FMOD event paths, each played once when the matching ball bonus is taken; paddle bonuses
        /// play no sound here.
        /// </summary>
        [SerializeField] [EventRef]private string _bonusTakeBigball = "event:/Bonuses/bonus_take_bigball";
        [SerializeField] [EventRef]private string _bonusTakeExtraball = "event:/Bonuses/bonus_take_extraball";
        [SerializeField] [EventRef]private string _bonusTakeQuickball = "event:/Bonuses/bonus_take_quickball";
        [SerializeField] [EventRef]private string _bonusTakeSlowball = "event:/Bonuses/bonus_take_slowball";
        [SerializeField] [EventRef]private string _bonusTakeSmallball = "event:/Bonuses/bonus_take_smallball";

        public void ActivateBonus(BonusMode bonusMode)
        {
            if (!CanActivateBonus(bonusMode))
            {
                return;
            }

            switch (bonusMode)
            {
                case BonusMode.BigBall:
                {
                    RuntimeManager.PlayOneShot(_bonusTakeBigball);
                    
                    // The same prefab object is handed to every ball, so all balls get identical
                    // settings.
                    var bigBallBuff = (BigBallBuff) PrefabFactory.GetBonusPrefab(bonusMode);
                    Level.Balls.ForEach(ball => ball.ActivateBonus(bigBallBuff));
                    break;
                }
                case BonusMode.SmallBall:
                {
                    RuntimeManager.PlayOneShot(_bonusTakeSmallball);
                    
                    var smallBallDebuff = (SmallBallDebuff) PrefabFactory.GetBonusPrefab(bonusMode);
                    Level.Balls.ForEach(ball => ball.ActivateBonus(smallBallDebuff));
                    break;
                }
                case BonusMode.QuickBall:
                {
                    RuntimeManager.PlayOneShot(_bonusTakeQuickball);
                    
                    var quickBallDebuff = (QuickBallDebuff) PrefabFactory.GetBonusPrefab(bonusMode);
                    Level.Balls.ForEach(ball => ball.ActivateBonus(quickBallDebuff));
                    break;
                }
                case BonusMode.SlowBall:
                {
                    RuntimeManager.PlayOneShot(_bonusTakeSlowball);
                    
                    var slowBallBuff = (SlowBallBuff) PrefabFactory.GetBonusPrefab(bonusMode);
                    Level.Balls.ForEach(ball => ball.ActivateBonus(slowBallBuff));
                    break;
                }
                case BonusMode.ExtraBalls:
                {
                    RuntimeManager.PlayOneShot(_bonusTakeExtraball);
                    
                    var extraBallsBuff = (ExtraBallsBuff) PrefabFactory.GetBonusPrefab(bonusMode);
                    // Random.Range with ints excludes the upper bound, so the index is valid
                    // whenever Balls is non-empty.
                    var existBall = Level.Balls[Random.Range(0, Level.Balls.Count)];

                    var existBallTransform = existBall.transform;
                    var existBallPosition = existBallTransform.position;

                    // The base angle is the ball's bearing around the origin in the XZ plane,
                    // negated and converted to degrees, plus the angle between Vector3.one and the
                    // ball's direction.
                    var additionalAngle = Mathf.Atan2(existBallPosition.z, existBallTransform.position.x) *
                                          -Mathf.Rad2Deg +
                                          Vector3.Angle(Vector3.one, existBall.Direction);

                    // Spreads the new balls evenly: with 3 balls and a base of 10 degrees they
                    // launch at 130, 250 and 370, because the angle is advanced before each use.
                    var deltaAngle = 360f / extraBallsBuff.numberOfBalls;

                    for (int i = 0; i < extraBallsBuff.numberOfBalls; i++)
                    {
                        Level.InitBall(PrefabFactory.GetBall(BallCategory.Simple), existBallTransform.position, 
                            additionalAngle += deltaAngle);
                    }

                    break;
                }
                case BonusMode.ShootingPaddle:
                {
                    FingerPaddleController.PaddleBonusesManager.ActivateShootingPaddle();
                    break;
                }
                case BonusMode.SlickPaddle:
                {
                    FingerPaddleController.PaddleBonusesManager.ActivateSlickPaddle();
                    break;
                }
            }
        }

        /// <summary>
        /// Runs before OnEnable, so drops are allowed and no default bonus is set before the brick
        /// event is subscribed.
        /// </summary>
        private void Awake()
        {
            DefaultLevelBonus = BonusMode.None;
            CanDropBonuses = true;
        }

        private void OnEnable()
        {
            Level.OnBrickDestroyed += OnBrickDestroyed;
        }


        private void OnDisable()
        {
            Level.OnBrickDestroyed -= OnBrickDestroyed;
        }

        private bool CanActivateBonus(BonusMode bonusMode)
        {
            return bonusMode != BonusMode.None
                   && Level.LevelPhase == LevelPhase.Game
                   && Level.HasActiveBalls()
                   && Level.HasActiveBricks()
                   && !IsBonusActive(bonusMode);
        }

        /// <summary>
        /// Any default level bonus suppresses random drops entirely.
        /// </summary>
        private void OnBrickDestroyed(Bricks.Brick brick)
        {
            if (Level.LevelPhase == LevelPhase.Game
                && DefaultLevelBonus == BonusMode.None
                && Level.HasActiveBalls()
                && Level.HasActiveBricks()
                && brick.BrickConfig.CanDropBonus
                && CanDropBonuses)
            {
                var bonusMode = brick.BrickConfig.SelectRandomBonusMode(brick);

                // No pickup is spawned for a bonus that is already running.
                if (!IsBonusActive(bonusMode))
                {
                    PrefabFactory.InstantiateBonus(bonusMode, brick);
                }
            }
        }

        private bool IsBonusActive(BonusMode bonusMode)
        {
            foreach (var ball in Level.Balls)
            {
                // A missing key leaves value false, so balls that never had this bonus count as
                // inactive.
                ball.ActiveBonuses.TryGetValue(bonusMode, out var value);
                if (value)
                {
                    return true;
                }
            }

            // Checked last, so a bonus found on a ball returns without querying the paddle.
            return FingerPaddleController.PaddleBonusesManager.IsBonusActivated(bonusMode);
        }
    }
}
