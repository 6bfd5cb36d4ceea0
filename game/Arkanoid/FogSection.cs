/*
 * Fades one fog patch's particle material in and out by lerping its alpha toward 1 or 0. A ball
 * entering the trigger fades the patch out, and the ball leaving fades it back in. The
 * parameterless Activate shows the default particles. The timed Activate shows the king particles
 * and also counts its play time down during the unpaused game phase, then fades out and
 * deactivates the object. Update plays one current fade, with at most one more fade queued behind
 * it.
 */
using System;
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Arkanoid
{
    [RequireComponent(typeof(BoxCollider))]
    public class FogSection : MonoBehaviour
    {
        [SerializeField] private float _fadeInDefaultTime = 1.5f;
        [SerializeField] private float _fadeOutDefaultTime = 1.5f;
        [SerializeField] private float _fadeInKingTime = 1.5f;
        [SerializeField] private float _fadeOutKingTime = 1.5f;

        [SerializeField] private float _playTime;
        [SerializeField] private bool _isPlay;

        [SerializeField] private ParticleSystemRenderer _defaulParticles;
        [SerializeField] private ParticleSystemRenderer _kingParticles;
        [SerializeField] private bool _isKingFog;

        /// <summary>
        /// Setting this swaps which particle object is active, and FadeInTime, FadeOutTime and
        /// ParticleSystemRenderer all follow it.
        /// </summary>
        private bool IsKingFog { 
            get => _isKingFog;
            set
            {
                _isKingFog = value;
                
                _defaulParticles.gameObject.SetActive(!_isKingFog);
                _kingParticles.gameObject.SetActive(_isKingFog);
            }
        }

        private float FadeInTime => !IsKingFog ? _fadeInDefaultTime : _fadeInKingTime;

        private float FadeOutTime => !IsKingFog ? _fadeOutDefaultTime : _fadeOutKingTime;
        
        private ParticleSystemRenderer ParticleSystemRenderer => !IsKingFog ? _defaulParticles : _kingParticles;

        private float _elapsedTime;

        /// <summary>
        /// When set, the object is deactivated as soon as the current fade finishes, and any queued
        /// fade is dropped.
        /// </summary>
        private bool _isNeedTurnOff;

        /// <summary>
        /// These are the fade now playing and the one queued behind it. Null means nothing is
        /// running or waiting.
        /// </summary>
        private FogState _currentState;
        private FogState _nextState;

        private bool _isChangeColor;
        
        private Transform _transform;

        public Transform Transform => _transform ?? (_transform = transform);
        
        private Level _level;
        private BoxCollider _boxCollider;

        public BoxCollider BoxCollider => _boxCollider ?? (_boxCollider = GetComponent<BoxCollider>());

        [Serializable]
        private class FogState
        {
            public bool IsFadeIn;
            public Color CurrentColor;
            public Color TargetColor;
            public float Time;
            public float Delay;
        }

        public void Activate()
        {
            IsKingFog = false;
            
            BoxCollider.enabled = true;
            _isPlay = false;
            _isNeedTurnOff = false;
            _playTime = 0;
            
            FadeIn();
        }

        public void Activate(float time)
        {
            IsKingFog = true;
            
            BoxCollider.enabled = true;
            _isPlay = true;
            _isNeedTurnOff = false;
            _playTime = time;

            FadeIn();
        }

        public void Inactivate()
        {
            // Dropping the running fade lets the 0.5 s fade out start at once from the current
            // color.
            _currentState = null;
            
            BoxCollider.enabled = false;
            _isPlay = false;
            _isNeedTurnOff = true;
            
            FadeOut(0.5f);
        }

        public void Inactivate(float time)
        {
            // Unlike Inactivate(), this keeps the current state. If a fade out is already running,
            // the new time is ignored, and that fade still ends by turning the object off.
            BoxCollider.enabled = false;
            _isPlay = false;
            _isNeedTurnOff = true;
            
            FadeOut(time);
        }

        private void FadeIn()
        {
            // Init and finished turn-offs leave the object inactive, so fading in reactivates it.
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            var color = ParticleSystemRenderer.material.color;
            color.a = 1f;

            // The fade starts from the material's current color, raises only the alpha to 1 and
            // waits 0.5 s first.
            var state = new FogState
            {
                IsFadeIn = true,
                CurrentColor = ParticleSystemRenderer.material.color,
                TargetColor = color,
                Delay = 0.5f,
                Time = FadeInTime
            };

            // While another fade is running, the fade in is queued and starts when that fade ends.
            // A later FadeIn overwrites the queued one.
            if (_currentState == null)
            {
                _elapsedTime = 0;
                _currentState = state;
                _isChangeColor = true;
            }
            else
            {
                _nextState = state;
                _isChangeColor = true;
            }
        }

        private void FadeOut(float time)
        {
            var color = ParticleSystemRenderer.material.color;
            color.a = 0f;

            var state = new FogState
            {
                IsFadeIn = false,
                CurrentColor = ParticleSystemRenderer.material.color,
                TargetColor = color,
                Delay = 0f,
                Time = time
            };

            // A fade out replaces a running fade in at once and clears the queue. It is ignored
            // while another fade out is running.
            if (_currentState == null || _currentState.IsFadeIn)
            {
                _elapsedTime = 0;
                _currentState = state;
                _nextState = null;
                _isChangeColor = true;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!other.gameObject.CompareTag("Ball"))
                return;

            FadeOut(FadeOutTime);
        }

        private void OnTriggerExit(Collider other)
        {
            if (!other.gameObject.CompareTag("Ball"))
                return;

            FadeIn();
        }

        public void Init(Level level)
        {
            // The section starts inactive. The stored level is needed by Update's play-time
            // countdown.
            gameObject.SetActive(false);
            _level = level;
        }

        // Update is called once per frame
        private void Update()
        {
            if (_isChangeColor)
            {
                // The delay is counted down first, and time left over when it drops below zero is
                // not carried into the fade.
                if (_currentState.Delay > 0)
                {
                    _currentState.Delay -= Time.deltaTime;
                }
                else if (_elapsedTime < _currentState.Time)
                {
                    _elapsedTime += Time.deltaTime;
                    // Progress is elapsed over Time. With Time 1.5 and 0.75 elapsed, the alpha is
                    // halfway. An overshoot past 1 is clamped by Color.Lerp.
                    ParticleSystemRenderer.material.color =
                        Color.Lerp(_currentState.CurrentColor, _currentState.TargetColor,
                            _elapsedTime / (_currentState.Time));
                }
                else
                {
                    // Once a fade ends, the color snaps to the target. Then the queued fade
                    // starts, unless nothing is queued or a turn-off is pending. In that case the
                    // state machine stops, and a pending turn-off deactivates the object.
                    ParticleSystemRenderer.material.color = _currentState.TargetColor;

                    if (_nextState != null && !_isNeedTurnOff)
                    {
                        _elapsedTime = 0;
                        _currentState = _nextState;
                        _nextState = null;
                        _isChangeColor = true;
                    }
                    else
                    {
                        _elapsedTime = 0;
                        _currentState = null;
                        _nextState = null;
                        _isChangeColor = false;

                        if (_isNeedTurnOff)
                        {
                            _isNeedTurnOff = false;
                            gameObject.SetActive(false);
                        }
                    }
                }
            }

            // The play-time countdown runs only for timed fog, in the Game phase and while the
            // level is not paused.
            if (_isPlay && _level.LevelPhase == LevelPhase.Game && !_level.Paused)
            {
                _playTime -= Time.deltaTime;

                if (_playTime <= 0)
                {
                    // Clearing the states lets FadeOut start at once. The turn-off flag then
                    // deactivates the object when that fade ends.
                    _elapsedTime = 0;
                    _currentState = null;
                    _nextState = null;
                    _isPlay = false;

                    FadeOut(FadeOutTime);
                    _isNeedTurnOff = true;
                    
                    BoxCollider.enabled = false;
                }
            }
        }
    }
}
