/*
 * Fire variant of Ball. At Start it turns its damage multiplier into the skill damage multiplier.
 * When it hits a brick, bomb brick or protective wall, it deals splash damage to other bricks and
 * level objects whose position lies within DamageRadius of the first contact point. It also plays
 * the fire-ball shake, spawns fire clash effects on bricks and plays fire-specific bounce sounds
 * with the current Speed as a parameter.
 */
using Welvalin.Balls.Enums;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Bricks;
using Welvalin.Bricks.LevelObjects;
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using UnityEngine;
using Audio = FMODUnity.RuntimeManager;
using Debug = UnityEngine.Debug;

namespace Welvalin.Level.Balls.Scripts
{
    public class FireBall : Ball
    {
        private const string FireballBounce = "event:/Balls/fireball_bounce";
        private const string FireballBounceBrick = "event:/Balls/fireball_bounce_brick";
        private const string FireballBounceWall= "event:/Balls/fireball_bounce_wall";
        /// <summary>
        /// Inspector values copied into the checked properties at each Start, so later changes only
        /// take effect on the next Start, which Spawn calls.
        /// </summary>
        public float damageMultiplier; // множитель урона
        public float damageRadius; // радиус урона
        private float _damageMultiplier; // множитель урона
        private float _damageRadius; // радиус урона

        public override BallCategory Category
        {
            get { return BallCategory.Fire; }
        }

        public float DamageMultiplier
        {
            get { return _damageMultiplier; }
            // A zero or negative multiplier becomes 1, while a non-positive radius becomes 0 and
            // limits splash to targets at exactly zero distance.
            private set { _damageMultiplier = value <= 0 ? 1 : value; }
        }
        public float DamageRadius
        {
            get { return _damageRadius; }
            private set { _damageRadius = value <= 0 ? 0 : value; }
        }

        protected override void Start()
        {
            base.Start();

            DamageMultiplier = damageMultiplier;
            DamageRadius = damageRadius;
            // Feeds the base damage formula; for example, BaseDamage 2 with a multiplier of 3
            // gives a Damage of 6, which every splash target receives.
            DamageSkillMultiplier = DamageMultiplier;
        }

        protected override void OnCollisionEnter(Collision collision)
        {
            // The base handling runs first, so OnCollision subscribers are notified before the
            // splash damage.
            base.OnCollisionEnter(collision);

            var currentObject = collision.gameObject;
            if (IsCollisionWithObject(collision))
            {
                CurrentLevel.ShakeController.PlayFireBallHitShake();
                var contactPoint = collision.contacts[0];
                // Iterates a snapshot taken before any damage is dealt.
                var bricks = CurrentLevel.Bricks.ToArray();

                for (int i = 0; i < bricks.Length; i++)
                {
                    // Skips the brick that owns the hit collider, so the splash does not damage
                    // it.
                    if (bricks[i].gameObject == currentObject.transform.parent.gameObject)
                    {
                        continue;
                    }

                    // Distance is measured from the first contact point to each target's transform
                    // position.
                    if (Vector3.Distance(contactPoint.point, bricks[i].Transform.position) <= DamageRadius)
                    {
                        bricks[i].CauseDamage(Damage, false);
                    }
                }

                var levelObjects = CurrentLevel.LevelObjects.ToArray();

                for (int i = 0; i < levelObjects.Length; i++)
                {
                    if (Vector3.Distance(contactPoint.point, levelObjects[i].Transform.position) <= DamageRadius)
                    {
                        levelObjects[i].CauseDamage(Damage);
                    }
                }
            }

            // Sounds play on every hit, even while the ball sleeps; protective walls and fences
            // use the ordinary ball sounds.
            if (currentObject.CompareTag("Paddle"))
                Audio.PlayOneShot(FireballBounce, "Speed", Speed);
            else if (currentObject.CompareTag("Brick") || currentObject.CompareTag("BombBrick"))
                Audio.PlayOneShot(FireballBounceBrick, "Speed", Speed);
            else if(currentObject.CompareTag("Wall"))
                Audio.PlayOneShot(FireballBounceWall, "Speed", Speed);
            else if (currentObject.CompareTag("ProtectiveWall"))
                Audio.PlayOneShot(BallBounceWall, "Speed", Speed);
            else if (currentObject.CompareTag("Fence"))
                Audio.PlayOneShot(BallBounceFence, "Speed", Speed);
        }

        /// <summary>
        /// Uses the fire category for brick clashes, while wall clashes keep the simple effect from
        /// the base class.
        /// </summary>
        protected override void ClashBrick()
        {
            CurrentLevel.PrefabFactory.InstantiateClashBall(BallCategory.Fire, Position);
        }

        /// <summary>
        /// Only these three tags start a splash, so walls and level objects do not.
        /// </summary>
        private static bool IsCollisionWithObject(Collision collision)
        {
            var currentObject = collision.gameObject;
            return currentObject.CompareTag("Brick") || currentObject.CompareTag("ProtectiveWall") ||
                   currentObject.CompareTag("BombBrick");
        }
    }
}
