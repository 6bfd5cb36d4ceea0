/*
 * Converts map save data to and from JSONObject trees. ToJson writes five named sections: the
 * houses array, interaction objects, the market exchange manager, the last played level id and the
 * finished level count. The Get* extension readers each pull one of those sections back out of the
 * same object, so the section name constants must match on both sides. Each reader returns an
 * empty or zero default when its section is absent or null, so saves written without a section
 * still load. GetMapData only passes the whole object to the MapData constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.Map;
using Welvalin.Map.Houses.Save;
using Welvalin.Map.InteractionObjects.Save;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Map
{
    // ReSharper disable once InconsistentNaming
    public static class MapSerialization
    {
        /// <summary>
        /// Keys of the top-level map object. Renaming any of them makes existing saves load that
        /// section as its empty default.
        /// </summary>
        private const string HousesSaveSectionName = "HousesSaveData";
        private const string InteractionObjectsSaveSectionName = "InteractionObjectsSaveData";
        private const string MarketManagerSaveSectionName = "MarketExchangePositionManagerSaveData";
        private const string LastPlayedLevelIdSectionName = "LastPlayedLevelId";
        private const string LevelFinishedCountSectionName = "LevelFinishedCount";
        
        public static MapData GetMapData(this JSONObject data)
        {
            return new MapData(data);
        }

        public static JSONObject ToJson(this MapData mapData)
        {
            var result = new JSONObject(JSONObject.Type.OBJECT);

            var housesSaveDataArray = new JSONObject(JSONObject.Type.ARRAY);
            // Each house serializes itself in HousesSaveData order, and GetHouseSaveData rebuilds
            // the array in the same index order.
            foreach (var house in mapData.HousesSaveData)
            {
                housesSaveDataArray.Add(house.ToJson());
            }

            result.AddField(HousesSaveSectionName, housesSaveDataArray);

            result.AddField(InteractionObjectsSaveSectionName, mapData.InteractionObjectsSaveData.ToJson());

            result.AddField(MarketManagerSaveSectionName, mapData.MarketExchangePositionManagerSaveData.ToJson());
            // Both counters are written as plain JSON numbers, and the readers narrow the stored
            // long back to int.
            result.AddField(LastPlayedLevelIdSectionName, mapData.LastPlayedLevelId);

            result.AddField(LevelFinishedCountSectionName, mapData.LevelFinishedCount);

            return result;
        }

        public static HouseSaveData[] GetHouseSaveData(this JSONObject baseData)
        {
            // A missing key and a null value are treated the same. Both return an empty array
            // rather than null, so callers can iterate without checks.
            if (!baseData.HasField(HousesSaveSectionName) || baseData[HousesSaveSectionName] == null)
            {
                return new HouseSaveData[0];
            }

            // ReSharper disable once InconsistentNaming
            var jsonHouses = baseData[HousesSaveSectionName];

            // The array is sized from the JSON array count, so an empty JSON array yields a
            // zero-length result.
            var result = new HouseSaveData[jsonHouses.Count];
            for (var i = 0; i < jsonHouses.Count; i++)
            {
                result[i] = new HouseSaveData(jsonHouses[i]);
            }

            return result;
        }

        public static InteractionObjectsSaveData GetInteractionObjects(this JSONObject baseData)
        {
            // An absent or null section gives a default-constructed InteractionObjectsSaveData
            // instead of reading any fields.
            if (!baseData.HasField(InteractionObjectsSaveSectionName) ||
                baseData[InteractionObjectsSaveSectionName] == null)
            {
                return new InteractionObjectsSaveData();
            }

            var interactionObjectsJson = baseData[InteractionObjectsSaveSectionName];
            var advChestData = interactionObjectsJson["AdvChest"];
            
            // Daily chest data has "Chest" name in old save files
            // so if there is no "DailyChest" filed, get data from "Chest"
            var dailyChestData = interactionObjectsJson["DailyChest"] ?? interactionObjectsJson["Chest"];

            // Each list maps one JSON array element to one save-data object and keeps stored
            // order. The two chest entries are built from single objects rather than arrays.
            var result = new InteractionObjectsSaveData
            {
                Farms = interactionObjectsJson["Farms"].list.Select(item => new FarmSaveData(item)).ToList(),
                MarketPlaces = interactionObjectsJson["MarketPlaces"].list
                    .Select(item => new MarketPlaceSaveData(item)).ToList(),

                EpisodeBlockers = interactionObjectsJson["EpisodeBlockers"].list
                    .Select(item => new EpisodeBlockerSaveData(item)).ToList(),

                DecorationObjects = interactionObjectsJson["DecorationObjects"].list
                    .Select(item => new DecorationObjectSaveData(item)).ToList(),

                Obelisks = interactionObjectsJson["Obelisks"].list
                    .Select(item => new ObeliskSaveData(item)).ToList(),

                LevelBlockers = interactionObjectsJson["LevelBlockers"].list
                    .Select(item => new LevelBlockerSaveData(item)).ToList(),

                AdvChest = new ChestSaveData(advChestData),
                DailyChest = new ChestSaveData(dailyChestData),
            };

            return result;
        }

        public static MarketExchangePositionManagerSaveData GetMarket(this JSONObject baseData)
        {
            // Without a market section the manager data is default-constructed and no positions
            // are read.
            if (!baseData.HasField(MarketManagerSaveSectionName) ||
                baseData[MarketManagerSaveSectionName] == null)
            {
                return new MarketExchangePositionManagerSaveData();
            }

            var json = baseData[MarketManagerSaveSectionName];
            var positions = new List<string>();
            // Copies the finished position names as strings in stored order. The array is not
            // modified inside the loop, so re-reading its Count each pass is stable.
            for (var i = 0; i < json["ExchangeFinishedPositions"].Count; i++)
            {
                positions.Add(json["ExchangeFinishedPositions"][i].str);
            }

            // ExchangeStartedTime is stored as a JSON integer (long) and narrowed to int by an
            // unchecked cast, which keeps only the low 32 bits.
            var result = new MarketExchangePositionManagerSaveData
            {
                CurrentExchangePositionName = json["CurrentExchangePositionName"].str,
                ExchangeStartedTime = (int) json["ExchangeStartedTime"].i,
                ExchangeFinishedPositions = positions
            };

            return result;
        }

        public static int GetLastPlayedLevelId(this JSONObject baseData)
        {
            // Returns 0 both for a stored 0 and for an absent or null key, so callers cannot tell
            // the two apart.
            if (!baseData.HasField(LastPlayedLevelIdSectionName) ||
                baseData[LastPlayedLevelIdSectionName] == null)
            {
                return 0;
            }

            var result = (int) baseData[LastPlayedLevelIdSectionName].i;
            return result;
        }

        public static int GetLevelFinishedCount(this JSONObject baseData)
        {
            // Uses the same default rule as the last played level: a save without this key reads
            // as zero finished levels.
            if (!baseData.HasField(LevelFinishedCountSectionName) ||
                baseData[LevelFinishedCountSectionName] == null)
            {
                return 0;
            }

            var result = (int) baseData[LevelFinishedCountSectionName].i;
            return result;
        }
    }
}
