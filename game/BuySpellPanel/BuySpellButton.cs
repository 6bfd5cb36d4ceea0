/*
 * Displays one spell pack on its buy button, showing the spell sprite, mirrored into an optional
 * success image, along with the pack size and price, and exposes the button so the panel can
 * attach its click handler.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.BuySpellPanel
{
	public class BuySpellButton : MonoBehaviour
	{
		[SerializeField] private Image _spellImage;
		[SerializeField] private Image _spellImageSuccess;
		[SerializeField] private TextMeshProUGUI _countsText;
		[SerializeField] private TextMeshProUGUI _priceText;
		[SerializeField] private Button _button;

		public Button Button => _button;

		public void SetParameters(Sprite sprite, int price, int count)
		{
			SetSprite(sprite);
			_countsText.text = count.ToString();
			_priceText.text = price.ToString();
		}

		public void SetSprite(Sprite sprite)
		{
			_spellImage.sprite = sprite;
			if (_spellImageSuccess != null) 
				_spellImageSuccess.sprite = sprite;
		}
	}
}
