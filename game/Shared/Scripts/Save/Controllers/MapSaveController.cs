/*
 * Keeps the map's save data in memory and turns the current map state into JSON. MapData is read
 * lazily from Game.SaveManager.SaveData.Map on first access and then cached. PrepareDataForSave
 * writes houses, interaction objects and market exchange positions into that cached object before
 * serializing it, so later reads of MapData see the updated values.
 */
using System.Linq;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts.Save.JsonStructures.Map;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Controllers
{
    public class MapSaveController : AbstractSaveController
    {
        /// <summary>
        /// Marked NonSerialized, so it is left out of serialization and starts at 0.
        /// </summary>
        [System.NonSerialized]
        public int SessionLastWinHouseId = 0;
        
        private MapData _currentMapData = null;
        public MapData MapData => _currentMapData ?? (_currentMapData = Load());
        
        protected override string OldSavePath => Application.persistentDataPath + "/Map.json";
        
        public override JSONObject PrepareDataForSave()
        {
            MapManager mapManager = Game.MapManager;
            MapData data = MapData;
            // Empty houses are left out of the saved house list.
            data.HousesSaveData = mapManager.Houses.Values.Where(h => !h.IsEmptyHouse()).Select(v => v.CreateSaveData()).ToArray();
            data.InteractionObjectsSaveData = new InteractionObjectsSaveData(
                mapManager.InteractionObjects, 
                mapManager.AdvChest, 
                mapManager.DailyChest);
            data.MarketExchangePositionManagerSaveData = new MarketExchangePositionManagerSaveData(Game.MapManager.MarketExchangePositionManager);
            return MapSerialization.ToJson(data);
        }
        
        public Map.Houses.Save.HouseSaveData GetHouseSaveDataByHouseId(int houseId)
        {
            // Returns null both when the loaded data has no house array and when no entry has the
            // given id.
            return MapData.HousesSaveData == null ? 
                null 
                : MapData.HousesSaveData.FirstOrDefault(x => x.Id == houseId);
        }

        /// <summary>
        /// A null or empty stored map yields a fresh MapData instead of being parsed.
        /// </summary>
        private static MapData Load()
        {
            JSONObject mapDataJsonObj = Game.SaveManager.SaveData.Map;
            Debug.Log("Is MapData Exists: " + (mapDataJsonObj != null && mapDataJsonObj.Count > 0));

            return mapDataJsonObj == null || mapDataJsonObj.Count <= 0
                ? new MapData()
                : MapSerialization.GetMapData(mapDataJsonObj);
        } 
    }
}
