/*
 * Button that sends the player to a level: for a given consumable, a house that offers it; for
 * None, a house chosen by resource rate, shown with the resources sprite. Init stores the
 * consumable and a callback that closes the enclosing panel. A custom find action, if given,
 * replaces the default click and runs after the panel closes. The default click picks a house with
 * ChooseHouse, then either opens the no-energy modal or spends the house's energy cost and loads
 * its level.
 */
using Welvalin.Map.CookingSlots.Controllers;
using Welvalin.Map.CookingSlots.UI.Modals;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.Houses.Models;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class InteractionObjectFindButton : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private Button _button;
        [SerializeField] private Sprite _resourcesSprite;

        private InteractionObjectConsumable _consumableType;

        private System.Action _closeParentPanel;
        private EnergyRecoveryController _energyRecoveryController;

        /// <summary>
        /// Looked up with FindObjectOfType on first use and cached; Unity's bool check treats a
        /// destroyed controller as missing, so it is searched for again.
        /// </summary>
        private EnergyRecoveryController EnergyRecoveryController
        {
            get
            {
                if (_energyRecoveryController)
                    return _energyRecoveryController;

                return _energyRecoveryController = FindObjectOfType<EnergyRecoveryController>();
            }
        }
        
        public void Init(InteractionObjectConsumable consumableType, System.Action closeParentPanel,
            System.Action customFindAction = null)
        {
            _consumableType = consumableType;
            _closeParentPanel = closeParentPanel;
            _image.sprite = _consumableType == InteractionObjectConsumable.None
                ? _resourcesSprite
                : MonoSingleton<SpriteManager>.Instance.LoadSprite(_consumableType);

            _button.onClick.RemoveAllListeners();

            if (customFindAction != null)
                _button.onClick.AddListener(() =>
                {
                    _closeParentPanel();
                    customFindAction();
                });
            else
                _button.onClick.AddListener(OnButtonClick);
        }
        
        private HouseModel ChooseHouse()
        {
            switch (_consumableType)
            {
                case InteractionObjectConsumable.None:
                    {
                        // Starts from the last opened house and keeps the allowed house of the
                        // same episode with the highest level resources rate. E.g. starting at
                        // 0.4, houses with 0.7 and then 1.2 replace it in turn, and the loop stops
                        // at 1.2.
                        var lastVisitedHouse = MapManager.GetHouseById(MapManager.GetLastOpenedHouseId());
                        var curEpisode = lastVisitedHouse.Settings.EpisodeId;
                        var nextHouse = lastVisitedHouse;
                        foreach (var house in MapManager.Houses)
                        {
                            if (house.Value.IsAllowedToPlay() && house.Value.Settings.EpisodeId == curEpisode &&
                                house.Value.GetLevelResourcesRate() > nextHouse.GetLevelResourcesRate())
                            {
                                nextHouse = house.Value;
                            }

                            // Checked after each house, so if the starting house already has a
                            // rate of 1 or more, the loop ends on its first pass.
                            if (nextHouse.GetLevelResourcesRate() >= 1)
                            {
                                break;
                            }
                        }

                        return nextHouse;
                    }
                default:
                    {
                        // The first house offering the consumable is used, falling back to the
                        // last opened house when none offers it or the first is blocked.
                        var houses = MapManager.GetHouseModelsWithConsumable(_consumableType);

                        if (houses.Length == 0)
                            return MapManager.GetHouseById(MapManager.GetLastOpenedHouseId());

                        var model = houses[0];
                        if (model.IsBlocked())
                            model = MapManager.GetHouseById(MapManager.GetLastOpenedHouseId());

                        return model;
                    }
            }
        }

        private void OnButtonClick()
        {
            // Listeners are removed first, so further clicks do nothing until Init runs again.
            _button.onClick.RemoveAllListeners();
            var house = ChooseHouse();
            if (house == null)
            {
                return;
            }

            // When energy is short, the modal is shown for this house with startOnBuy set, the
            // panel closes, and no energy is spent here.
            if (!Player.IsEnoughEnergyToStartLevel(house.GetEnergyCost()))
            {
                if (EnergyRecoveryController == null)
                {
                    Debug.LogError($"{nameof(InteractionObjectFindButton)}: EnergyRecoveryController is NULL");
                    _closeParentPanel();
                    return;
                }

                NoEnergyToStartModal.Show(EnergyRecoveryController.EnergySlotModel, house, startOnBuy: true,
                    needEnergyCount: house.GetEnergyCost());
                _closeParentPanel();
                return;
            }
            
            Player.DecreaseEnergyCount(house.GetEnergyCost());
            Game.SceneManager.LoadLevel(house.Settings.Id);
        }
    }
}
