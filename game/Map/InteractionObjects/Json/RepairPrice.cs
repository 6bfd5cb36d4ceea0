/*
 * Repair cost: a set of resource price items plus one consumable with a count, which converts to
 * and from JSONObject.
 */
using System;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts.Settings;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class RepairPrice
    {
        public PriceItem[] Resources;
        public RepairConsumable Consumable;
    }
    
    [Serializable]
    public class RepairConsumable
    {
        public InteractionObjectConsumable Consumable;
        public int Count;

        /// <summary>
        /// The default is no consumable and a count of zero.
        /// </summary>
        public RepairConsumable()
        {
            Consumable = InteractionObjectConsumable.None;
            Count = 0;
        }
        
        /// <summary>
        /// Reads both fields as integers through the JSON node's i value, so the enum comes from
        /// its numeric code.
        /// </summary>
        public RepairConsumable(JSONObject jsonObject)
        {
            Consumable = (InteractionObjectConsumable) jsonObject["Consumable"].i;
            Count = (int) jsonObject["Count"].i;
        }

        /// <summary>
        /// Writes the same two keys the JSON constructor reads, with the enum stored as an int, so
        /// the two methods round-trip.
        /// </summary>
        public JSONObject ToJson()
        {
            JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField("Consumable", (int) Consumable);
            jsonObject.AddField("Count", Count);
            return jsonObject;
        }
    }
}
