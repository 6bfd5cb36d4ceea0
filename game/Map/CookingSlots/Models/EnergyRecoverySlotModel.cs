/*
 * Times energy recovery from one start timestamp stored in the save: zero means idle, and
 * otherwise each elapsed CookingTime yields one unit, up to MaxAmount. Reads come from
 * CookingSlotSave while writes go to Player.EnergySave, so the two must be the same object, as the
 * controller arranges.
 */
using Welvalin.Shared.Library;
using Welvalin.Map.CookingSlots.Json;
using Welvalin.Map.CookingSlots.Save;
using Welvalin.Shared.Scripts;
using UnityEngine;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.Map.CookingSlots.Models
{
	public class EnergyRecoverySlotModel
	{
		#region Properties

		public EnergyRecoverySettings Settings { get; private set; }

		public EnergySave CookingSlotSave { get; private set; }

		public int StartedAt
		{
			get { return CookingSlotSave.StartedAt; }
		}

		public QAction OnStartCooking = new QAction();
		public QAction OnFinishCooking = new QAction();

		#endregion


		#region Lifecycle

		public EnergyRecoverySlotModel(EnergyRecoverySettings energyRecoverySettings,
			EnergySave cookingSlotsSave)
		{
			Settings = energyRecoverySettings;
			CookingSlotSave = cookingSlotsSave;
		}

		#endregion


		#region Public Methods

		public bool IsCooking()
		{
			return StartedAt > 0;
		}

		public bool IsReady()
		{
			// Ready once at least CookingTime seconds have passed since StartedAt.
			return IsCooking() && !((Game.CurrentUnixTimestamp() - StartedAt) < Settings.CookingTime);
		}

		public void StartCooking(bool withoutTimerUpdate = false)
		{
			if (!withoutTimerUpdate)
			{
				Player.EnergySave.StartedAt = Game.CurrentUnixTimestamp();
			}

			OnStartCooking.Invoke();
		}

		public void FinishCooking(bool clearTimer = true)
		{
			if (clearTimer)
			{
				Player.EnergySave.StartedAt = 0;
			}

			OnFinishCooking.Invoke();
		}

		public int SecondsToFinishCooking()
		{
			// For example, StartedAt 1000, CookingTime 300 and now 1100 give 200; a timer past due
			// clamps to 0.
			var secondsToFinishCooking = StartedAt + Settings.CookingTime - Game.CurrentUnixTimestamp();
			return Mathf.Clamp(secondsToFinishCooking, 0, Settings.CookingTime);
		}

		public bool EnougnPlaceForCooking(int currentAmount)
		{
			return Settings.MaxAmount > currentAmount;
		}

		public void SetMaximumCount()
		{
			Player.EnergySave.Count = Settings.MaxAmount;
			FinishCooking();
		}

		public void ResetCount()
		{
			Player.EnergySave.Count = 0;
			StartCooking();
		}

		/// <summary>
		/// Also moves StartedAt forward by the credited intervals, so leftover time carries over.
		/// With CookingTime 300, cap 5, StartedAt 1000 and now 2000, three units are cooked.
		/// Holding 1 gives 3 and StartedAt 1900; holding 2 also gives 3, but StartedAt becomes 0
		/// because the cap is reached.
		/// </summary>
		public int CalculateGeneratedEnergyCount(int currentBallsCount)
		{
			var cookedBallsSinceLastVisit = CalculateCookedBallsSinceLastVisit();
			
			if (cookedBallsSinceLastVisit == 0 || currentBallsCount >= Settings.MaxAmount)
				return 0;
			
			cookedBallsSinceLastVisit = Mathf.Clamp(
				cookedBallsSinceLastVisit,
				0,
				Settings.MaxAmount - currentBallsCount);

			var timeInSecondsLeftForRecovery = StartedAt + cookedBallsSinceLastVisit * Settings.CookingTime;
			if (cookedBallsSinceLastVisit + currentBallsCount >= Settings.MaxAmount)
				timeInSecondsLeftForRecovery = 0;
			
			Player.EnergySave.StartedAt = timeInSecondsLeftForRecovery;
			
			return cookedBallsSinceLastVisit;
		}

		/// <summary>
		/// Remaining time on the current unit plus CookingTime for each further unit; 200 seconds
		/// left, cap 5, holding 2 and CookingTime 300 give 800.
		/// </summary>
		public int SecondsToFullStorage(int currentBallsCount)
		{
			return SecondsToFinishCooking() + (Settings.CookingTime * (Settings.MaxAmount - currentBallsCount - 1));
		}
		
		#endregion


		#region Private Methods

		private int CalculateCookedBallsSinceLastVisit()
		{
			// The CookingTime check avoids dividing by zero.
			if (!IsCooking() || SecondsToFinishCooking() > 0 || Settings.CookingTime == 0)
				return 0;

			return (Game.CurrentUnixTimestamp() - StartedAt) / Settings.CookingTime;
		}

		#endregion
	}
}
