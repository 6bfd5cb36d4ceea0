/*
 * Shared base for bombs, cannons and wagons. On enable, each object registers with the level and
 * listens for the flying camera becoming ready. Either that event or entering a
 * FlyingCameraTrigger plays the Appearance animation. Contacts with Ball-tagged objects go to the
 * subclass through OnBallCollision, while CauseDamage is the common entry for other sources. Level
 * and Transform are fetched lazily and cached.
 */
using Welvalin.Arkanoid.FingerPaddle.Bonuses.ShootingPaddle;
using Welvalin.Bricks.Animations;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts.Base;
using UnityEngine;

namespace Welvalin.Bricks.LevelObjects
{
    public abstract class LevelObject : BaseSceneObject
    {
        #region Serialized Fields

        [SerializeField] private Animator _animator;
        [SerializeField] private LevelObjectConfig _levelObjectConfig;

        #endregion

        #region Fields

        private static readonly int AppearanceTriggerName = Animator.StringToHash("Appearance");

        private Welvalin.Arkanoid.Level _level;
        private Transform _transform;

        #endregion

        #region Abstract

        public abstract void CauseDamage(int damage);

        protected abstract void OnBallCollision(Ball ball);

        #endregion

        #region Properties

        public Transform Transform
        {
            // Unity's overloaded bool check treats a destroyed Transform as missing and fetches it
            // again.
            get { return _transform ? _transform : _transform = transform; }
        }

        public LevelObjectConfig LevelObjectConfig
        {
            get { return _levelObjectConfig; }
        }

        public Welvalin.Arkanoid.Level Level
        {
            // FindObjectOfType searches the whole scene, so the result is cached; if the cached
            // Level is destroyed, the implicit bool check searches again.
            get { return _level ? _level : _level = FindObjectOfType<Welvalin.Arkanoid.Level>(); }
        }

        protected Animator Animator
        {
            get { return _animator; }
        }

        #endregion

        /// <summary>
        /// Identification is by tag only, so a new kind of level object needs its tag added here
        /// and in WagonFront's collision filter.
        /// </summary>
        public static bool IsLevelObject(GameObject go)
        {
            return go.CompareTag("BombBrick") || go.CompareTag("WagonBrick") || go.CompareTag("CannonBrick");
        }

        /// <summary>
        /// Overrides must call base.OnEnable, or the object is neither registered with the level
        /// nor shown by the camera event.
        /// </summary>
        protected virtual void OnEnable()
        {
            Level.AddLevelObject(this);
            Level.FlyingCameraController.OnCameraReady += FlyingCameraControllerOnOnCameraReady;
        }

        protected virtual void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag("FlyingCameraTrigger"))
            {
                OnFlyingCameraCollision();
            }
        }

        protected virtual void OnCollisionEnter(Collision other)
        {
            var obj = other.gameObject;

            if (obj.CompareTag("Ball"))
            {
                var ball = other.transform.GetComponent<Ball>();
                if (ball != null)
                {
                    OnBallCollision(ball);
                }
            }
        }

        /// <summary>
        /// Only unsubscribes; leaving the level's object list goes through RemoveLevelObject.
        /// </summary>
        protected virtual void OnDisable()
        {
            Level.FlyingCameraController.OnCameraReady -= FlyingCameraControllerOnOnCameraReady;
        }

        protected virtual void RemoveLevelObject()
        {
            Level.RemoveLevelObject(this);
        }

        private void FlyingCameraControllerOnOnCameraReady()
        {
            OnFlyingCameraCollision();
        }

        protected virtual void OnFlyingCameraCollision()
        {
            Animator.SetTrigger(AppearanceTriggerName);
        }
    }
}
