/*
 * Shows one price entry tied to a single resource type: the needed amount against the player's
 * current amount, with its container toggled to show or hide it.
 */
namespace Welvalin.UI.CleanLevelModal
{
	using Shared.Scripts.Enums;
	using static Shared.Scripts.Game;
	using TMPro;
	using UnityEngine;

	public class PriceItemElement : MonoBehaviour
	{
		[SerializeField] private ResourceType _resourceType;
		[SerializeField] private Transform _container;
		[SerializeField] private TextMeshProUGUI _countText;

		public ResourceType ResourceType => _resourceType;

		public void Init(int needed)
		{
			// The player's amount is read only here, so the text does not update if resources
			// change while the element is shown.
			var countForCurrentResource = Player.GetResources(_resourceType);
			_countText.text = Map.InteractionObjects.UI.UiTextColors.CreateFormatedString(needed, countForCurrentResource);
		}

		public void Show()
		{
			_container.gameObject.SetActive(true);
		}

		public void Hide()
		{
			_container.gameObject.SetActive(false);
		}

		public bool IsShown()
		{
			// Uses activeInHierarchy, so the element also counts as hidden while any of its
			// parents is inactive.
			return _container.gameObject.activeInHierarchy;
		}
	}
}
