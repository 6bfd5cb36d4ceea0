/*
 * Combined save record for the map's interaction objects: two chests plus one list for each kind
 * of object. The second constructor sorts live objects into the lists by their configured building
 * type using each object's CreateSaveData. ToJson writes every list as a JSON array under its own
 * key, followed by the two chests. The object constructors read these lists back and match entries
 * by alias.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using System.Collections.Generic;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class InteractionObjectsSaveData
    {
        public ChestSaveData AdvChest;
        public ChestSaveData DailyChest;
        /// <summary>
        /// The lists start empty rather than null, though the object constructors still check them
        /// for null.
        /// </summary>
        public List<FarmSaveData> Farms = new List<FarmSaveData>();
        public List<MarketPlaceSaveData> MarketPlaces = new List<MarketPlaceSaveData>();
        public List<EpisodeBlockerSaveData> EpisodeBlockers = new List<EpisodeBlockerSaveData>();
        public List<DecorationObjectSaveData> DecorationObjects = new List<DecorationObjectSaveData>();
        public List<ObeliskSaveData> Obelisks = new List<ObeliskSaveData>();
        public List<LevelBlockerSaveData> LevelBlockers = new List<LevelBlockerSaveData>();

        public InteractionObjectsSaveData()
        {
            // The default chests hold zero for both the time and the reward id.
            AdvChest = new ChestSaveData();
            DailyChest = new ChestSaveData();
        }

        public InteractionObjectsSaveData(IEnumerable<InteractionBaseObject> interactionObjects, BaseChestObject advChest, BaseChestObject dailyChest)
        {
            AdvChest = new ChestSaveData(advChest);
            DailyChest = new ChestSaveData(dailyChest);

            // Building types with no case below are skipped, so those objects are not saved.
            foreach (var interactionObject in interactionObjects)
            {
                switch (interactionObject.Settings.BuildingType)
                {
                    case InteractionObjectType.Farm:
                        // The cast relies on a Farm-typed object returning FarmSaveData from
                        // CreateSaveData; any other result throws InvalidCastException.
                        Farms.Add((FarmSaveData) interactionObject.CreateSaveData());
                        break;
                    case InteractionObjectType.MarketPlace:
                        // For example, MarketPlaceObject.CreateSaveData returns
                        // MarketPlaceSaveData, which matches this cast.
                        MarketPlaces.Add((MarketPlaceSaveData) interactionObject.CreateSaveData());
                        break;
                    case InteractionObjectType.LevelBlocker:
                        LevelBlockers.Add((LevelBlockerSaveData) interactionObject.CreateSaveData());
                        break;
                    case InteractionObjectType.EpisodeBlocker:
                        EpisodeBlockers.Add((EpisodeBlockerSaveData) interactionObject.CreateSaveData());
                        break;
                    case InteractionObjectType.Decoration:
                        DecorationObjects.Add((DecorationObjectSaveData) interactionObject.CreateSaveData());
                        break;
                    case InteractionObjectType.Obelisk:
                        Obelisks.Add((ObeliskSaveData) interactionObject.CreateSaveData());
                        break;
                }
            }
        }

        /// <summary>
        /// Each list becomes an array even when it is empty, so every list key is present in the
        /// output.
        /// </summary>
        public JSONObject ToJson()
        {
            var jsonObject = new JSONObject(JSONObject.Type.OBJECT);

            var array = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var farmSaveData in Farms)
                array.Add(farmSaveData.ToJson());
            jsonObject.AddField("Farms", array);

            array = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var marketPlaceSaveData in MarketPlaces)
                array.Add(marketPlaceSaveData.ToJson());
            jsonObject.AddField("MarketPlaces", array);

            array = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var episodeBlockerSaveData in EpisodeBlockers)
                array.Add(episodeBlockerSaveData.ToJson());
            jsonObject.AddField("EpisodeBlockers", array);

            array = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var decorationObjectSaveData in DecorationObjects)
                array.Add(decorationObjectSaveData.ToJson());
            jsonObject.AddField("DecorationObjects", array);

            array = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var obeliskSaveData in Obelisks)
                array.Add(obeliskSaveData.ToJson());
            jsonObject.AddField("Obelisks", array);

            array = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var levelBlockerSaveData in LevelBlockers)
                array.Add(levelBlockerSaveData.ToJson());
            jsonObject.AddField("LevelBlockers", array);

            // Chests are written as nested objects; both constructors set the two chest records,
            // so they are non-null here.
            jsonObject.AddField("AdvChest", AdvChest.ToJson());
            jsonObject.AddField("DailyChest", DailyChest.ToJson());

            return jsonObject;
        }
    }


}
