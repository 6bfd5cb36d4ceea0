/*
 * Holds the map save state: houses, interactive objects, market exchange positions, the last
 * played level and a finished-level count. The parameterless constructor gives an empty default
 * state, and the JSON constructor takes each field from MapSerialization. GetLastOpenedHouseId
 * derives the highest id among houses that have points.
 */
using Welvalin.Map.Houses.Save;
using Welvalin.Map.InteractionObjects.Save;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Map
{
	[System.Serializable]
	public class MapData
	{
		public HouseSaveData[] HousesSaveData;
		
		public InteractionObjectsSaveData InteractionObjectsSaveData;
		
		public MarketExchangePositionManagerSaveData MarketExchangePositionManagerSaveData;
		
		public int LastPlayedLevelId;
		
		public int LevelFinishedCount;
		
		
		/// <summary>
		/// LastPlayedLevelId and LevelFinishedCount stay at 0 in the default state.
		/// </summary>
		public MapData()
		{
			HousesSaveData = new HouseSaveData[]{};
			InteractionObjectsSaveData = new InteractionObjectsSaveData();
			MarketExchangePositionManagerSaveData = new MarketExchangePositionManagerSaveData();
		}
		
		public MapData(JSONObject data)
		{
			HousesSaveData = MapSerialization.GetHouseSaveData(data);
			InteractionObjectsSaveData = MapSerialization.GetInteractionObjects(data);
			MarketExchangePositionManagerSaveData = MapSerialization.GetMarket(data);
			LastPlayedLevelId = MapSerialization.GetLastPlayedLevelId(data);
			LevelFinishedCount = MapSerialization.GetLevelFinishedCount(data);
		}
		
		/// <summary>
		/// Returns the largest Id among houses with Points above 0, and never less than 1. Houses
		/// (Id 2, 0 points), (Id 3, 5 points) and (Id 1, 4 points) give 3; if no house has points,
		/// the result is 1.
		/// </summary>
		public int GetLastOpenedHouseId()
		{
			if (HousesSaveData == null || HousesSaveData.Length == 0)
			{
				return 1;
			}
			
			int result = 1;
			for (int i = 0; i < HousesSaveData.Length; i++)
			{
				if (HousesSaveData[i].Points > 0)
				{
					if (HousesSaveData[i].Id > result)
					{
						result = HousesSaveData[i].Id;
					}
				}
			}

			return result;
		}
	}
}
