/*
 * One row of the missing-resources list, bound in the inspector to a single ResourceType; Init
 * shows the row and writes the missing amount.
 */
using Welvalin.Map.Houses.Models;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Settings;
using UnityEngine;

namespace Welvalin.Map.CookingSlots.UI.Modals
{
    using I2.Loc;
    using TMPro;

    public class NotEnoughResourcesItem : MonoBehaviour
    {
        [SerializeField] private ResourceType _resourceType;
        [SerializeField] private TextMeshProUGUI _countText;

        public ResourceType ResourceType => _resourceType;

        /// <summary>
        /// The modal hides every row first, so this call is what makes a row visible.
        /// </summary>
        public void Init(int needed)
        {
            gameObject.SetActive(true);

            _countText.text = needed.ToString();
        }
    }
}
