/*
 * Base for scene objects that can be frozen. Pause stops the animations, animators and playing
 * particle systems found under the object's parent, or under the object itself when it has no
 * parent, and remembers what it stopped; Unpause restarts exactly those. Subclasses read Paused to
 * stop their own per-frame logic. A repeated call to either method does nothing until the other
 * one has run.
 */
using System.Collections.Generic;
using Welvalin.Arkanoid;
using UnityEngine;

namespace Welvalin.Level.Scenes.Scripts.Base
{
    public abstract class BaseSceneObject : MonoBehaviour
    {
        public bool Paused { get; private set; }

        /// <summary>
        /// Holds each paused legacy animation's clip speed from before pausing, which Unpause
        /// restores.
        /// </summary>
        private readonly Dictionary<Animation, float> _pausedAnimations = new Dictionary<Animation, float>();
        private readonly List<Animator> _pausedAnimators = new List<Animator>();
        private readonly List<ParticleSystem> _pausedParticles = new List<ParticleSystem>();

        public virtual void Pause()
        {
            if (Paused)
            {
                return;
            }

            // Searching from the parent also catches sibling objects under the same parent.
            var parent = transform.parent == null ? transform : transform.parent;
            _pausedAnimations.Clear();
            var animationsToPause = parent.GetComponentsInChildren<Animation>();
            foreach (var animation in animationsToPause)
            {
                // Animations without a clip, or without a state for that clip, are skipped, as are
                // those marked IgnorePausing.
                if (animation == null || animation.clip == null || animation[animation.clip.name] == null)
                {
                    continue;
                }

                if (animation.GetComponent<IgnorePausing>() != null)
                {
                    continue;
                }

                _pausedAnimations.Add(animation, animation[animation.clip.name].speed);
                animation[animation.clip.name].speed = 0f;
            }

            _pausedAnimators.Clear();
            var animators = parent.GetComponentsInChildren<Animator>();
            // Every animator is disabled, with no IgnorePausing check.
            foreach (var animator in animators)
            {
                _pausedAnimators.Add(animator);
                animator.enabled = false;
            }

            _pausedParticles.Clear();
            var particles = parent.GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in particles)
            {
                // Particle systems that aren't playing are left alone, so Unpause doesn't start
                // ones that weren't running.
                if (!particle.isPlaying)
                {
                    continue;
                }

                if (particle.GetComponent<IgnorePausing>() != null)
                {
                    continue;
                }

                _pausedParticles.Add(particle);
                particle.Pause();
            }

            Paused = true;
        }

        public virtual void Unpause()
        {
            if (!Paused)
            {
                return;
            }

            // Entries destroyed while paused compare equal to null in Unity and are skipped.
            foreach (var pausedAnimation in _pausedAnimations)
            {
                if (pausedAnimation.Key != null)
                {
                    pausedAnimation.Key[pausedAnimation.Key.clip.name].speed = pausedAnimation.Value;
                }
            }

            foreach (var animator in _pausedAnimators)
            {
                if (animator != null)
                {
                    animator.enabled = true;
                }
            }

            foreach (var particle in _pausedParticles)
            {
                if (particle != null)
                {
                    particle.Play();
                }
            }

            Paused = false;
        }
    }
}
