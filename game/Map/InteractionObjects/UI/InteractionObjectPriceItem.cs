/*
 * Shows one price entry: the resource's sprite and a text built by
 * UiTextColors.CreateFormatedString from the required count and the player's current amount of
 * that resource. The amount is read once in Init, so the text does not follow later changes.
 */
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class InteractionObjectPriceItem : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private TextMeshProUGUI _text;
        
        public void Init(PriceItem priceItem)
        {
            _image.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(priceItem.Resource);
            var playerResources = Player.GetResources(priceItem.Resource);
            _text.text = UiTextColors.CreateFormatedString(priceItem.Count, playerResources);
        }
    }
}
