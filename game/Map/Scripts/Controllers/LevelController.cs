/*
 * Binds one map level object to its HouseModel. OnEnable fetches the model by the serialized id,
 * subscribes to its consumable and upgrade events, and initialises the sibling LevelView;
 * OnDisable unsubscribes. The episode controller calls it to find the next level (id + 1), to show
 * a delayed popup explaining why a level can't be played, and to open the cleaning modal. That
 * modal's confirm callback cleans the house and enqueues the LevelCleaned message the episode
 * controller handles.
 */
using System.Collections;
using I2.Loc;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.Levels;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Map.Scripts.Views;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using Welvalin.UI.CleanLevelModal;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.Map.Scripts.Controllers
{
    public class LevelController : MonoBehaviour
    {
        /// <summary>
        /// Used both as the episode dictionary key and for GetHouseById; level order follows
        /// consecutive ids, since the next level is Id + 1.
        /// </summary>
        [SerializeField]
        private int _id;
        
        public int Id => _id;
        public HouseModel HouseModel { get; private set; }
        private LevelView _view;
        private EpisodeSceneController _episodeSceneController;
        
        public LevelView View => _view ? _view : (_view = GetComponent<LevelView>());
        
        private EpisodeSceneController EpisodeSceneController => _episodeSceneController ? _episodeSceneController : (_episodeSceneController = FindObjectOfType<EpisodeSceneController>());

        public LevelController GetNextLevelController()
        {
            // Null when no controller with Id + 1 is registered, as for the last level.
            return !EpisodeSceneController.LevelControllers.TryGetValue(Id + 1, out var nextlevelController) ? null : nextlevelController;
        }
        
        public IEnumerator ShowPopup()
        {
            yield return new WaitForSeconds(0.2f);
            // Stays empty for statuses the switch doesn't list, and the popup is then shown with
            // empty text.
            var popupText = string.Empty;
            switch (HouseModel.Status)
            {
                case HouseStatus.Closed:
                    // Without a boss, the message is formatted with the previous house's id: house
                    // 5 yields 4. With a boss, a fixed message is used.
                    popupText = !HouseModel.HasBossOnCurrentLevel() ? string.Format(ScriptLocalization.Main.popup_closed_house, HouseModel.Settings.Id - 1) : ScriptLocalization.Main.popup_fun_king;
                    break;
                case HouseStatus.BlockedByInteractionObject:
                    popupText = string.Format(ScriptLocalization.Main.popup_start_blocked_by_blocker, GetLocalizedBlockerName());
                    break;
                case HouseStatus.BlockedByCleaning:
                    popupText = ScriptLocalization.Main.popup_start_blocked_by_cleaning;
                    break;
            }

            var infoPopup = (DummyPopUpPanel)MonoSingleton<PanelsManager>.Instance.GetPanel(PopUpPanelType.DummyPopUpPanel);
            infoPopup.Init(popupText, View.IconAnchorTransform.position, gameObject, DummyPopupPanelStyle.Small);
            MonoSingleton<PanelsManager>.Instance.ShowPanel(infoPopup);
        }
        
        public IEnumerator OpenCleaningLevelModalWithDelay()
        {
            yield return new WaitForSeconds(0.2f);
            OpenCleaningLevelModal();
        }

        public void OpenCleaningLevelModal()
        {
            // Clean runs before the message is enqueued, and the message carries this HouseModel,
            // whose Settings.Id the episode controller looks up.
            CleanLevelModal.Open(HouseModel, () =>
            {
                HouseModel.Clean();
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new LevelCleanedMessage(HouseModel));
            });
        }

        private void OnEnable()
        {
            // Not null-checked here; the OnDisable guard only covers the case where this
            // assignment never ran.
            HouseModel = Game.MapManager.GetHouseById(_id);
            HouseModel.OnConsumableChanged += ConsumableChanged;
            HouseModel.OnLevelUpgraded += HouseUpgraded;
            View.Init(HouseModel, EpisodeSceneController);
        }
        
        private void OnDisable()
        {
            if (HouseModel != null)
            {
                HouseModel.OnConsumableChanged -= ConsumableChanged;
                HouseModel.OnLevelUpgraded -= HouseUpgraded;
            }
        }

        private void ConsumableChanged(Map.InteractionObjects.Enums.InteractionObjectConsumable consumable)
        {
            View.UpdateConsumableIcon();
        }
        
        private string GetLocalizedBlockerName()
        {
            var houseBlockerObject = Game.MapManager.GetInteractionObjectByAlias(HouseModel.Settings.BlockerAlias);
            // An unknown alias yields an empty string, so the blocker popup is formatted with an
            // empty name.
            return houseBlockerObject == null ? string.Empty : ScriptLocalization.Get(houseBlockerObject.Settings.NameLocalizationKey);
        }

        private void HouseUpgraded(int newLevel)
        {
            // The view switches its model before playing the effect for the new level, and
            // progress is saved afterwards.
            View.EnableModelByStatus();
            View.PlayUpgradeEffect(newLevel);
            SaveManager.SaveAll();
        }
    }
}
