/*
 * Reacts to the first destroyed brick. It freezes all balls, hides the finger paddle and shows a
 * dialog. It then plays a tutorial animation through the level message queue, and afterwards
 * unpauses the balls and shows the paddle again. The start and end of this step are logged to
 * DevToDevController under the same label. The tutorial completes on LevelComplete, which removes
 * both listeners.
 */
using System;
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.FingerPaddle;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using UnityEngine;

namespace Welvalin.Tutorial.Behaviour
{
	public sealed class DrawPaddleAboveTheHole : ITutorialBehaviour
	{
		private const int DialogId = 29;

		private const int TutorialAnimationId = 11;

		private TutorialInfo _tutorialInfo;

		private Welvalin.Arkanoid.Level _level;

		/// <summary>
		/// Only the first destroyed brick starts the dialog; later ones are ignored.
		/// </summary>
		private bool _isBrickDestroyed;

		private FingerPaddleController _fingerPaddleController;

		private Welvalin.Arkanoid.Level Level
		{
			get
			{
				// Unity's bool conversion is false for a destroyed object, so a Level from an
				// unloaded scene is looked up again.
				if (_level)
				{
					return _level;
				}
				return _level = UnityEngine.Object.FindObjectOfType<Welvalin.Arkanoid.Level>();
			}
		}

		private FingerPaddleController FingerPaddleController
		{
			get
			{
				if (_fingerPaddleController != null)
				{
					return _fingerPaddleController;
				}
				return _fingerPaddleController = UnityEngine.Object.FindObjectOfType<FingerPaddleController>();
			}
		}

		public TutorialType Type
		{
			get
			{
				return TutorialType.DrawPaddleAboveTheHole;
			}
		}

		public void Init(TutorialInfo info)
		{
			_tutorialInfo = info;
			MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.BrickDestroyed, BrickDestroyedHandler);
			MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.LevelComplete, LevelCompleteHandler);
			// Lets any TutorActivatedTrigger for this type fire.
			MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));
		}

		private bool LevelCompleteHandler(IMessage message)
		{
			Complete();
			return false;
		}

		public void Update()
		{
		}

		public void Complete()
		{
			MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.BrickDestroyed, BrickDestroyedHandler);
			MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.LevelComplete, LevelCompleteHandler);
			MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialCompleteMessage(Type));
			OnAfterComplete(_tutorialInfo);
		}

		public void OnAfterComplete(TutorialInfo info)
		{
		}

		private bool BrickDestroyedHandler(IMessage message)
		{
			if (_isBrickDestroyed)
			{
				return false;
			}
			// Set before the dialog opens, so bricks destroyed while it is showing don't start it
			// again.
			_isBrickDestroyed = true;
			Level.Balls.ForEach(delegate(Ball b)
			{
				b.Pause();
			});
			FingerPaddleController.HidePaddle();
			MonoSingleton<DialogsController>.Instance.ShowDialog(DialogId, delegate
			{
				ShowAnimation();
			});
			// true marks the start of this step; the matching false is sent after the animation
			// ends.
			MonoSingleton<DevToDevController>.Instance.SendNpe_TutorialLog("TutorDialog4", true);
			return false;
		}

		private void ShowAnimation()
		{
			// The animation runs as a Dialog level message. Its onComplete is called last, after
			// the balls resume and the paddle is shown.
			Level.LevelMessagesManager.Show(LevelMessageType.Dialog, delegate(Action onComplete)
			{
				MonoSingleton<TutorialController>.Instance.ShowTutorialAnimation(TutorialAnimationId, delegate
				{
					MonoSingleton<DevToDevController>.Instance.SendNpe_TutorialLog("TutorDialog4", false);
					Level.Balls.ForEach(delegate(Ball b)
					{
						b.Unpause();
					});
					FingerPaddleController.ShowPaddle();
					onComplete();
				});
			});
		}
	}
}
