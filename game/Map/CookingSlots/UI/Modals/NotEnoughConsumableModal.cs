/*
 * Tells the player that a repair needs more of a consumable, showing its sprite and the amount
 * still missing, and offers a shortcut to the house that yields it. Init loads the view and binds
 * both buttons. The go button finds the first map house whose Consumable matches, scrolls the
 * camera to that level's icon, shows the quest arrow there, and then closes with true. The close
 * button closes with false.
 */
using System.Linq;
using FMODUnity;
using Welvalin.Managers;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.CookingSlots.UI.Modals
{
    using Welvalin.Map.Scripts.Controllers;
    using TMPro;

    public class NotEnoughConsumableModal : ModalPanel
    {
        [SerializeField] private Image _consumableImage;
        [SerializeField] private TextMeshProUGUI _consumableCount;
        [SerializeField] private Button _gotoButton;
        [SerializeField] private Button _closeButton;

        private RepairPrice _repairPrice;

        public void Init(RepairPrice repairPrice)
        {
            _repairPrice = repairPrice;

            _consumableImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(_repairPrice.Consumable.Consumable);
            var count = Player.GetRepairConsumableCount(_repairPrice.Consumable.Consumable);
            // Shortfall is the required count minus the count owned: needing 5 while holding 2
            // shows 3.
            var remainsToRepairChest = _repairPrice.Consumable.Count - count;
            _consumableCount.text = remainsToRepairChest.ToString();

            _gotoButton.onClick.RemoveAllListeners();
            _gotoButton.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                // Removing listeners makes a second click during the camera move do nothing; the
                // next Init binds the button again.
                _gotoButton.onClick.RemoveAllListeners();

                var targetHouse = Game.MapManager.Houses.Values
                    .FirstOrDefault(x => x.Consumable == _repairPrice.Consumable.Consumable);

                var episodeController = FindObjectOfType<EpisodeSceneController>();

                // If no matching house, episode controller or level controller exists, the click
                // ends here and the modal stays open.
                if (targetHouse == null || episodeController == null
                    || !episodeController.LevelControllers.ContainsKey(targetHouse.Settings.Id))
                    return;

                var levelController =
                    episodeController.LevelControllers[targetHouse.Settings.Id];

                episodeController.ScrollableCamera.MoveCameraToTarget(levelController.View.IconAnchorTransform, () =>
                {
                    var iconAnchorPosition = levelController.View.GetIconAnchorPosition();
                    MonoSingleton<QuestArrow>.Instance.Init(iconAnchorPosition);
                    MonoSingleton<QuestArrow>.Instance.Show();
                    Close(true);
                });
            });
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                Close(false);
            });
        }
    }
}
