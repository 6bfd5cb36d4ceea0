/*
 * Game-phase panel item that shows how many bricks remain to win. It can open only on levels whose
 * goal is removing all bricks, which Start decides. The count text is refreshed when the level
 * enters the Game phase and on every BrickDestroyed message, using the level's BricksLeftToWin.
 */
namespace Welvalin.Bricks
{
    using EventSystem;
    using EventSystem.Messages;
    using Arkanoid;
    using Arkanoid.UI;
    using TMPro;
    using Level.Scenes.Scripts.Enums;
    using UI;
    using UnityEngine;

    public sealed class KillBricksIndicator : MonoBehaviour, IGamePhasePanelItem
    {
        [SerializeField]
        private Transform _container;

        [SerializeField]
        private TextMeshProUGUI _countText;

        /// <summary>
        /// Set in Start from the level goal. Open does nothing while it is false, but Close always
        /// hides the container.
        /// </summary>
        public bool CanBeOpened { get; private set; }

        private Level _level;

        private Level Level
        {
            get { return this._level ? this._level : this._level = FindObjectOfType<Level>(); }
        }

        public void Open()
        {
            if (this.CanBeOpened)
            {
                this._container.gameObject.SetActive(true);
            }
        }

        public void Close()
        {
            this._container.gameObject.SetActive(false);
        }

        private void Start()
        {
            this.CanBeOpened = this.Level.GetGoalType() == GoalType.RemoveAllBricks;
        }

        private void OnEnable()
        {
            MessagingSystem.Instance.AddListener(MessageType.BrickDestroyed, this.BrickDestroyedHandler, ListenerPriority.MiddleLevel);
            this.Level.OnLevelPhaseChanged += this.LevelPhaseChanged;
        }

        private void OnDisable()
        {
            // Removal is skipped when the messaging singleton is null.
            if (MessagingSystem.Instance != null)
            {
                MessagingSystem.Instance.RemoveListener(MessageType.BrickDestroyed, this.BrickDestroyedHandler, ListenerPriority.MiddleLevel);
            }

            this.Level.OnLevelPhaseChanged -= this.LevelPhaseChanged;
        }

        private void LevelPhaseChanged(LevelPhase levelPhase)
        {
            if (levelPhase == LevelPhase.Game)
            {
                this.UpdateText();
            }
        }

        private bool BrickDestroyedHandler(IMessage message)
        {
            this.UpdateText();
            return false;
        }

        private void UpdateText()
        {
            // Negative counts are shown as 0.
            this._countText.text = this.Level.BricksLeftToWin <= 0 ? "0" : this.Level.BricksLeftToWin.ToString();
        }
    }
}
