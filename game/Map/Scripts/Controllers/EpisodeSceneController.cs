/*
 * Runs the episode map scene. Awake indexes every active LevelController by Id, and OnEnable
 * subscribes to finger taps, quest selection changes and four messaging-system message types.
 * Start enters episode music, saves, and places the level cursor. A tap on the "MapLevel" layer
 * either opens the start-level modal after a short delay or shows a cleaning modal or status
 * popup. A LevelCleaned message runs a strictly chained sequence while touch input is disabled
 * under one tag: an optional external hook, an optional portal update, finish-cleaning animation,
 * house reveal, and a camera move to the next level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using I2.Loc;
using Lean.Touch;
using Welvalin.App;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Levels;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Map.ScriptableObjects;
using Welvalin.Music;
using Welvalin.Quests;
using Welvalin.Quests.Behaviour;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Helpers;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using Welvalin.UI.CleanLevelModal;
using Welvalin.UI.StartLevelPopUp;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.Map.Scripts.Controllers
{
    public class EpisodeSceneController : MonoBehaviour
    {
        [SerializeField]
        private int _episodeId;
        [SerializeField]
        private EpisodeConfig _episodeConfig;
        [SerializeField]
        private Canvas _worldSpaceCanvas;
        [SerializeField]
        private LevelCursor _levelCursor;
        private ScrollableCamera _scrollableCamera;
        /// <summary>
        /// Keyed by LevelController.Id and filled with Add, so two controllers sharing an Id make
        /// Awake throw. GetNextLevelController looks up Id + 1 here.
        /// </summary>
        private readonly Dictionary<int, LevelController> _levelControllers = new Dictionary<int, LevelController>();
        private bool _canShowLevelStartModal;
        /// <summary>
        /// Starts true and is cleared in OnDisable, so the daily chest auto-collect in
        /// OnDialogCompleted only fires during this component's first enabled period; re-enabling
        /// the same instance keeps it false.
        /// </summary>
        private bool _sessionFirstEpisodeOpen = true;
        private PortalController _portalController;
        
        /// <summary>
        /// The same tag must be passed to DisableInput and EnabledInput, or the cleaning sequence's
        /// input lock is never released.
        /// </summary>
        private const string DisabledTag = "CleaningLevel";

        /// <summary>
        /// One-shot hook that receives the continuation of the cleaning sequence and decides when
        /// to run it; if it never invokes the continuation, input stays disabled under DisabledTag.
        /// </summary>
        public Action<Action> RepairDialogAction { get; set; } = null;

        public Canvas WorldSpaceCanvas => _worldSpaceCanvas;

        public int EpisodeId => _episodeId;

        public EpisodeConfig EpisodeConfig => _episodeConfig;

        public Dictionary<int, LevelController> LevelControllers => _levelControllers;

        /// <summary>
        /// Lazily found and cached; Unity's overloaded bool check triggers a new search if the
        /// cached object was destroyed.
        /// </summary>
        public ScrollableCamera ScrollableCamera => _scrollableCamera ? _scrollableCamera : (_scrollableCamera = FindObjectOfType<ScrollableCamera>());

        private PortalController PortalController => _portalController ? _portalController : (_portalController = FindObjectOfType<PortalController>());

        private LevelCursor LevelCursor => _levelCursor;

        /// <summary>
        /// Linear scan of the configured prefabs: the first entry with a matching type wins, and
        /// null is returned when none matches.
        /// </summary>
        public Transform GetHouseAnimationPrefabByType(HouseAnimationType houseAnimationType)
        {
            for (var i = 0; i < EpisodeConfig.HouseAnimationPrefabs.Length; i++)
            {
                if (EpisodeConfig.HouseAnimationPrefabs[i].HouseAnimationType == houseAnimationType)
                {
                    return EpisodeConfig.HouseAnimationPrefabs[i].Prefab;
                }
            }

            return null;
        }

        private void Awake()
        {
            // FindObjectsOfType returns only active objects, so levels inactive at Awake are never
            // indexed and cannot be tapped-through to a next level or cleaned here.
            var levelControllers = FindObjectsOfType<LevelController>();
            foreach (var levelController in levelControllers)
            {
                _levelControllers.Add(levelController.Id, levelController);
            }

            _canShowLevelStartModal = true;
        }

        private void OnEnable()
        {
            LeanTouch.OnFingerTap += OnTap;
            MonoSingleton<QuestController>.Instance.QuestManager.OnSelectedQuestChanged += QuestSelectedQuestChanged;
            // Not null-checked, so the scene must contain a ResourceController or OnEnable throws.
            var ressourceController = FindObjectOfType<ResourceController>();
            ressourceController.Show(true);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.SplashScreeOpen, MessageHandler);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.DialogNothingToShow, OnDialogCompleted);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.DialogComplete, OnDialogCompleted);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.LevelCleaned, HandleLevelCleanedMessage);
        }
        
        private void Start()
        {
            MonoSingleton<MusicController>.Instance.EnterToEpisode();
            // SetLevelCursor relies on the dictionary already filled in Awake.
            SaveManager.SaveAll();
            SetLevelCursor();
        }

        private void OnDisable()
        {
            LeanTouch.OnFingerTap -= OnTap;

            // The singletons are null-checked here, unlike in OnEnable, so unsubscribing tolerates
            // their absence.
            if (MonoSingleton<MessagingSystem>.Instance != null)
            {
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.SplashScreeOpen, MessageHandler);
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.DialogNothingToShow, OnDialogCompleted);
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.DialogComplete, OnDialogCompleted);
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.LevelCleaned, HandleLevelCleanedMessage);
            }

            if (MonoSingleton<QuestController>.Instance != null&& MonoSingleton<QuestController>.Instance.QuestManager!=null)
            {
                MonoSingleton<QuestController> .Instance.QuestManager.OnSelectedQuestChanged -= QuestSelectedQuestChanged;
            }

            _sessionFirstEpisodeOpen = false;
        }

        /// <summary>
        /// The cursor goes to the first view, in dictionary enumeration order, whose
        /// NeedToShowCursor is true; at most one view gets it, and none if no view asks.
        /// </summary>
        private void SetLevelCursor()
        {
            foreach (var levelController in LevelControllers.Values)
            {
                if (!levelController.View.NeedToShowCursor())
                {
                    continue;
                }

                LevelCursor.Show(levelController.View);
                return;
            }
        }

        /// <summary>
        /// Recalculates house statuses before anything else so the later steps see the updated
        /// state. If this scene has no controller for the cleaned house's Id, the handler stops
        /// before locking input. Otherwise input is re-enabled only at the end of OnAfterShowHouse.
        /// </summary>
        private bool HandleLevelCleanedMessage(IMessage message)
        {
            var levelCleanedMessage = (LevelCleanedMessage) message;
            Game.MapManager.RecalculateHouseStatuses();
            if (!LevelControllers.TryGetValue(levelCleanedMessage.HouseModel.Settings.Id, out var cleanedLevelController))
            {
                return false;
            }
            
            TouchInputSwitcher.DisableInput(DisabledTag);

            // Both branches end in StartFinishingCleaning; the portal branch just runs its
            // coroutine first and finishes cleaning from its callback.
            Action action = () =>
            {
                if (PortalController.IsStateCanBeUpdated())
                {
                    StartCoroutine(PortalController.UpdateState(() =>
                    {
                        StartFinishingCleaning(cleanedLevelController);
                    }, cleanedLevelController.transform));
                }
                else
                {
                    StartFinishingCleaning(cleanedLevelController);
                }
            };

            if (RepairDialogAction != null)
            {
                RepairDialogAction.Invoke(action);
                RepairDialogAction = null; //send once
            }
            else
            {
                action();
            }
            
            return false;
        }

        /// <summary>
        /// Each step starts from the previous coroutine's callback: hide cursor, FinishCleaning,
        /// ShowHouse, then OnAfterShowHouse, so the order cannot overlap.
        /// </summary>
        private void StartFinishingCleaning(LevelController cleanedLevelController)
        {
            LevelCursor.Hide();

            StartCoroutine(cleanedLevelController.View.FinishCleaning(() =>
            {
                RunAfterFinishCleaning(cleanedLevelController);
            }));
        }
        
        private void RunAfterFinishCleaning(LevelController cleanedLevelController)
        {
            StartCoroutine(cleanedLevelController.View.ShowHouse(()=>
            {
                OnAfterShowHouse(cleanedLevelController);
            }));
        }

        /// <summary>
        /// With no level at Id + 1, input is released immediately. Otherwise the cursor is shown
        /// and input released only in the camera move's completion callback.
        /// </summary>
        private void OnAfterShowHouse(LevelController cleanedLevelController)
        {
            var nextLevelController = cleanedLevelController.GetNextLevelController();
            if (nextLevelController == null)
            {
                TouchInputSwitcher.EnabledInput(DisabledTag);
                return;
            }
            
            ScrollableCamera.MoveCameraToTarget(nextLevelController.View.IconAnchorTransform, null, false, ()=>
            {
                LevelCursor.Show(nextLevelController.View, true);
                TouchInputSwitcher.EnabledInput(DisabledTag);
            });
        }

        /// <summary>
        /// Registered for both DialogNothingToShow and DialogComplete. A completed dialog proceeds
        /// only if it is found and its activation type is EnterToEpisode; DialogNothingToShow skips
        /// that check. The daily chest is then collected when this is the first open and the chest
        /// is ready.
        /// </summary>
        private bool OnDialogCompleted(IMessage message)
        {
            if (message.Type == MessageType.DialogComplete)
            {
                // check activation type of dialog
                var dialogCompleteMessage = (Welvalin.EventSystem.Messages.Dialogs.DialogCompleteMessage) message;
                var dialog = MonoSingleton<DialogsController>.Instance.FindDialogById(dialogCompleteMessage.DialogId);
                if (dialog == null || dialog.ActivationType != MessageType.EnterToEpisode)
                {
                    return false;
                }
            }

            if (_sessionFirstEpisodeOpen && Game.MapManager.DailyChest.IsReadyToOpen())
            {
                Game.MapManager.DailyChest.TryCollectReward(false);
            }
            return false;
        }

        private void OnTap(LeanFinger finger)
        {
            if (finger.IsOverGui)
            {
                return;
            }

            // Raycasts at unlimited distance against the "MapLevel" layer only, then takes the
            // LevelController from the hit object's parents.
            if (!Physics.Raycast(finger.GetRay(), out var hit, float.PositiveInfinity, TouchHelper.LayerMaskByName("MapLevel")))
            {
                return;
            }

            var levelController = hit.transform.GetComponentInParent<LevelController>();
            if (levelController == null)
            {
                return;
            }
            
            // The camera move and tap animation happen whether or not the level is playable.
            ScrollableCamera.MoveCameraToTarget(levelController.View.IconAnchorTransform);

            levelController.View.PlayTapAnimation();

            if (levelController.HouseModel.IsAllowedToPlay())
            {
                RuntimeManager.PlayOneShot("event:/UI/button_press", transform.position);
                SelectLevel(levelController.HouseModel);
            }
            else
            {
                // Both coroutines wait 0.2 s first; a cleaning house gets the cleaning modal, any
                // other unplayable house gets a status popup.
                StartCoroutine(levelController.HouseModel.IsCleaning() 
                    ? levelController.OpenCleaningLevelModalWithDelay()
                    : levelController.ShowPopup());
            }
        }

        /// <summary>
        /// On SplashScreeOpen, announces this episode by its EpisodeId and sends the selected
        /// quest, if any, to its target.
        /// </summary>
        private bool MessageHandler(IMessage message)
        {
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new OpenEpisodeMessage(EpisodeId));
            MonoSingleton<QuestController>.Instance.QuestManager.SelectedQuest?.GoToTarget(this);

            return false;
        }

        private void QuestSelectedQuestChanged(Quest quest)
        {
            // A null selection is ignored; otherwise the manager's current SelectedQuest is used
            // rather than the parameter.
            if (quest == null)
            {
                return;
            }
            
            MonoSingleton<QuestController>.Instance.QuestManager.SelectedQuest?.GoToTarget(this);
        }

        private IEnumerator ShowStartLevelPanelWithDelay(Houses.Models.HouseModel level, float delay)
        {
            yield return new WaitForSeconds(delay);
            StartLevelModal.Open(level, true);
        }

        /// <summary>
        /// Public and re-checks IsAllowedToPlay, so outside callers are gated too. CurrentEpisodeId
        /// comes from the house settings, not _episodeId. Trace for a playable tap: the button
        /// sound plays, SelectLevel is called, and StartLevelModal.Open(level, true) follows after
        /// 0.25 s.
        /// </summary>
        public void SelectLevel(Houses.Models.HouseModel houseModel)
        {
            if (!houseModel.IsAllowedToPlay() || !_canShowLevelStartModal)
            {
                return;
            }
            
            ScrollableCamera.SkipMoveCameraToNextLevel = false;
            SceneManager.CurrentEpisodeId = houseModel.Settings.EpisodeId;
            StartCoroutine(ShowStartLevelPanelWithDelay(houseModel, 0.25f));
        }
    }
}
