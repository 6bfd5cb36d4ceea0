/*
 * Runs the bombing-spell tutorial inside a level. Init hides the spell button and listens for
 * destroyed bricks. When three or fewer bricks remain, it pauses the level for the first dialog,
 * then reveals the spell and points a finger tap at its button. When no bricks are left, it stops
 * listening and hands the final dialog to LevelPhaseManager as the win action. Complete runs when
 * that dialog closes. Level and LevelPhaseManager are found lazily in the scene, and Level is
 * looked up again on each EnterToLevel message.
 */
using System;
using System.Linq;
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Managers;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using Welvalin.Tutorial.Interactable;
using Welvalin.UI.Arkanoid.Spells;
using UnityEngine;

namespace Welvalin.Tutorial.Behaviour
{
	public class BombingSpellTutorial : ITutorialBehaviour
	{
		private TutorialInfo _tutorialInfo;

		private Welvalin.Arkanoid.Level _level;

		private LevelPhaseManager _levelPhaseManager;

		private bool _firstPartCompleted;

		private BombingSpellController _bombingSpell;

		private const int FirstDialogId = 8;

		private const int LastDialogId = 9;

		private Welvalin.Arkanoid.Level Level
		{
			get
			{
				// Looked up once and cached. EnterToLevelHandler replaces the cached value when a
				// level is entered.
				return _level ?? (_level = UnityEngine.Object.FindObjectOfType<Welvalin.Arkanoid.Level>());
			}
			set
			{
				_level = value;
			}
		}

		private LevelPhaseManager LevelPhaseManager
		{
			get
			{
				return _levelPhaseManager ?? (_levelPhaseManager = UnityEngine.Object.FindObjectOfType<LevelPhaseManager>());
			}
			set
			{
				_levelPhaseManager = value;
			}
		}

		public TutorialType Type
		{
			get
			{
				return TutorialType.BombingSpellTutorial;
			}
		}

		public void Init(TutorialInfo info)
		{
			_tutorialInfo = info;
			_bombingSpell = (BombingSpellController)Level.GetSpellControllerByCategory(SpellCategory.Bombing);
			// The button stays hidden until the first dialog's handler calls ShowForTutorial.
			_bombingSpell.HideForTutorial();
			MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.BrickDestroyed, BrickDestroyedHandler);
			MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.EnterToLevel, EnterToLevelHandler);
			// TutorActivatedTrigger instances for this type listen for this message.
			MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));
		}

		public void Update()
		{
		}

		public void Complete()
		{
			MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.EnterToLevel, EnterToLevelHandler);
			MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.BrickDestroyed, BrickDestroyedHandler);
			MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialCompleteMessage(Type));
			OnAfterComplete(_tutorialInfo);
		}

		public void OnAfterComplete(TutorialInfo info)
		{
		}

		private bool EnterToLevelHandler(IMessage message)
		{
			Level = UnityEngine.Object.FindObjectOfType<Welvalin.Arkanoid.Level>();
			return false;
		}

		private void StartLastDialog(Action onDialogEnded)
		{
			// After one second the dialog is queued through LevelMessagesManager with the level
			// paused. When it closes, the tutorial completes, the level resumes, and then the
			// message's onComplete and the caller's onDialogEnded run, in that order.
			CoroutineManager.RunWithDelay(delegate
			{
				Level.LevelMessagesManager.Show(LevelMessageType.Dialog, delegate(Action onComplete)
				{
					Level.Pause();
					MonoSingleton<DialogsController>.Instance.ShowDialog(LastDialogId, delegate
					{
						Complete();
						Level.Unpause();
						onComplete();
						onDialogEnded();
					});
				});
			}, 1f);
		}

		private bool BrickDestroyedHandler(IMessage message)
		{
			// The empty check comes first, so the last brick always reaches the final-dialog
			// branch, even if the first part never ran. Example: 3 bricks left shows the first
			// dialog, and 0 left sets up the last one.
			if (Level.GetBricks().Length <= 0)
			{
				MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.BrickDestroyed, BrickDestroyedHandler);
				LevelPhaseManager.DialogActionOnWin = StartLastDialog;
			}
			else if (Level.GetBricks().Length <= 3)
			{
				// The count stays at or below three for every later brick, so this flag keeps the
				// first dialog to a single showing.
				if (_firstPartCompleted)
				{
					return false;
				}
				_firstPartCompleted = true;
				Level.LevelMessagesManager.Show(LevelMessageType.Dialog, delegate(Action onComplete)
				{
					Level.Pause();
					MonoSingleton<DialogsController>.Instance.ShowDialog(FirstDialogId, delegate(int dialogId)
					{
						TutorialInfo.DialogValue dialogValue = _tutorialInfo.Dialogs.FirstOrDefault((TutorialInfo.DialogValue d) => d.DialogId == dialogId);
						// If the closed dialog's id has no entry in the tutorial's Dialogs list,
						// or the spell is missing, the level simply resumes and no finger tap is
						// shown.
						if (dialogValue == null || _bombingSpell == null)
						{
							Level.Unpause();
							onComplete();
						}
						else
						{
							Level.CanShowSpells = true;
							_bombingSpell.ShowForTutorial();
							// The dialog entry's AnimationId picks the finger-tap object. Its
							// callback starts the spell button animation and resumes the level.
							FingerTapOnBombingSpellButton fingerTapOnBombingSpellButton = (FingerTapOnBombingSpellButton)MonoSingleton<TutorialController>.Instance.GetInterpretableObjectBase(dialogValue.AnimationId, delegate
							{
								_bombingSpell.ActivateSpellButtonAnimator();
								Level.Unpause();
								// Level.Unpause runs first, and then every ball is paused again,
								// so the level resumes with its balls held still.
								foreach (Ball ball in Level.Balls)
								{
									ball.Pause();
								}
								onComplete();
							});
							fingerTapOnBombingSpellButton.SetButton(_bombingSpell.Button, _bombingSpell.transform);
						}
					});
				});
			}
			return false;
		}
	}
}
