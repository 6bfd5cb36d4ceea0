/*
 * The combo of a level: each brick destroyed while a ball is in play adds to the combo, and a ball
 * lost resets it. Reaching the next level's brick count raises the combo level and runs that
 * level's action (a floating text or a lightning strike on bricks). MaxLevel is the highest level
 * reached; the level's points are multiplied by MaxLevel + 1. The combo works only once
 * MapManager allows it.
 */
using System;
using Welvalin.Arkanoid.UI;
using Welvalin.Bricks;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts;
using Welvalin.UI.Arkanoid.Combo.Enums;
using UnityEngine;

namespace Welvalin.UI.Arkanoid.Combo
{
    public class ComboManager : MonoBehaviour
    {
        [Serializable]
        public class ComboLevel
        {
            public int BricksCount;
            public ComboActionType ActionType;
            public GameObject TextPrefab;
            public int LightingBricksCount;
            public int LightingDamage;
        }

        [SerializeField] private ComboLevel[] _levels = new ComboLevel[0];
        [SerializeField] private LightingSpell _lightingSpell;
        [SerializeField] private UiController _uiController;

        private Welvalin.Arkanoid.Level _level;

        public QAction<int> OnLevelChanged = new QAction<int>();
        public QAction<float> OnProgressChanged = new QAction<float>();

        public bool IsEnabled { get; private set; }
        public int CurrentLevel { get; private set; }
        public int MaxLevel { get; private set; }
        public int BricksCount { get; private set; }

        public float CurrentProgress
        {
            get
            {
                if (CurrentLevel >= _levels.Length)
                {
                    return 1f;
                }

                int from = CurrentLevel > 0 ? _levels[CurrentLevel - 1].BricksCount : 0;
                int to = _levels[CurrentLevel].BricksCount;
                return to > from ? Mathf.Clamp01((BricksCount - from) / (float) (to - from)) : 1f;
            }
        }

        private Welvalin.Arkanoid.Level Level =>
            _level ? _level : _level = FindObjectOfType<Welvalin.Arkanoid.Level>();

        public int CalculatePoints(int points)
        {
            return points * (MaxLevel + 1);
        }

        private void Awake()
        {
            IsEnabled = Game.MapManager.CanShowCombo();
        }

        private void OnEnable()
        {
            Level.OnBrickDestroyed += OnBrickDestroyed;
            Level.OnBallDied += OnBallDied;
        }

        private void OnDisable()
        {
            Level.OnBrickDestroyed -= OnBrickDestroyed;
            Level.OnBallDied -= OnBallDied;
        }

        private void OnBrickDestroyed(Brick brick)
        {
            if (!IsEnabled || Level.LevelPhase != LevelPhase.Game)
            {
                return;
            }

            BricksCount++;
            while (CurrentLevel < _levels.Length && BricksCount >= _levels[CurrentLevel].BricksCount)
            {
                var comboLevel = _levels[CurrentLevel];
                CurrentLevel++;
                MaxLevel = Mathf.Max(MaxLevel, CurrentLevel);
                RunAction(comboLevel);
                OnLevelChanged.Invoke(CurrentLevel);
            }

            OnProgressChanged.Invoke(CurrentProgress);
        }

        private void OnBallDied(Ball ball)
        {
            BricksCount = 0;
            CurrentLevel = 0;
            OnLevelChanged.Invoke(CurrentLevel);
            OnProgressChanged.Invoke(CurrentProgress);
        }

        private void RunAction(ComboLevel comboLevel)
        {
            switch (comboLevel.ActionType)
            {
                case ComboActionType.Text:
                    _uiController.InstantiateComboTextAction(comboLevel.TextPrefab);
                    break;
                case ComboActionType.LightingSpell:
                    _lightingSpell.StartLighting(comboLevel.LightingBricksCount, comboLevel.LightingDamage);
                    break;
            }
        }
    }
}
