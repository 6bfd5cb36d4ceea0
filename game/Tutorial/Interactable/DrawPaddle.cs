/*
 * Plays a single-clip tutorial animation over the screen and closes it on a tap that comes after
 * the clip has finished. Init reads the clip length, sets the end time and makes the background
 * block raycasts. Update counts elapsed time and, once it reaches the clip length, calls
 * CatchTaps, which lets raycasts through and subscribes to LeanTouch finger-down. The first tap
 * after that unsubscribes and calls OnClick, which posts a skip message and closes only after the
 * end time.
 */
using System;
using JetBrains.Annotations;
using Lean.Touch;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Enums;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;


namespace Welvalin.Tutorial.Interactable
{
    public class DrawPaddle : InterpretableObjectBase
    {
        [SerializeField] private Image _background;
        public Animator Animator;
        private float _endTime;
        private float _timeSinceStart;

        private bool _isInited;
        private bool _isListeningEvents;
        private float _animationDuration;

        public override void Init(Action closeCallback)
        {
            base.Init(closeCallback);
            // Only the first clip of the animator controller sets the duration, so the timing
            // ignores any other clips it holds.
            _animationDuration = Animator.runtimeAnimatorController.animationClips[0].length;
            _endTime = Time.time + _animationDuration;
            _timeSinceStart = 0;

            _isInited = true;
            _isListeningEvents = false;
            // While the clip plays, the background swallows UI clicks. This keeps the player from
            // reaching controls underneath before taps are accepted.
            _background.raycastTarget = true;
        }

        public override void OnClick()
        {
            if (_endTime < Time.time)  // user can skip animation after it appears
            {
                MessagingSystem.Instance.EnqueueMessage(new ActionPerformedMessage(UserAction.DrawingPaddleAnimationWasSkipped));
                CloseCallback.Invoke();
            }
        }
        
        private void Update()
        {
            if (!_isInited)
            {
                return;
            }

            _timeSinceStart += Time.deltaTime;
            // The flag stops CatchTaps from subscribing again on every frame once the duration has
            // passed.
            if (_timeSinceStart >= _animationDuration && !_isListeningEvents)
            {
                CatchTaps();
            }
        }
        
        private void OnDisable()
        {
            // Only a live subscription is removed, so disabling the object before the clip ends
            // leaves LeanTouch untouched.
            if (_isListeningEvents)
            {
                LeanTouch.OnFingerDown -= OnFingerDown;
            }
        }
        
        private void CatchTaps()
        {
            _background.raycastTarget = false;
            LeanTouch.OnFingerDown += OnFingerDown;
            _isListeningEvents = true;
        }

        private void OnFingerDown(LeanFinger leanFinger)
        {
            // Clearing the flag lets Update subscribe again on the next frame, so a tap that
            // OnClick rejects on time does not leave the panel deaf.
            LeanTouch.OnFingerDown -= OnFingerDown;
            _isListeningEvents = false;
            OnClick();
        }
    }
}
