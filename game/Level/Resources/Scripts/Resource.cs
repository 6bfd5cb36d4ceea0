/*
 * Drives a dropped resource pickup that drifts across the field until the paddle catches it, it
 * falls below the bottom border, or a ball dies. Init sets the type, amount, position, sprite and
 * particle colours, and OnEnable resets the visuals and starts a randomized velocity tween. Update
 * then moves the object each frame, scaled by the brick count and the slow-time spell. Every exit
 * path ends in DestroyResource, which drops the ball-death subscription and raises
 * OnResourceDestroyed; removing the object is left to whoever listens.
 */
using DG.Tweening;
using Welvalin.Arkanoid;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using FMODUnity;
using UnityEngine;

namespace Welvalin.Level.Resources.Scripts
{
    public class Resource : Scenes.Scripts.Base.BaseSceneObject
    {
        [SerializeField]
        private float _speed;
        [SerializeField]
        private ParticleSystem _effectStartParticles;
        [SerializeField]
        private ParticleSystem _splashParticles;
        [SerializeField]
        [EventRef] private string _effect;
        [SerializeField]
        [EventRef] private string _ballSlowtimeHit;
        [SerializeField]
        private Collider _collider;
        [SerializeField]
        private SpriteRenderer _resourceSpriteRenderer;
        [SerializeField]
        private Transform _transform;

        private Vector3 _velocity;
        private Arkanoid.Level _level;
        /// <summary>
        /// Set by Collect so that a second catch raises no second OnResourceCatched or floating
        /// text, and cleared again by Init.
        /// </summary>
        private bool _collected;
        private bool _isEnterSlowTimeArea;
        /// <summary>
        /// The collider size is taken once in OnEnable and used in Update as the margin that keeps
        /// the object off the side walls.
        /// </summary>
        private Vector3 _sizeCached;
        
        
        public ResourceType ResourceType { get; private set; }
        public int ResourceCount { get; private set; }
        
        public QAction<Resource> OnResourceDestroyed = new QAction<Resource>();
        public QAction<Resource> OnResourceCatched = new QAction<Resource>();

        public void Collect()
        {
            if (_collected)
            {
                return;
            }

            _collected = true;
            
            OnResourceCatched.Invoke(this);
            Level.SpawnFloatingText(ResourceCount.ToString(), _transform.position, true);
        }

        /// <summary>
        /// Raises OnResourceDestroyed without destroying anything itself. The ball-death
        /// subscription is dropped first so that a later ball death can't reach this again through
        /// OnBallDied.
        /// </summary>
        private void DestroyResource()
        {
            Level.OnBallDied -= OnBallDied;

            OnResourceDestroyed.Invoke(this);
        }

        /// <summary>
        /// Finds the level on first use and caches it; Unity's null test on the cached reference
        /// makes it search again if that level object is destroyed.
        /// </summary>
        private Arkanoid.Level Level => _level ? _level : _level = FindObjectOfType<Arkanoid.Level>();

        private void SetEffectStartParticlesColor(string minColorHex, string maxColorHex)
        {
            ColorUtility.TryParseHtmlString(minColorHex, out var minColor);
            ColorUtility.TryParseHtmlString(maxColorHex, out var maxColor);
            var main = _effectStartParticles.main;
            main.startColor = new ParticleSystem.MinMaxGradient(minColor, maxColor);
        }
        
        private void SetSplashStartParticlesColor(string minColorHex, string maxColorHex)
        {
            ColorUtility.TryParseHtmlString(minColorHex, out var minColor);
            ColorUtility.TryParseHtmlString(maxColorHex, out var maxColor);
            var main = _splashParticles.main;
            main.startColor = new ParticleSystem.MinMaxGradient(minColor, maxColor);
        }
        
