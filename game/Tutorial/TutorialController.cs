/*
 * Loads tutorial definitions from a JSON text asset in Resources, merges saved player progress
 * into them, and activates tutorials in response to game messages. Init loads the definitions.
 * UpdateTutorials then applies saved progress, refreshes, and registers the message handlers.
 * Splash-screen, level-entry, dialog and trigger messages refresh every tutorial and activate
 * those that report they need it. Level- and tutorial-complete messages only refresh. Activation
 * creates one behaviour per tutorial type. The controller also instantiates overlay prefabs by Id
 * under the canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.Shared.Utils;
using Welvalin.Triggers;
using Welvalin.Tutorial.Behaviour;
using Welvalin.Tutorial.Interactable;
using Welvalin.UI;
using UnityEngine;
using Random = UnityEngine.Random;
using Messages = Welvalin.EventSystem.Messages;

namespace Welvalin.Tutorial
{
    public sealed class TutorialController : MonoSingleton<TutorialController>
    {
        /// <summary>
        /// Resources path without an extension, read by LoadTutorials as a TextAsset.
        /// </summary>
        private const string Path = "Data/Settings/Tutorial";

        [SerializeField] private bool _isSaveAllowed;
        
        [SerializeField] private RectTransform _canvasTransform;
        [SerializeField] private InterpretableObjectBase[] _interpretableObjectBases;
        
        /// <summary>
        /// _activatedTutorials guards ActivateTutorial against repeats, and _tutorialBehaviours
        /// maps each activated type to its behaviour for GetBehaviour.
        /// </summary>
        private readonly List<TutorialInfo> _tutorials = new List<TutorialInfo>();
        private readonly List<TutorialType> _activatedTutorials = new List<TutorialType>();
        private readonly Dictionary<TutorialType, ITutorialBehaviour> _tutorialBehaviours = new Dictionary<TutorialType, ITutorialBehaviour>();

        protected override void Init()
        {
            base.Init();
            LoadTutorials();
        }
        
        /// <summary>
        /// Clearing all three collections means every type can be activated again after a reset.
        /// </summary>
        protected override void OnReset()
        {
            base.OnReset();
            
            _tutorials.Clear();
            _activatedTutorials.Clear();
            _tutorialBehaviours.Clear();
        }
        
        public TutorialInfo FindTutorialByType(TutorialType tutorialType)
        {
            // Returns the first tutorial of that type, or null if none was loaded.
            return _tutorials.FirstOrDefault(x => x.Type == tutorialType);
        }

        public JSONObject ProgressToJson()
        {
            var progress = new JSONObject(JSONObject.Type.ARRAY);
            // One entry per loaded tutorial, in load order.
            _tutorials.ForEach(d => progress.Add(d.ProgressToJson()));

            return progress;
        }
        
        public void UpdateTutorials(PlayerData playerData)
        {
            // Saved progress is applied only when the player data carries tutorial JSON; otherwise
            // the loaded defaults stand.
            if(playerData.TutorialJsonData) OverwriteProgress(playerData.TutorialJsonData);
            RefreshTutorials();

            MessagingSystem.Instance.AddListener(Messages.MessageType.SplashScreeOpen, HandleMessage, ListenerPriority.MiddleLevel);
            MessagingSystem.Instance.AddListener(Messages.MessageType.EnterToLevel, HandleMessage, ListenerPriority.MiddleLevel);
            MessagingSystem.Instance.AddListener(Messages.MessageType.DialogComplete, HandleMessage, ListenerPriority.MiddleLevel);
            MessagingSystem.Instance.AddListener(Messages.MessageType.TriggerActiveted, HandleMessage, ListenerPriority.MiddleLevel);
            MessagingSystem.Instance.AddListener(Messages.MessageType.LevelComplete, HandleTutorialCompleteEvent, ListenerPriority.MiddleLevel);
            MessagingSystem.Instance.AddListener(Messages.MessageType.TutorialComplete, HandleTutorialCompleteEvent, ListenerPriority.MiddleLevel);
        }
        
        public void ShowTutorialAnimation(int id, Action callback)
        {
            var findedElement = _interpretableObjectBases.FirstOrDefault(anim => anim.Id == id);
            
            // With no prefab for this id, the callback runs at once so the caller's flow is not
            // blocked.
            if (findedElement == null)
            {
                callback.Invoke();
                return;
            }

            var instance = Instantiate(findedElement);
            // The prefab must carry a RectTransform. A local position of zero centres it on the
            // canvas.
            var rectTransform = instance.GetComponent<RectTransform>();
            rectTransform.SetParent(_canvasTransform);
            rectTransform.localScale = Vector3.one;
            rectTransform.localPosition = Vector3.zero;
            // The close callback runs the caller's callback first and then destroys the overlay.
            instance.Init(delegate
            {
                callback.Invoke();
                Destroy(instance.gameObject);
            });
        }
        
        public ITutorialBehaviour GetBehaviour(TutorialType type)
        {
            // Yields null for a type that has not been activated.
            _tutorialBehaviours.TryGetValue(type, out var behavioour);
            return behavioour;
        }

        public ITutorialBehaviour CreateBehaviour(TutorialType type)
        {
            switch (type)
            {
                case TutorialType.LaunchBallAndUsePaddleTutorial:
                    return new LaunchBallAndUsePaddleTutorial();
                case TutorialType.MarketplaceAndQuestPanelTutorial:
                    return new MarketplaceAndQuestPanelTutorial();
                case TutorialType.BombingSpellTutorial:
                    return new BombingSpellTutorial();
                case TutorialType.FacebookTutorial:
                    return new FacebookTutorial();
                case TutorialType.EnoughConsumableToBuildMarketTutorial:
                    return new EnoughConsumableToBuildMarketTutorial();
                case TutorialType.ProtectiveWallTutorial:
                    return new ProtectiveWallTutorial();
                case TutorialType.SelectNewLevel:
                    return new SelectNewLevelTutorial();
                case TutorialType.RepairLevel:
                    return new RepairLevelTutorial();
                case TutorialType.UseFarm:
                    return new FarmTutorial();
                case TutorialType.LaunchBallForCombo:
                    return new LaunchBallForComboTutorial();
                case TutorialType.ResourceLimit:
                    return new ResourceLimitTutorial();
                case TutorialType.DrawPaddleAboveTheHole:
                    return new DrawPaddleAboveTheHole();
                default:
                    // Any type not listed throws, including when HandleMessage activates a
                    // tutorial of such a type.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Same as ShowTutorialAnimation but returns the instance. When the id has no prefab it
        /// returns null and never invokes the callback.
        /// </summary>
        internal InterpretableObjectBase GetInterpretableObjectBase(int id, Action callback)
        {
            var findedElement = _interpretableObjectBases.FirstOrDefault(t => t.Id == id);
            if (findedElement == null)
            {
                return null;
            }

            var instance = Instantiate(findedElement);
            var rectTransform = instance.GetComponent<RectTransform>();
            rectTransform.SetParent(_canvasTransform);
            rectTransform.localScale = Vector3.one;
            rectTransform.localPosition = Vector3.zero;
            instance.Init(delegate
            {
                callback.Invoke();
                Destroy(instance.gameObject);
            });

            return instance;
        }
        
        private void OverwriteProgress(JSONObject progress)
        {
            if (!progress.IsArray) return;

            foreach (var info in progress.list)
            {
                // Saved entries are matched by their integer Id field, and entries with no loaded
                // tutorial are ignored.
                var tutorial = _tutorials.FirstOrDefault(d => d.Id == info["Id"].i);
                if (tutorial != null) tutorial.OverwriteTutorial(info);
            }

            // Tutorials missing from the save get their triggers updated and AutoComplete called.
            // For example, with saved ids 1 and 2 and loaded ids 1, 2 and 3, only tutorial 3 goes
            // through this.
            foreach (var tutorial in _tutorials)
            {
                if (progress.list.Any(p => p["Id"].i == tutorial.Id)) continue;
                tutorial.UpdateTriggers();
                tutorial.AutoComplete();
            }
        }

        private bool HandleTutorialCompleteEvent(IMessage msg)
        {
            RefreshTutorials();
            return false;
        }
        
        private bool HandleMessage(IMessage msg)
        {
            RefreshTutorials();

            // The list is taken before activating, so activation cannot change what is iterated.
            var listNeedActivate = _tutorials.FindAll(d => d.IsNeedToActivate());
            foreach (var tutorial in listNeedActivate)
            {
                ActivateTutorial(tutorial);
            }
            
            return false;
        }

        public void ActivateTutorial(TutorialInfo tutorialToActivate)
        {
            // Null input and already-activated types are ignored, so each type gets at most one
            // behaviour until OnReset.
            if(tutorialToActivate == null || _activatedTutorials.Contains(tutorialToActivate.Type))
                return;

            var tutorialBehaviour = CreateBehaviour(tutorialToActivate.Type);
            tutorialBehaviour.Init(tutorialToActivate);
            if(_tutorialBehaviours.ContainsKey(tutorialToActivate.Type))
                Debug.LogError("Tutorial Duplication");
            else
                _tutorialBehaviours.Add(tutorialToActivate.Type, tutorialBehaviour);
            
            // The type is recorded even when the duplicate branch logged, so it is not retried.
            _activatedTutorials.Add(tutorialToActivate.Type);
        }
        
        private void RefreshTutorials()
        {
            foreach (var info in _tutorials)
            {
                info.Refresh();
            }
        }
        
        private void LoadTutorials()
        {
            // A missing or empty asset returns before the refresh, leaving _tutorials unchanged.
            var asset = Resources.Load(Path, typeof(TextAsset)) as TextAsset;
            if(!asset || string.IsNullOrEmpty(asset.text))
                return;
            
            var data = asset.text;
            if (!string.IsNullOrEmpty(data))
            {
                const int truncateFromProgramBehaviour = -2;
                var json = new JSONObject(data, truncateFromProgramBehaviour, false, false);
                _tutorials.Clear();
                // Each top-level JSON element becomes one TutorialInfo.
                json.list.ForEach(jsonObject => _tutorials.Add(new TutorialInfo(jsonObject)));
            }

            RefreshTutorials();
        }

        public bool IsSaveAllowed()
        {
            // Saving is allowed only once the launch-ball-and-paddle tutorial exists and is
            // complete.
            return IsFirstTutorialBlockCompleted();
        }

        public bool IsFirstTutorialBlockCompleted()
        {
            var tutorialInfo = FindTutorialByType(TutorialType.LaunchBallAndUsePaddleTutorial);
            return tutorialInfo != null && tutorialInfo.IsComplete;
        }

        /// <summary>
        /// A house whose Level is above zero counts as completed.
        /// </summary>
        private static bool CheckLevelForCompleteness(int levelId)
        {
            var level = MapManager.GetHouseById(levelId).Level;
            return level > 0;
        }

        /// <summary>
        /// Returns true on the first trigger whose level check passes. A LevelCompleted trigger
        /// with LevelId 3 checks house 4, so the following house must have a level above zero.
        /// </summary>
        public static bool IsLevelProgressOverfulfilled(TutorialInfo info)
        {
            foreach (var trigger in info.Triggers)
            {
                var isLevelCompleted = false;
                if (trigger.Type == TriggerType.LevelCompleted)
                {
                    var levelTrigger = trigger as LevelCompletedTrigger;
                    if (levelTrigger != null)
                    {
                        var level = levelTrigger.LevelId + 1;
                        isLevelCompleted |= CheckLevelForCompleteness(level);
                    }
                }
                else if (trigger.Type == TriggerType.LevelUnlocked)
                {
                    // LevelUnlocked triggers are also cast to LevelCompletedTrigger. Any trigger
                    // that is not of that class becomes null and is skipped.
                    var levelTrigger = trigger as LevelCompletedTrigger;
                    if (levelTrigger != null)
                    {
                        var level = levelTrigger.LevelId + 1;
                        isLevelCompleted |= CheckLevelForCompleteness(level); 
                    }
                }

                if (isLevelCompleted) return true;
            }

            return false;
        }
    }
}
