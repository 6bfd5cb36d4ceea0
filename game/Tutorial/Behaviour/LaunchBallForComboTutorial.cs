/*
 * Runs the level 2 tutorial that shows how to launch the ball for a combo. Init announces
 * activation and subscribes to wrong-launch and panel-closed messages plus the level's phase
 * changes. The first SelectBall phase shows an info card followed by the launch animation, and
 * later wrong launches or closed panels replay that animation while the player is still choosing a
 * ball on the first step. Reaching the Game phase completes the tutorial, removing both message
 * listeners and the phase subscription.
 */
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.UI.Arkanoid.Spells;
using Welvalin.Balls.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Level.Balls;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Managers;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Tutorial.Behaviour
{
	public sealed class LaunchBallForComboTutorial : ITutorialBehaviour
	{
		private TutorialInfo _tutorialInfo;
		public const int LevelNumber = 2;
		private const int LaunchBallAnimationId = 8;
		/// <summary>
		/// Set on the first SelectBall phase so the info card and animation are shown only once.
		/// </summary>
		private bool _completed;
		private Arkanoid.Level _level;

		public Arkanoid.Level Level
		{
			get
			{
				return _level ? _level : (_level = Object.FindObjectOfType<Arkanoid.Level>());
			}
		}

		public TutorialType Type
		{
			get
			{
				return TutorialType.LaunchBallForCombo;
			}
		}

		public void Init(TutorialInfo info)
		{
			_tutorialInfo = info;
			MessagingSystem.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));
			MessagingSystem.Instance.AddListener(MessageType.WrongBallLaunch, RestartAnimation);
			MessagingSystem.Instance.AddListener(MessageType.ModalPanelClosed, RestartAnimation);
			Level.OnLevelPhaseChanged += LevelPhaseChanged;
		}

		private bool RestartAnimation(IMessage message)
		{
			// All three conditions must hold: level 2, still selecting a ball and still on the
			// first step; otherwise nothing is replayed.
			if (Game.SceneManager.CurrentLevelId != LaunchBallForComboTutorial.LevelNumber)
			{
				return false;
			}
			if (Level.LevelPhase != LevelPhase.SelectBall)
			{
				return false;
			}
			if (!Level.IsFirstStep())
			{
				return false;
			}
			MonoSingleton<TutorialController>.Instance.ShowTutorialAnimation(LaunchBallAnimationId, () =>
			{
			});
			return false;
		}

		private void LevelPhaseChanged(LevelPhase levelPhase)
		{
			// Leaving ball selection for play finishes the tutorial, and OnAfterComplete then
			// unsubscribes this handler so it cannot complete twice.
			if (levelPhase == LevelPhase.Game)
			{
				Complete();
				return;
			}
			if (levelPhase != LevelPhase.SelectBall)
			{
				return;
			}
			if (this._completed)
			{
				return;
			}
			this._completed = true;
			this.Initialize();
		}

		public void Update()
		{
		}

		public void Complete()
		{
			MessagingSystem.Instance.EnqueueMessage(new TutorialCompleteMessage(Type));
			MessagingSystem.Instance.RemoveListener(MessageType.WrongBallLaunch, RestartAnimation);
			MessagingSystem.Instance.RemoveListener(MessageType.ModalPanelClosed, RestartAnimation);
			OnAfterComplete(_tutorialInfo);
		}

		public void OnAfterComplete(TutorialInfo info)
		{
			Level.OnLevelPhaseChanged -= LevelPhaseChanged;
		}
		
		private void Initialize()
		{
			if (Game.SceneManager.CurrentLevelId != LaunchBallForComboTutorial.LevelNumber)
			{
				return;
			}

			// The info card's onComplete is passed to the animation, so the card counts as
			// finished only when the animation ends.
			Level.LevelMessagesManager.Show(LevelMessageType.InfoCard, onComplete =>
			{
				MonoSingleton<TutorialController>.Instance.ShowTutorialAnimation(LaunchBallAnimationId, onComplete);
			});
		}
	}
}
