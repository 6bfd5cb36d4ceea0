/*
 * Drives one falling bomb toward its TargetBrick and explodes it on the ground. Awake picks a
 * random gravity, and Start pauses the explosion particles and puts the brick into its bombing
 * animation. Each unpaused frame moves the bomb toward the brick, and a collision with that brick
 * deals damage and drops the bomb to height zero. Once the bomb is at or below zero, a coroutine
 * hides the comet, plays the explosion and destroys the whole bomb object. TargetBrick must be set
 * before Start runs, which BombingBuff does right after instantiating the prefab.
 */
using System.Collections;
using Welvalin.Arkanoid;
using Welvalin.Bricks;
using Welvalin.Bricks.Animations;
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Spells
{
    public class Bomb : MonoBehaviour
    {
        [SerializeField] private float _gravityFrom;
        [SerializeField] private float _gravityTo;
        [SerializeField] private float _startSpeed;
        [SerializeField] private float _damageMultiplier;
        [SerializeField] private ParticleSystem _explosionParticleSystem;
        [SerializeField] private Transform _comet;

        /// <summary>
        /// Set by BombingBuff; Start, Update and the collision handler all use it without a null
        /// check.
        /// </summary>
        public Brick TargetBrick { private get; set; }


        #region Internal vars

        private float _gravity;
        private Arkanoid.Level _level;
        private float _speed;
        private Transform _transform;

        private Coroutine _explosionCoroutine;

        private Arkanoid.Level Level
        {
            get
            {
                if (_level)
                {
                    return _level;
                }

                return _level = FindObjectOfType<Arkanoid.Level>();
            }
        }

        #endregion

        #region Life Cycle Methods

        private void Awake()
        {
            _gravity = Random.Range(_gravityFrom, _gravityTo);
            _speed = _startSpeed;
            _transform = transform;
        }

        private void Start()
        {
            _explosionParticleSystem.Pause();
            TargetBrick.BrickAnimator.SetAnimation(BrickAnimator.BrickAnimationType.SpellBombing);
        }

        private void Update()
        {
            if (Level.Paused)
            {
                return;
            }

            // The new speed is the old speed scaled by frame time plus gravity, and it caps how
            // far the bomb moves this frame; with speed 2, deltaTime 0.02 and gravity 0.5 the step
            // is 0.54.
            _speed = _speed * Time.deltaTime + _gravity;

            _transform.position = Vector3.MoveTowards(_transform.position, TargetBrick.Position, _speed);

            // The null check makes sure only one explosion coroutine starts, even though the bomb
            // stays at or below zero on later frames.
            if (_transform.position.y <= 0 && _explosionCoroutine == null)
            {
                _explosionCoroutine = StartCoroutine(PlayExplosionAndDestroy(_explosionParticleSystem));
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            var checkObject = collision.gameObject;

            if (!checkObject.CompareTag("Brick"))
            {
                return;
            }

            var brick = checkObject.transform.GetComponentInParent<Brick>();
            // Bricks other than the target, and bricks already at zero health, are ignored, so
            // each bomb damages only its own brick, and only once.
            if (brick == null || brick != TargetBrick || brick.Health <= 0)
            {
                return;
            }

            // A brick tagged KingBrick always takes 2; any other brick takes its health times the
            // multiplier, truncated, so health 7 with multiplier 0.5 takes 3.
            var damage = brick.CompareTag("KingBrick") ? 2 : (int)(brick.Health * _damageMultiplier);

            brick.CauseDamage(damage, true);
            TargetBrick.BrickAnimator.ResetAnimationState();
            // BombingBuff parents the comet root to the brick, and this bomb sits under that root;
            // detaching the root keeps the bomb alive if the brick is destroyed.
            gameObject.transform.parent.parent = null;
            // Dropping to height zero makes the next Update start the explosion.
            _transform.position = new Vector3(brick.Position.x, 0, brick.Position.z);
            var newPos = _transform.position;
            newPos.y = 0f;
            _transform.position = newPos;

            Level.ShakeController.PlayBombingSpellShake();
        }

        #endregion

        private IEnumerator PlayExplosionAndDestroy(ParticleSystem ps)
        {
            // The comet is moved 100 units down rather than disabled, which takes it out of view
            // while the explosion plays.
            var newPos = _comet.position;
            newPos.y -= 100f;
            _comet.position = newPos;
            
            _explosionParticleSystem.Play();

            yield return new WaitForSeconds(ps.main.duration);

            // Destroys the comet root, and this bomb with it, once the explosion's configured
            // duration has elapsed.
            Destroy(transform.parent.gameObject);
        }
    }
}
