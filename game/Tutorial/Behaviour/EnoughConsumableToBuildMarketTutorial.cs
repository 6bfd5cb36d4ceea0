/*
 * Leads the player to repair the episode-1 marketplace on the map. Init first finishes
 * MarketplaceAndQuestPanelTutorial. It then starts at once if episode 1 is open, and otherwise
 * waits for an EnterToEpisode message with episode id 1. The steps chain through callbacks: an
 * intro dialog, a camera move to the marketplace, an arrow and mask over it, the repair modal with
 * a finger tap on its build button, and then the marketplace window with a dialog and a finger tap
 * on its first item. If the marketplace is already working or can't be found, the tutorial
 * finishes at once.
 */
using System;
using Welvalin.App;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Managers;
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Quests.Behaviour;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial.Interactable;
using Welvalin.UI;
using UnityEngine;

namespace Welvalin.Tutorial.Behaviour
{
	public class EnoughConsumableToBuildMarketTutorial : ITutorialBehaviour
	{
		private TutorialInfo _tutorialInfo;

		/// <summary>
		/// The offset and size are passed to MaskPanel.Show for the highlight over the marketplace
		/// icon.
		/// </summary>
		private const float MarketplaceMaskOffset = -20f;

		private const int MarketplaceMaskSize = 400;

		private const int OpenedMarketplaceDialogId = 12;

		private const int FinalDialogId = 27;

		public TutorialType Type
		{
			get
			{
				return TutorialType.EnoughConsumableToBuildMarketTutorial;
			}
		}

		private void CompletePrevTutor()
		{
			// The previous tutorial's running behaviour, if any, is completed. Its info is also
			// marked finished, even if it never started.
			ITutorialBehaviour behaviour = MonoSingleton<TutorialController>.Instance.GetBehaviour(TutorialType.MarketplaceAndQuestPanelTutorial);
			if (behaviour != null)
			{
				behaviour.Complete();
			}
			TutorialInfo tutorialInfo = MonoSingleton<TutorialController>.Instance.FindTutorialByType(TutorialType.MarketplaceAndQuestPanelTutorial);
			if (tutorialInfo != null)
			{
				tutorialInfo.ForceFinish();
			}
		}

		public void Init(TutorialInfo info)
		{
			_tutorialInfo = info;
			CompletePrevTutor();
			if (Welvalin.Shared.Scripts.Game.SceneManager.IsEpisodeSceneLoaded() && Welvalin.Shared.Scripts.Game.SceneManager.CurrentEpisodeId == 1)
			{
				ActivateTutorial();
			}
			else
			{
				MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.EnterToEpisode, EnterToEpisodeMessageHandler);
			}
		}

