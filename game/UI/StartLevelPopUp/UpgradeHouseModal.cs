using System;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Map.Houses.Models;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.StartLevelPopUp
{
    public class UpgradeHouseModal : ModalPanel
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _upgradeButton;

        private HouseModel _house;
        private PriceItem[] _price;

        public Action<Action> DialogAction { get; set; }

        public Button CloseButton => _closeButton;

        public Button UpgradeButton => _upgradeButton;

        public static void Open(HouseModel house, bool replacePriceByTutorial)
        {
            var modal = (UpgradeHouseModal)MonoSingleton<PanelsManager>.Instance.GetPanel(ModalPanelType.UpgradeHouseModal);
            modal.Init(house, replacePriceByTutorial);
            MonoSingleton<PanelsManager>.Instance.ShowPanel(modal);
        }

        private void Init(HouseModel house, bool replacePriceByTutorial)
        {
            _house = house;
            _price = replacePriceByTutorial ? new PriceItem[0] : house.GetUpgradePrice();

            _closeButton.gameObject.SetActive(true);
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() => Close(false));

            _upgradeButton.interactable = Game.Player.EnoughResource(_price);
            _upgradeButton.onClick.RemoveAllListeners();
            _upgradeButton.onClick.AddListener(Upgrade);
        }

        private void Upgrade()
        {
            if (!Game.Player.TakeResources(_price))
                return;

            _house.Upgrade();
            MessagingSystem.Instance.EnqueueMessage(new UpgrateHouseMessage(_house.Settings.Id, _house.Level));

            if (DialogAction != null)
            {
                DialogAction.Invoke(() => Close());
                DialogAction = null;
            }
            else
            {
                Close();
            }
        }
    }
}
