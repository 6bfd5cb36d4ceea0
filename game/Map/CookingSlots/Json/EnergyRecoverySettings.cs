/*
 * Holds the energy cap and the seconds one unit of energy takes to recover.
 */
namespace Welvalin.Map.CookingSlots.Json
{
	[System.Serializable]
	public class EnergyRecoverySettings
	{		
		public int MaxAmount;
		public int CookingTime;
	}
}
