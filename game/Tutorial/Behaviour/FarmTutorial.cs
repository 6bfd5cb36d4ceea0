/*
 * Drives the farm tutorial that begins when the clean-level modal opens. Init either
 * force-finishes the step, when TutorialController.IsLevelProgressOverfulfilled reports the player
 * is already past it, or waits for a ModalPanelStartShow message for CleanLevelPanel. From there a
 * chain of delayed callbacks runs in order: mask the modal, show the first dialog, close the
 * modal, briefly block touch input, stock and highlight the farm, wait for the player to tap it,
 * then move the camera to the level being repaired and show the second dialog.
 */
using Welvalin.App;
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Managers;
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using Welvalin.UI.CleanLevelModal;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.Tutorial.Behaviour
{
	public sealed class FarmTutorial : ITutorialBehaviour
	{
		private TutorialInfo _tutorialInfo;
		private Arkanoid.Level _level;
		public const int LevelToRepair = 5;
		private const int FirstDialogId = 21;
		private const int SecondDialogId = 22;
		private const float FarmMaskOffset = -19f;
		private const int FarmMaskSize = 400;
		/// <summary>
		/// Resources the farm is made to hold when the tutorial reveals it.
		/// </summary>
		private const int FarmAmount = 50;
		/// <summary>
		/// Shared tag so the DisableInput and EnabledInput calls refer to the same input lock.
		/// </summary>
		private const string InputDisableTag = "FarmTutorial";

		private EpisodeSceneController _episodeSceneController;
		/// <summary>
		/// Uses Unity's overloaded truth test, so a destroyed controller counts as missing and is
		/// looked up again with FindObjectOfType.
		/// </summary>
		private EpisodeSceneController EpisodeSceneController
		{
			get
			{
				return _episodeSceneController
					? _episodeSceneController
					: (_episodeSceneController = Object.FindObjectOfType<EpisodeSceneController>());
			}
		}

		private ScrollableCamera _scrollableCamera;
		private ScrollableCamera ScrollableCamera
		{
			get
			{
				return _scrollableCamera
					? _scrollableCamera
					: (_scrollableCamera = Object.FindObjectOfType<ScrollableCamera>());
			}
		}

		public TutorialType Type
		{
			get
			{
				return TutorialType.UseFarm;
			}
		}

		public void Init(TutorialInfo info)
		{
			_tutorialInfo = info;
			if (TutorialController.IsLevelProgressOverfulfilled(info))
			{
				_tutorialInfo.ForceFinish();
				return;
			}
			MessagingSystem.Instance.AddListener(MessageType.ModalPanelStartShow, OnModalPanelOpened);
			MessagingSystem.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));
		}

		private bool OnModalPanelOpened(IMessage message)
		{
			var postGameModalMessage = (ModalPanelStartShowMessage)message;
			// Other panel openings are ignored and the listener stays registered until the
			// clean-level panel appears.
			if (postGameModalMessage.ModalPanelType != ModalPanelType.CleanLevelPanel)
			{
				return false;
			}
			// Unsubscribes first so a later opening of the same panel cannot start the sequence a
			// second time.
			MessagingSystem.Instance.RemoveListener(MessageType.ModalPanelStartShow, OnModalPanelOpened);
			ShowTutorialMaskAndStartDialog();
			DevToDevController.Instance.SendNpe_TutorialLog("TutorDialog5", true);
			return false;
		}

		public void Update()
		{
		}

		public void Complete()
		{
			MessagingSystem.Instance.EnqueueMessage(new TutorialCompleteMessage(Type));
			DevToDevController.Instance.SendNpe_TutorialLog("TutorDialog5", false);
		}

		public void OnAfterComplete(TutorialInfo info)
		{
		}

		private void ShowTutorialMaskAndStartDialog()
		{
			// The cast expects the panel registered as CleanLevelPanel to be a CleanLevelModal.
			var cleanLevelModal = (CleanLevelModal)PanelsManager.Instance.GetPanel(ModalPanelType.CleanLevelPanel);
			cleanLevelModal.ShowTutorialMask(true);
			// Background clicks are blocked while the mask and dialog are up and re-enabled in the
			// dialog callback before the modal is closed.
			cleanLevelModal.CloseOnBackgroundClick = false;
			CoroutineManager.RunWithDelay(() =>
			{
				MonoSingleton<DialogsController>.Instance.ShowDialog(FirstDialogId, dialogId =>
				{
					cleanLevelModal.ShowTutorialMask(false);
					cleanLevelModal.CloseOnBackgroundClick = true;
					cleanLevelModal.Close(true);
					const float coverSceneDelay = 0.5f;
					// Input stays off for the same half second that passes before
					// UnlockAndSelectFarm runs.
					TouchInputSwitcher.DisableInput(InputDisableTag, coverSceneDelay);
					CoroutineManager.RunWithDelay(UnlockAndSelectFarm, coverSceneDelay);
				});
			}, 2f);
		}

		private void UnlockAndSelectFarm()
		{
			var farm = (FarmController)Game.MapManager.FindInteractionObjectBaseControllerByAlias(InteractionObjectAlias.ElixirFarmEpisode1);

			farm.Model.SetDamaged();
			farm.Model.SetWorking();

			var model = (Map.InteractionObjects.Models.FarmObject) farm.Model;
			var resources = FarmAmount;
			// Backdates the last harvest so the farm holds FarmAmount resources now; with
			// ResourcesPerMinute of 10 this gives 50 * 60 / 10 = 300 seconds subtracted from the
			// current timestamp.
			var elapsedTime = resources * 60 / model.GetSettings().ResourcesPerMinute;
			model.LastFarmTime = Game.CurrentUnixTimestamp() - elapsedTime;
			TouchInputSwitcher.EnabledInput(InputDisableTag);
			
			// The arrow and the mask are placed only after the camera reaches the farm, because
			// both use the icon anchor's position at that moment.
			ScrollableCamera.MoveCameraToTarget(farm.IconAnchor, null, true, () =>
			{
				MonoSingleton<QuestArrow>.Instance.Init(farm.IconAnchor.position);
				MonoSingleton<QuestArrow>.Instance.Show();
				MonoSingleton<MaskPanel>.Instance.Show(farm.IconAnchor.position, () =>
				{
					farm.OnWorkingTap();
					CoroutineManager.RunWithDelay(FocusOnHouseAndStartDialog, 1f);
				}, FarmMaskOffset, FarmMaskSize);
			});
			// Complete runs straight after the camera move starts, not after the tap, so the
			// completion message is queued before the player acts.
			Complete();
		}

		private void FocusOnHouseAndStartDialog()
		{
			// LevelToRepair is used directly as the index into LevelControllers.
			LevelController fifthLevel = EpisodeSceneController.LevelControllers[LevelToRepair];
			ScrollableCamera.MoveCameraToTarget(fifthLevel.View.IconAnchorTransform, null, true, () =>
			{
				MonoSingleton<DialogsController>.Instance.ShowDialog(SecondDialogId);
			});
		}
	}
}
