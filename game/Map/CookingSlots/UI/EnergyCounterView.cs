/*
 * Shows the player's energy as "current/max", for example "3/5", refreshing on every increase or
 * decrease event from Player.
 */
using TMPro;
using UnityEngine;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.Map.CookingSlots.UI
{
	public class EnergyCounterView : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI _energyCounterText;

		/// <summary>
		/// Subscriptions are removed in OnDisable, so Init has to run again after the object is
		/// re-enabled for the counter to keep updating.
		/// </summary>
		public void Init()
		{
			Player.OnEnergyCountIncreased += OnEnergyCountChanged;
			Player.OnEnergyCountDecreased += OnEnergyCountChanged;
			UpdateEnergyCountText(Player.GetEnergyCount());
		}

		private void OnEnergyCountChanged(int count)
		{
			UpdateEnergyCountText(count);
		}

		protected void OnDisable()
		{
			Player.OnEnergyCountIncreased -= OnEnergyCountChanged;
			Player.OnEnergyCountDecreased -= OnEnergyCountChanged;
		}

		private void UpdateEnergyCountText(int count)
		{
			_energyCounterText.text = $"{count}/{MapManager.SettingsController.EnergyRecoverySettings.MaxAmount}";
		}
	}
}
