/*
 * Shows a price through a fixed set of per-resource elements. It hides them all, then shows and
 * fills each one whose resource matches an entry in the price.
 */
namespace Welvalin.UI.CleanLevelModal
{
	using System.Linq;
	using Shared.Scripts.Settings;
	using UnityEngine;

	public class CleanLevelPrice : MonoBehaviour
	{
		[SerializeField] private PriceItemElement[] _priceItemElements;

		public void Init(PriceItem[] priceItems)
		{
			// Hiding everything first means that when the panel is reused, resources missing from
			// the new price stay hidden.
			for (var i = 0; i < _priceItemElements.Length; i++)
			{
				_priceItemElements[i].Hide();
			}
			
			for (var i = 0; i < priceItems.Length; i++)
			{
				for (var j = 0; j < _priceItemElements.Length; j++)
				{
					if (_priceItemElements[j].ResourceType != priceItems[i].Resource)
						continue;
					
					_priceItemElements[j].Init(priceItems[i].Count);
					_priceItemElements[j].Show();
				}
			}
		}

		public int GetElementsCount()
		{
			// Counts the elements whose container is active in the hierarchy, which is also false
			// while a parent object is inactive.
			return _priceItemElements.Sum(x => x.IsShown() ? 1 : 0);
		}
	}
}
