/*
 * Moves a pooled bullet along world forward on every unpaused frame. On a collision it damages the
 * hit object if that object implements the bullet-damage interface. Init must run after taking the
 * bullet from the pool, because speed and damage are otherwise zero or left over from an earlier
 * use.
 */
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Utils.Pooling;
using UnityEngine;

namespace Welvalin.Arkanoid.FingerPaddle.Bonuses.ShootingPaddle
{
    public class ShootingPaddleBullet : BaseSceneObject, IPoolObject
    {
        private float _bulletSpeed;
        private int _bulletDamage;

        public PoolContainer PoolContainer { get; set; }
        public Transform PoolTransform => transform;

        public void Init(float speed, int damage)
        {
            _bulletSpeed = speed;
            _bulletDamage = damage;
        }

        private void Update()
        {
            if (Paused)
                return;
            
            transform.position += Vector3.forward * Time.deltaTime * _bulletSpeed;
        }

        private void OnCollisionEnter(Collision other)
        {
            var component = other.gameObject.GetComponent<IDamagableByBullet>();

            if (component != null)
                component.CauseDamageByBullet(_bulletDamage);

            var collisionObject = other.gameObject;

            // A bullet goes back to its pool container after hitting a damageable object or a
            // Wall, ProtectiveWall or ShieldBrickShield tagged object. Anything else leaves it
            // flying.
            if (component == null 
                && !collisionObject.CompareTag("Wall")
                && !collisionObject.CompareTag("ProtectiveWall")
                && !collisionObject.CompareTag("ShieldBrickShield"))
                return;

            Destroy();
        }

        private void Destroy()
        {
            PoolContainer.Recycle(this, true);
        }
    }
}
