/*
 * Runs the timed shooting-paddle bonus. Activate shows the guns and subscribes to both barrels'
 * shot events; each shot plays a sound and launches a pooled bullet from that barrel. Update
 * counts the duration down while the level is not paused. Deactivate, called at timeout or from
 * outside, hides the guns, unsubscribes from the barrels and recycles every bullet still active in
 * the pool.
 */
using Welvalin.Utils.Pooling;
using UnityEngine;

namespace Welvalin.Arkanoid.FingerPaddle.Bonuses.ShootingPaddle
{
    public class ShootingPaddleBehaviour : MonoBehaviour, IPaddleBonus
    {
        [SerializeField] [FMODUnity.EventRef]
        private string _paddleShot = "event:/Bricks/cannon_shooting";
        
        [SerializeField]
        private ShootingPaddleBullet _bulletPrefab;

        [SerializeField] private ShootingPaddleShootAnimationHandler _leftShootingBarrel;
        [SerializeField] private ShootingPaddleShootAnimationHandler _rightShootingBarrel;

        [SerializeField] private Transform _gunContainer;
        [SerializeField] private float _bonusDuration;
        [SerializeField] private float _bulletSpeed = 100;
        [SerializeField] private int _bulletDamage = 2;

        private FingerPaddleController _fingerPaddleController;
        private PoolContainer _bulletPoolContainer;
        private float _bonusTimeLeft;
        private Level _level;

        public bool IsEnabled { get; private set; }

        /// <summary>
        /// The bullet pool is created on first use, which may be the first Deactivate if no shot
        /// was ever fired.
        /// </summary>
        private PoolContainer PoolContainer
        {
            get
            {
                return _bulletPoolContainer
                    ? _bulletPoolContainer
                    : _bulletPoolContainer = PoolContainer.CreatePool<ShootingPaddleBullet>(_bulletPrefab.gameObject);
            }
        }

        private Level Level => _level ? _level : _level = FindObjectOfType<Level>();

        public void Activate()
        {
            IsEnabled = true;
            _gunContainer.gameObject.SetActive(true);
            _leftShootingBarrel.OnShooted += OnLeftBarrelShooted;
            _rightShootingBarrel.OnShooted += OnRighttBarrelShooted;
            // Every activation restarts the full duration.
            _bonusTimeLeft = _bonusDuration;
        }

        public void Deactivate()
        {
            IsEnabled = false;
            _gunContainer.gameObject.SetActive(false);
            _leftShootingBarrel.OnShooted -= OnLeftBarrelShooted;
            _rightShootingBarrel.OnShooted -= OnRighttBarrelShooted;
            _bonusTimeLeft = 0;

            // Pooled bullets live as children of the pool object; only active ones are recycled,
            // and inactive ones are skipped.
            var activeBullets = PoolContainer.gameObject
                .GetComponentsInChildren<ShootingPaddleBullet>();
            for (var i = 0; i < activeBullets.Length; i++)
            {
                if (activeBullets[i].gameObject.activeSelf)
                {
                    PoolContainer.Recycle(activeBullets[i], true);
                }
            }
        }

        private void Update()
        {
            // A paused level freezes the countdown; otherwise it follows scaled Time.deltaTime, so
            // slowed game time also stretches the bonus.
            if (!IsEnabled || Level.Paused)
            {
                return;
            }

            _bonusTimeLeft -= Time.deltaTime;
            if (_bonusTimeLeft <= 0)
            {
                Deactivate();
            }
        }

        private void OnLeftBarrelShooted()
        {
            FMODUnity.RuntimeManager.PlayOneShot(_paddleShot);
            InitBulletPrefab(_leftShootingBarrel.transform.position);
        }

        private void OnRighttBarrelShooted()
        {
            FMODUnity.RuntimeManager.PlayOneShot(_paddleShot);
            InitBulletPrefab(_rightShootingBarrel.transform.position);
        }

        private void InitBulletPrefab(Vector3 pos)
        {
            var bullet = (ShootingPaddleBullet)PoolContainer.Get();
            bullet.Init(_bulletSpeed, _bulletDamage);
            // Speed, damage and position are set before activation, so the bullet becomes active
            // already at the barrel.
            bullet.PoolTransform.position = pos;
            bullet.PoolTransform.gameObject.SetActive(true);
        }
    }
}
