/*
 * Displays a repair consumable's icon with an owned/required count, for example "3/5" when the
 * player holds 3 and the repair needs 5. Open and Close toggle the object's active state, which
 * IsVisible reports.
 */
using I2.Loc;
using Welvalin.Map.InteractionObjects.Json;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class RepairInfoIcon : MonoBehaviour
    {
        [SerializeField]
        private Image _image;
        [SerializeField]
        private TextMeshProUGUI _text;
        
        private Camera _mainCamera;

        public void Init(RepairPrice repairPrice)
        {
            _image.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(repairPrice.Consumable.Consumable);
            // The owned count is read from the player each time Init runs, so the text stays fixed
            // until Init is called again.
            _text.text = Player.GetRepairConsumableCount(repairPrice.Consumable.Consumable) + "/" +
                         repairPrice.Consumable.Count;
        }

        public bool IsVisible => gameObject.activeSelf;

        public void Open() => gameObject.SetActive(true);

        public void Close() => gameObject.SetActive(false);
    }
}
