/*
 * Serializable energy record holding the current count and the recovery start timestamp. It can be
 * built fresh, from a model or from JSON, and is written back with ToJson.
 */
using Welvalin.Map.CookingSlots.Models;
using UnityEngine;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.Map.CookingSlots.Save
{
	[System.Serializable]
	public class EnergySave
	{
		/// <summary>
		/// A fresh save starts full with no timer running.
		/// </summary>
		public EnergySave()
		{
			Count = MapManager.SettingsController.EnergyRecoverySettings.MaxAmount;
			StartedAt = 0;
		}

		public EnergySave(EnergyRecoverySlotModel model) : this()
		{
			StartedAt = model.StartedAt;
			Count = model.CookingSlotSave.Count;

			// A model below the cap with no timer would never regain energy offline, so this
			// throws instead.
			if (StartedAt == 0 && Count < MapManager.SettingsController.EnergyRecoverySettings.MaxAmount)
			{
				Debug.LogError("Logic error. Will produce nothing while offline");
				
				throw new System.Exception();
			}
		}

		public EnergySave(JSONObject jsonObject)
		{
			StartedAt = (int)jsonObject["StartedAt"].i;
			var count = jsonObject["Count"];
			// A missing Count reads as 0; this constructor skips the settings-based defaults.
			Count = count != null ? (int)count.i : 0;
		}

		public int Count { get; set; }
		public int StartedAt;

		#region Public Methods

		public JSONObject ToJson()
		{
			var jsonObject = new JSONObject(JSONObject.Type.OBJECT);
			jsonObject.AddField("StartedAt", StartedAt);
			jsonObject.AddField("Count", Count);
			return jsonObject;
		}

		#endregion
	}
}
