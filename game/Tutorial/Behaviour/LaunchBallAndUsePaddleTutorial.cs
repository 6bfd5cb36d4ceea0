/*
 * Runs the first-level tutorial that teaches launching the ball and moving the paddle. Init starts
 * the level, subscribes to level-complete and wrong-launch messages, announces activation and,
 * only on level 1, strips the level down: no pause button, spells, ball picker or bonus drops. A
 * delayed launch animation follows, every brick is watched for its first damage to trigger a
 * one-time dialog that pauses the balls and hides the paddle, and completing level 1 finishes the
 * tutorial and removes both listeners.
 */
using System.Linq;
using Welvalin.App;
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.FingerPaddle;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.Balls.Enums;
using Welvalin.Bricks;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Managers;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;
using Welvalin.UI.Arkanoid.Pause;
using UnityEngine;

namespace Welvalin.Tutorial.Behaviour
{
	public sealed class LaunchBallAndUsePaddleTutorial : ITutorialBehaviour
	{
		private TutorialInfo _tutorialInfo;
		private Arkanoid.Level _level;
		/// <summary>
		/// Guards the brick-damage dialog so it runs once even if several bricks are damaged before
		/// the handlers are detached.
		/// </summary>
		private bool _isBrickDamaged;
		private const int LaunchBallAnimationId = 1;
		private const float LaunchAnimationDelay = 1.7f;
		private PauseModalController _pauseModalController;
		private FingerPaddleController _fingerPaddleController;

		private Arkanoid.Level Level
		{
			get
			{
				return _level ? _level : (_level = Object.FindObjectOfType<Arkanoid.Level>());
			}
		}

		private PauseModalController PauseModalController
		{
			get
			{
				return this._pauseModalController
					? this._pauseModalController
					: (this._pauseModalController = Object.FindObjectOfType<PauseModalController>());
			}
		}

		private FingerPaddleController FingerPaddleController {
			get
			{
				return _fingerPaddleController
					? _fingerPaddleController
					: (_fingerPaddleController = Object.FindObjectOfType<FingerPaddleController>());
			}
		}

		public TutorialType Type
		{
			get
			{
				return TutorialType.LaunchBallAndUsePaddleTutorial;
			}
		}

		public void Init(TutorialInfo info)
		{
			Level.StartLevelWithEffect(true);
			_tutorialInfo = info;
			MessagingSystem.Instance.AddListener(MessageType.LevelComplete, LevelCompleteHandler);
			MessagingSystem.Instance.AddListener(MessageType.WrongBallLaunch, OnWrongBallLaunch);
			MessagingSystem.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));
			Initialize();
		}

		/// <summary>
		/// Each wrong launch replays the launch animation; the empty callback means nothing follows
		/// it.
		/// </summary>
		private bool OnWrongBallLaunch(IMessage message)
		{
			MonoSingleton<TutorialController>.Instance.ShowTutorialAnimation(LaunchBallAnimationId, () =>
			{
			});
			return false;
		}

		private bool LevelCompleteHandler(IMessage message)
		{
			var msg = (LevelCompleteMessage) message;
			// Only completing level 1 finishes the tutorial; other levels leave the listeners in
			// place.
			if (msg.LevelId == 1)
			{
				Complete();	
			}
			return false;
		}

		public void Update()
		{
		}

		public void Complete()
		{
			MessagingSystem.Instance.RemoveListener(MessageType.LevelComplete, LevelCompleteHandler);
			MessagingSystem.Instance.RemoveListener(MessageType.WrongBallLaunch, OnWrongBallLaunch);
			MessagingSystem.Instance.EnqueueMessage(new TutorialCompleteMessage(Type));
		}

		public void OnAfterComplete(TutorialInfo info)
		{
		}

		private void Initialize()
		{
			// On any level other than 1 only the listeners from Init stay active, so the level is
			// left unmodified.
			if (Game.SceneManager.CurrentLevelId != 1)
			{
				return;
			}
			PauseModalController.HidePauseButtonByTutorial();

			foreach (var spellController in Level.SpellControllers)
			{
				spellController.gameObject.SetActive(false);
			}
			var ballController = Object.FindObjectOfType<Welvalin.Level.Scenes.Scripts.BallController>();
			ballController.gameObject.SetActive(false);
			Level.BonusManager.SetCanDropBonuses(false);
			// Each brick gets the same handler; OnBrickDamagedHandler removes it from all of them
			// after the first hit.
			Level.Bricks.ForEach(x => x.OnDamaged += OnBrickDamagedHandler);
			DevToDevController.Instance.SendNpe_TutorialLog("TutorDialog1", true);
			// The launch animation waits LaunchAnimationDelay, 1.7 seconds, after the level starts
			// with its effect.
			CoroutineManager.RunWithDelay(() =>
			{
				MonoSingleton<TutorialController>.Instance.ShowTutorialAnimation(LaunchBallAnimationId, () =>
				{
					DevToDevController.Instance.SendNpe_TutorialLog("TutorDialog1", false);
				});
			}, LaunchAnimationDelay);
		}

		private void OnBrickDamagedHandler(Brick brick)
		{
			if (_isBrickDamaged)
			{
				return;
			}

			_isBrickDamaged = true;
			Level.Bricks.ForEach(x => x.OnDamaged -= OnBrickDamagedHandler);
			DevToDevController.Instance.SendNpe_TutorialLog("TutorDialog2", true);
			// onComplete is called on both paths below, after the balls are unpaused and the
			// paddle is shown again, so the level message finishes either way.
			Level.LevelMessagesManager.Show(LevelMessageType.Dialog, onComplete =>
			{
				Level.Balls.ForEach(b => b.Pause());
				FingerPaddleController.HidePaddle();
				// Uses the tutorial's dialog with id 5 for its animation; when there is none, play
				// resumes at once without an animation.
				var dialogValue = _tutorialInfo.Dialogs.FirstOrDefault(d => d.DialogId == 5);
				if (dialogValue != null)
				{
					MonoSingleton<TutorialController>.Instance.ShowTutorialAnimation(dialogValue.AnimationId, () =>
					{
						DevToDevController.Instance.SendNpe_TutorialLog("TutorDialog2", false);
						Level.Balls.ForEach(b => b.Unpause());
						FingerPaddleController.ShowPaddle();
						onComplete();
					});
					return;
				}
				Level.Balls.ForEach(b => b.Unpause());
				FingerPaddleController.ShowPaddle();
				onComplete();
			});
		}
	}
}
