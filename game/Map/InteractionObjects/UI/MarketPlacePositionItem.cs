/*
 * Fills one row of the market place exchange tab with the resource the player gives and the
 * resource they receive. Init sets the icons and counts and turns the cost red when the player
 * lacks it. It also disables the confirm button in that case and wires the button to the action
 * supplied by the caller.
 */
using I2.Loc;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class MarketPlacePositionItem : MonoBehaviour
    {
        [SerializeField]
        private Image _imageFrom;
        [SerializeField]
        private TextMeshProUGUI _textFrom;
        [SerializeField]
        private Image _imageTo;
        [SerializeField]
        private TextMeshProUGUI _textTo;
        [SerializeField]
        private Button _confirmButton;
        /// <summary>
        /// Colour applied to the cost text when the player cannot afford the exchange.
        /// </summary>
        [SerializeField]
        private Color _disabledTextColor = Color.red;

        public Button ConfirmButton => _confirmButton;

        private MarketPlaceExchangePosition _positionSettings;

        public void Init(MarketPlaceObjectModal modal,
            MarketPlaceExchangePosition positionSettings, 
            UnityAction confirmButtonAction = null)
        {
            _positionSettings = positionSettings;

            _imageFrom.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(_positionSettings.From.Resource);
            // A cost of zero shows the localized free label instead of the number 0.
            if (_positionSettings.From.Count == 0)
            {
                _textFrom.text = ScriptLocalization.Main.no_balls_modal_free_button;
            }
            else
            {
                _textFrom.text = _positionSettings.From.Count.ToString();    
            }
            
            // The same resource check decides both the red cost text and whether the confirm
            // button can be pressed.
            var enoughResources = Player.EnoughResource(_positionSettings.From);
            if (!enoughResources)
            {
                _textFrom.color = _disabledTextColor;
            }
            _confirmButton.interactable = enoughResources;
            
            _imageTo.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(_positionSettings.To.Resource);
            _textTo.text = _positionSettings.To.Count.ToString();
            
            // Clears any earlier listener so that only the action passed to this Init runs on
            // click.
            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(confirmButtonAction);
        }
    }
}
