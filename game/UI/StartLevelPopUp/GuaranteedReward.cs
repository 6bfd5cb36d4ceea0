/*
 * Shows the coins a house's level always gives and, when the house has a consumable reward, that
 * consumable's sprite.
 */
using Welvalin.Map.Houses.Models;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.StartLevelPopUp
{
    public class GuaranteedReward : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _goldCount;

        [SerializeField]
        private Transform _consumableContainer;

        [SerializeField]
        private Image _consumableImage;

        public void Init(HouseModel houseModel)
        {
            LevelResources reward = houseModel.GetLevelResources();
            _goldCount.text = reward.Coin.ToString();

            // The container is toggled on every Init, so a consumable shown for a previous house
            // is hidden again; the sprite is loaded only when it will be visible.
            _consumableContainer.gameObject.SetActive(houseModel.HasConsumable());

            if (houseModel.HasConsumable())
            {
                _consumableImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(houseModel.Consumable);
            }
        }
    }
}
