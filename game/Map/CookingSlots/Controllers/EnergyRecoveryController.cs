/*
 * Turns the energy timer in EnergyRecoverySlotModel into energy. On Awake it credits what accrued
 * while the game was closed. Each frame it starts the timer when energy is below the cap and
 * credits finished intervals to the player.
 */
using Welvalin.Level.Balls.Scripts;
using Welvalin.Map.CookingSlots.Models;
using UnityEngine;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.Map.CookingSlots.Controllers
{
	public class EnergyRecoveryController : MonoBehaviour
	{
		#region Properties

		public EnergyRecoverySlotModel EnergySlotModel { get; private set; }

		#endregion
		
		
		#region Lifecycle

		private void Awake()
		{
			EnergySlotModel =
				new EnergyRecoverySlotModel(MapManager.SettingsController.EnergyRecoverySettings, Player.EnergySave);

			CalculateGeneratedEnergy();
		}
		
		private void Update()
		{
			if (!EnergySlotModel.IsCooking() && EnergySlotModel.EnougnPlaceForCooking(GetEnergyCount()))
			{
				EnergySlotModel.StartCooking();
				return;
			}

			if (!EnergySlotModel.IsReady())
				return;

			// FinishCooking(false) keeps the start time that CalculateGeneratedEnergyCount moved
			// forward. That value is 0 once the cap is reached, so cooking restarts without
			// resetting the clock only while there is room.
			var generatedEnergyCount = CalculateGeneratedEnergy();
			if (generatedEnergyCount > 0)
			{
				EnergySlotModel.FinishCooking(false);
				if (EnergySlotModel.StartedAt > 0)
				{
					EnergySlotModel.StartCooking(true);
				}
			}
		}

		#endregion


		#region Private Methods

		private int GetEnergyCount()
		{
			return Player.GetEnergyCount();
		}
		
		private int CalculateGeneratedEnergy()
		{
			var generatedEnergyCount = EnergySlotModel.CalculateGeneratedEnergyCount(GetEnergyCount());
			if (generatedEnergyCount > 0)
			{
				Player.IncreaseEnergyCount(EnergyIncreaseType.TimeRecovery, generatedEnergyCount);
			}

			return generatedEnergyCount;
		}
		#endregion
	}
}
