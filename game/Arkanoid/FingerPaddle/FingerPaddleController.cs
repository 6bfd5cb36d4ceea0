/*
 * Drives the finger paddle from touch input. One finger, claimed on finger down, moves the paddle
 * to the x of its raycast hit each frame it is held, and a tap moves the paddle once. Movement is
 * refused while the level is paused, the model cannot move, or a boss hit has disabled the paddle.
 * Level events show the paddle shortly after the game phase starts, and strip bonuses and hide the
 * paddle when a ball dies or the rest of the bricks are killed. The controller also scores the
 * paddle from its ball hit count.
 */
using System;
using System.Collections;
using Lean.Touch;
using Welvalin.Enums;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Helpers;
using UnityEngine;

namespace Welvalin.Arkanoid.FingerPaddle
{
    public class FingerPaddleController : MonoBehaviour
    {
        public PaddleBonusesManager PaddleBonusesManager => _paddleBonusesManager;
        public bool IsFingerPressed => _finger != null;
        
        [SerializeField] private int _maxPointsFoPaddle = 50;        
        [SerializeField] private float _coefficientForPaddle = 0.5f;

        [SerializeField] private FingerPaddleModel _fingerPaddleModel;
        [SerializeField] private PaddleBonusesManager _paddleBonusesManager;
        [SerializeField] private BossHitBehaviour _bossHitBehaviour;

        private Level _level;

        private Level Level
        {
            // The Level lookup is lazy and relies on Unity's bool conversion, so a destroyed Level
            // is searched for again.
            get { return _level ? _level : _level = FindObjectOfType<Level>(); }
        }

        private LeanFinger _finger;

        public int GetPaddlePoints()
        {
            // Points drop by the coefficient for each ball hit and never go below 1. With 50 and
            // 0.5, 10 hits give 45 and 100 hits give 1.
            var points = Mathf.RoundToInt(_maxPointsFoPaddle - _coefficientForPaddle * _fingerPaddleModel.BallHitsCount);

            return Math.Max(1, points);
        }

        public void ShowPaddle()
        {
            // Clearing any leftover boss hit makes the paddle reappear with its normal view and an
            // active collider.
            _bossHitBehaviour.Reset();
            _fingerPaddleModel.Show();
        }

        public void HidePaddle()
        {
            _fingerPaddleModel.Hide();
        }

        private void Awake()
        {
            HidePaddle();
        }

        private void OnEnable()
        {
            Level.OnLevelPhaseChanged += OnLevelPhaseChanged;
            Level.OnBallDied += OnBallDied;
            Level.OnKillingTheRestOfBricks += DeactivateBonuses;

            LeanTouch.OnFingerTap += OnFingerTap;
            LeanTouch.OnFingerDown += OnFingerDown;
            LeanTouch.OnFingerSet += OnFingerSet;
            LeanTouch.OnFingerUp += OnFingerUp;
        }

        private void OnDisable()
        {
            Level.OnLevelPhaseChanged -= OnLevelPhaseChanged;
            Level.OnBallDied -= OnBallDied;
            Level.OnKillingTheRestOfBricks -= DeactivateBonuses;

            LeanTouch.OnFingerTap -= OnFingerTap;
            LeanTouch.OnFingerDown -= OnFingerDown;
            LeanTouch.OnFingerSet -= OnFingerSet;
            LeanTouch.OnFingerUp -= OnFingerUp;
        }

        private static float GetHorizontalHitPoint(LeanFinger finger)
        {
            // The raycast reaches 300 units and only checks the Raycast layer. A miss returns 0,
            // which moves the paddle to x = 0.
            if (Physics.Raycast(finger.GetRay(), out var fingerHit, 300, TouchHelper.LayerMaskByName("Raycast")))
                return fingerHit.point.x;

            return 0;
        }

        private bool IsCanMove()
        {
            return !Level.Paused && _fingerPaddleModel.CanMove && !_bossHitBehaviour.IsPaddleDisabled;
        }
        
        private void OnFingerDown(LeanFinger finger)
        {
            // Only one finger drives the paddle. Extra fingers and touches over the GUI are
            // ignored.
            if (_finger != null || finger.IsOverGui || !IsCanMove())
                return;

            _finger = finger;
            _fingerPaddleModel.MoveTo(GetHorizontalHitPoint(finger), _paddleBonusesManager.IsSlickPaddleActivated);
        }

        private void OnFingerSet(LeanFinger finger)
        {
            if (finger != _finger)
                return;

            // When movement becomes blocked, the tracked finger is dropped. Movement then needs a
            // new finger down even after the block ends.
            if (!IsCanMove())
            {
                _finger = null;
                return;
            }

            _fingerPaddleModel.MoveTo(GetHorizontalHitPoint(finger), _paddleBonusesManager.IsSlickPaddleActivated);
        }

        private void OnFingerUp(LeanFinger finger)
        {
            if (finger == _finger)
                _finger = null;
        }

        /// <summary>
        /// A tap moves the paddle whichever finger is being tracked.
        /// </summary>
        private void OnFingerTap(LeanFinger finger)
        {
            if (finger.IsOverGui || !IsCanMove())
                return;

            _fingerPaddleModel.MoveTo(GetHorizontalHitPoint(finger), _paddleBonusesManager.IsSlickPaddleActivated);
        }

        private void OnLevelPhaseChanged(LevelPhase levelPhase)
        {
            if (levelPhase == LevelPhase.Game)
                StartCoroutine(ShowPaddleWithDelay(0.15f));
        }

        private IEnumerator ShowPaddleWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            ShowPaddle();
        }

        private void OnBallDied(Ball ball)
        {
            DeactivateBonuses();
        }

        /// <summary>
        /// This is also subscribed directly to the event that kills the rest of the bricks.
        /// </summary>
        private void DeactivateBonuses()
        {
            _paddleBonusesManager.DeactivateBonuses();
            HidePaddle();
        }
    }
}