		private void ActivateTutorial()
		{
			MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));
			// Both messages are sent before the working check, so triggers keyed to this type fire
			// even when the tutorial ends right below.
			MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialEventMessage(Type));
			// A marketplace that is already working skips every dialog and finishes the tutorial.
			if (Welvalin.Shared.Scripts.Game.MapManager.GetInteractionObjectByAlias(InteractionObjectAlias.MarketPlaceEpisode1).IsWorking())
			{
				_tutorialInfo.ForceFinish();
				Complete();
				return;
			}
			MonoSingleton<DialogsController>.Instance.ShowDialog(11, delegate
			{
				OnDialogComplete();
			});
		}

		private bool EnterToEpisodeMessageHandler(IMessage msg)
		{
			OpenEpisodeMessage openEpisodeMessage = msg as OpenEpisodeMessage;
			// Other episodes are ignored, and the listener stays for the next episode entry.
			if (openEpisodeMessage.EpisodeId != 1)
			{
				return false;
			}
			ActivateTutorial();
			return false;
		}

		private void OnDialogComplete()
		{
			InteractionObjectBaseController interactionObjectBaseController = Welvalin.Shared.Scripts.Game.MapManager.FindInteractionObjectBaseControllerByAlias(InteractionObjectAlias.MarketPlaceEpisode1);
			if (interactionObjectBaseController == null)
			{
				_tutorialInfo.ForceFinish();
				Complete();
				return;
			}
			ScrollableCamera scrollableCamera = UnityEngine.Object.FindObjectOfType<ScrollableCamera>();
			scrollableCamera.SkipMoveCameraToNextLevel = true;
			// The first callback closes the quest pop-up panel, and the second goes on to select
			// the marketplace.
			scrollableCamera.MoveCameraToTarget(interactionObjectBaseController.IconAnchor, delegate
			{
				UnityEngine.Object.FindObjectOfType<QuestPopUpPanel>().PanelCloseHandler();
			}, true, delegate
			{
				SelectMarketplace(interactionObjectBaseController);
			}, false);
		}

		private void SelectMarketplace(InteractionObjectBaseController building)
		{
			MonoSingleton<QuestArrow>.Instance.Init(building.IconAnchor.position);
			MonoSingleton<QuestArrow>.Instance.Show();
			// Complete runs here, before the repair modal, but the remaining steps still run
			// through their closures. If the player can't afford the repair, the chain stops after
			// the arrow.
			Complete();
			if (Welvalin.Shared.Scripts.Game.Player.EnoughResource(building.Model.Settings.RepairPrice))
			{
				MonoSingleton<MaskPanel>.Instance.Show(building.IconAnchor.position, delegate
				{
					RepairInteractionObjectModal modalWindow = RepairInteractionObjectModal.Show(building.Model);
					SelectButton(modalWindow, building);
				}, MarketplaceMaskOffset, MarketplaceMaskSize);
			}
		}

		private void SelectButton(RepairInteractionObjectModal modalWindow, InteractionObjectBaseController building)
		{
			// Interactable 7 is used as a finger tap on the modal's build button, and the close
			// button is hidden. Its callback opens the marketplace window one second later.
			FingerTapOnBombingSpellButton fingerTapOnBombingSpellButton = (FingerTapOnBombingSpellButton)MonoSingleton<TutorialController>.Instance.GetInterpretableObjectBase(7, delegate
			{
				CoroutineManager.RunWithDelay(delegate
				{
					OpenMarketplaceWindow(building);
				}, 1f);
			});
			modalWindow.CloseButton.gameObject.SetActive(false);
			fingerTapOnBombingSpellButton.SetButton(modalWindow.BuildButton, modalWindow.transform);
		}

		private void OpenMarketplaceWindow(InteractionObjectBaseController building)
		{
			MarketPlaceObjectModal window = MarketPlaceObjectModal.Show(building.Model, false, true);
			window.CloseOnBackgroundClick = false;
			float windowOpenDelay = 0.1f;
			// Input is disabled for the same 0.1 s that the dialog is delayed after the window
			// opens.
			TouchInputSwitcher.DisableInput(Type.ToString(), windowOpenDelay);
			CoroutineManager.RunWithDelay(delegate
			{
				MonoSingleton<DialogsController>.Instance.ShowDialog(OpenedMarketplaceDialogId, delegate
				{
					FingerTapMarketplaceItem fingerTapMarketplaceItem = (FingerTapMarketplaceItem)MonoSingleton<TutorialController>.Instance.GetInterpretableObjectBase(10, delegate
					{
						MonoSingleton<DialogsController>.Instance.ShowDialog(FinalDialogId);
					});
					MarketPlacePositionItem positionItem = window.GetFirstChildWithComponent<MarketPlacePositionItem>().GetComponent<MarketPlacePositionItem>();
					// Background clicks close the window again only once an item has been found
					// for the finger tap.
					if (positionItem != null)
					{
						fingerTapMarketplaceItem.SetMarketplaceItem(positionItem);
						window.CloseOnBackgroundClick = true;
						Complete();
					}
				});
			}, windowOpenDelay);
		}

		public void Update()
		{
		}

		/// <summary>
		/// Can run more than once in one chain (after the arrow and after the item is found). Each
		/// call removes the listener again and force-finishes again.
		/// </summary>
		public void Complete()
		{
			MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.EnterToEpisode, EnterToEpisodeMessageHandler);
			OnAfterComplete(_tutorialInfo);
			_tutorialInfo.ForceFinish();
		}

		public void OnAfterComplete(TutorialInfo info)
		{
		}
	}
}
