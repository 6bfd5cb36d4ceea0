/*
 * Reacts to the level's phase changes for as long as the component is enabled. On Intro it shows
 * the goals panel; when that panel completes, the camera flies out of the cave, either directly on
 * boss levels or after the king's laugh. On Win it can first run a one-shot dialog, then queues
 * the victory comix effect through the level's message manager, and then opens the end-level
 * panel. On boss levels a 3 s or 2 s wait comes before the effect and the panel opens at once. On
 * other levels the effect plays immediately, then the camera flies to the cave and the king's win
 * animation runs before the panel appears after its own delay.
 */
using System;
using System.Collections;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.EndLevelPanel;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Managers;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.UI;
using Welvalin.UI.Arkanoid.Combo;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.Arkanoid
{
	public class LevelPhaseManager : MonoBehaviour
	{
		[SerializeField] private Level _level;

		public Action<Action> DialogActionOnWin { get; set; }

		private ComboBarController _comboBarController;

		private bool _isWinManaged;

		private void OnEnable()
		{
			_level.OnLevelPhaseChanged += LevelOnOnLevelPhaseChanged;
		}

		private void Start()
		{
			_comboBarController = FindObjectOfType<ComboBarController>();
		}

		private void OnDisable()
		{
			_level.OnLevelPhaseChanged -= LevelOnOnLevelPhaseChanged;
		}

		private void LevelOnOnLevelPhaseChanged(LevelPhase levelPhase)
		{
			switch (levelPhase)
			{
				case LevelPhase.Intro:
					ManageIntroPhase();
					break;
				case LevelPhase.Win:
					ManageWinPhase();
					break;
			}
		}

		private void ManageIntroPhase()
		{
			GoalsPanel goalsPanel =
				(GoalsPanel)PanelsManager.Instance
					.GetPanel(ModalPanelType.LevelGoal);
			goalsPanel.Init(_level.GetGoalType(), _level.BricksLeftToWin, () =>
			{
				if (_level.HouseModel.HasBossOnCurrentLevel())
				{
					CameraFlyFromCave();
				}
				else
				{
					_level.KingDecoration.StartLaugh(CameraFlyFromCave);
				}
			});
			goalsPanel.Show();
		}

		private void ManageWinPhase()
		{
			// Win is handled at most once per component instance; repeated Win notifications are
			// ignored.
			if (_isWinManaged)
			{
				return;
			}

			_isWinManaged = true;

			Action onCompleteDialog;
			if (_level.HouseModel.HasBossOnCurrentLevel())
			{
				// Read when Win arrives, not when the dialog ends: a playing combo animation gives
				// a 3 s wait before the effect, otherwise 2 s.
				bool isPlayingAnimation = _comboBarController != null && _comboBarController.IsPlayingAnimation;
				onCompleteDialog = () =>
				{
					StartCoroutine(ShowVictoryComixEffectWithAction(() =>
					{
						ShowEndLevelPanel(false);
					}, isPlayingAnimation ? 3f : 2f));
				};
			}
			else
			{
				onCompleteDialog = () =>
				{
					StartCoroutine(ShowVictoryComixEffectWithAction(() =>
					{
						_level.FlyingCameraController.FlyToCave(() =>
						{
							_level.KingDecoration.StartUserWin(() => { ShowEndLevelPanel(); });
						});
					}));
				};
			}

			if (DialogActionOnWin != null)
			{
				DialogActionOnWin(onCompleteDialog);
				// Cleared so a dialog registered for the win runs only once.
				DialogActionOnWin = null;
			}
			else
			{
				onCompleteDialog();
			}
		}

		private IEnumerator ShowVictoryComixEffectWithAction(Action onCompleteCallback, float delay = 0f)
		{
			yield return new WaitForSeconds(delay);
			// onComplete frees the message manager's slot before the caller's continuation runs,
			// so queued messages can proceed.
			_level.LevelMessagesManager.Show(LevelMessageType.ComixEffect,
				onComplete => { _level.ComixEffectManager.ShowVictory(() => { onComplete?.Invoke(); onCompleteCallback(); }, 0f); });
		}

		private void CameraFlyFromCave()
		{
			_level.FlyingCameraController.FlyFromCave();
		}

		private void ShowEndLevelPanel(bool withPanelDelay = true)
		{
			EndLevelPanel.EndLevelPanel endLevel =
				(EndLevelPanel.EndLevelPanel)PanelsManager.Instance.GetPanel(
					ModalPanelType.EndLevel);
			// Boss levels pass false and the panel shows with no delay; otherwise it waits
			// endLevel.DelayOnWin seconds.
			CoroutineManager.RunWithDelay(() =>
			{
				endLevel.Init(true);
				PanelsManager.Instance.ShowPanel(endLevel, null, true);
			}, withPanelDelay ? endLevel.DelayOnWin : 0f);
		}
	}
}