        /// <summary>
        /// Resets the collected flag, so an instance can be set up again for a new drop. Resource
        /// types outside the three cases keep whatever particle colours they had before.
        /// </summary>
        public void Init(ResourceType resourceType, int resourceCount, Vector3 position)
        {
            _collected = false;
            ResourceType = resourceType;
            ResourceCount = resourceCount;
            _transform.position = position;
            _resourceSpriteRenderer.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(ResourceType);
            switch (resourceType)
            {
                case ResourceType.Elixir:
                    SetEffectStartParticlesColor("#FFE500C6", "#FFCE0095");
                    SetSplashStartParticlesColor("#FF5A00C6", "#FFCE0095");
                    break;
                case ResourceType.Wood:
                    SetEffectStartParticlesColor("#B65900C6", "#814B0095");
                    SetSplashStartParticlesColor("#894200DD", "#D564008A");
                    break;
                case ResourceType.Crystal:
                    SetEffectStartParticlesColor("#383EFF90", "#3708FFAA");
                    SetSplashStartParticlesColor("#5A0C76DD", "#D200FF8A");
                    break;
            }
        }

        /// <summary>
        /// Runs each time the object is enabled. The start velocity points sideways in a random
        /// direction and forward along +z, then eases to straight back along -z at baseSpeed. With
        /// _speed 4, a baseSpeed of 4 and a speed of 4.4 give a start of (±4.4, 0, 8.8), easing to
        /// (0, 0, -4) over roughly a second.
        /// </summary>
        private void OnEnable()
        {
            _resourceSpriteRenderer.gameObject.SetActive(true);
            _splashParticles.gameObject.SetActive(false);
            _collider.enabled = true;
            
            var isNegativeX = Random.Range(0, 2) == 0;
            var baseSpeed = Random.Range(_speed * 0.75f, _speed * 1.25f);
            var duration = Random.Range(0.8f, 1.1f);
            var speed = Random.Range(baseSpeed, baseSpeed * 1.2f);
            _velocity = new Vector3( isNegativeX ? -1 : 1, 0, 2) * speed;
            // SetUpdate(true) runs the tween on unscaled time, and Pause does not touch it, so the
            // easing continues while Paused.
            DOTween.To(() => _velocity, x => _velocity = x, Vector3.back * baseSpeed, duration)
                .SetEase(Ease.OutQuad)
                .SetUpdate(true);

            Level.OnBallDied += OnBallDied;

            _sizeCached = _collider.bounds.size;
        }

        private void Update()
        {
            if (Paused)
            {
                return;
            }
            
            if (Level.IsObjectBelowBottomBorder(_transform.position))
            {
                DestroyResource();
                return;
            }

            // The eased velocity is copied so that the scaling below never feeds back into the
            // tween.
            var velocity = _velocity;
            
            // With no bricks left the drift doubles. Only while bricks remain can the slow-time
            // spell divide it, and only while the object is inside that spell's zone.
            if (Level.GetBricks().Length == 0)
            {
                velocity *= 2;
            }
            else
            {
                var slowTime = (SlowTimeBuff) Level.GetSpellController(SpellCategory.SlowTime).Spell;
                
                if (slowTime.IsSpellEnabled && slowTime.IsObjectInBuffZone(_transform))
                {
                    velocity /= slowTime.ResourceSpeedDivider;
                }
            }

            var position = _transform.position + velocity * Time.deltaTime;
            // The x position is kept between the walls with a margin of the full cached width on
            // each side; z is not limited here.
            position.x = Mathf.Clamp(position.x, Level.LeftWallBounds.max.x + _sizeCached.x, 
                Level.RightWallBounds.min.x - _sizeCached.x);
            _transform.position = position;
        }

        private void OnDestroy()
        {
            Level.OnBallDied -= OnBallDied;
        }

        private void OnTriggerEnter(Collider col)
        {
            if (!col.CompareTag("Paddle"))
            {
                return;
            }

            // The catch is counted in the level statistics before Collect's guard runs.
            Level.LevelStatistic.OnResourceCaught();
            Collect();
            StartCoroutine(DefferedResourceDestroy());
        }
        
        private void OnBallDied(Ball ball)
        {
            DestroyResource();
        }
        
        /// <summary>
        /// Disables the collider first so the paddle can't trigger another catch, hides the sprite,
        /// plays the pickup sound and shows the splash. It then waits two seconds of scaled time
        /// before raising the destroyed event.
        /// </summary>
        private System.Collections.IEnumerator DefferedResourceDestroy()
        {
            _collider.enabled = false;
            _resourceSpriteRenderer.gameObject.SetActive(false);
            RuntimeManager.PlayOneShot(_effect);
            _splashParticles.gameObject.SetActive(true);
            
            yield return new WaitForSeconds(2f);
            DestroyResource();
        }
    }
}
