/*
 * Holds a snapshot of one house's progress for saving. It is filled either from a live HouseModel
 * or from a JSON object, and ToJson writes the same ten keys that the JSON constructor reads back,
 * so a round trip keeps every field. IsCleaning stores the result of the model's IsCleaning() call
 * at the moment of the snapshot. The Consumable enum travels as its integer value.
 */
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.Map.Houses.Save
{
    public class HouseSaveData
    {
        public int Id;
        public int Points;
        public int Level;
        public bool IsCleaning;
        public int TimesLaunched;
        public int TimesCompleted;
        public int TimesLost;
        public int TimesCompletedOnLevel;
        public int AdvWatchedCount;
        public InteractionObjectConsumable Consumable;

        public HouseSaveData()
        {
        }

        /// <summary>
        /// Copies the house's current values; Id comes from the house's settings rather than from
        /// the model itself.
        /// </summary>
        public HouseSaveData(HouseModel house)
        {
            Id = house.Settings.Id;
            Points = house.Points;
            Level = house.Level;
            IsCleaning = house.IsCleaning();
            TimesLaunched = house.TimesLaunched;
            TimesCompleted = house.TimesCompleted;
            TimesLost = house.TimesLost;
            TimesCompletedOnLevel = house.TimesCompletedOnLevel;
            AdvWatchedCount = house.AdvWatchedCount;
            Consumable = house.Consumable;
        }

        /// <summary>
        /// Each key is read with .i, a long, and narrowed to int. Consumable is narrowed to int and
        /// then cast to the enum, which matches how ToJson writes it.
        /// </summary>
        public HouseSaveData(JSONObject jsonObject)
        {
            Id = (int)jsonObject["Id"].i;
            Points = (int)jsonObject["Points"].i;
            Level = (int)jsonObject["Level"].i;
            IsCleaning = jsonObject["IsCleaning"].b;
            TimesLaunched = (int)jsonObject["TimesLaunched"].i;
            TimesCompleted = (int)jsonObject["TimesCompleted"].i;
            TimesLost = (int)jsonObject["TimesLost"].i;
            TimesCompletedOnLevel = (int)jsonObject["TimesCompletedOnLevel"].i;
            AdvWatchedCount = (int)jsonObject["AdvWatchedCount"].i;
            Consumable = (InteractionObjectConsumable)(int)jsonObject["Consumable"].i;
        }

        /// <summary>
        /// The key names here must match the strings the JSON constructor reads, or a saved house
        /// will not load back.
        /// </summary>
        public JSONObject ToJson()
        {
            var jsonObject = new JSONObject(JSONObject.Type.OBJECT);

            jsonObject.AddField("Id", Id);
            jsonObject.AddField("Points", Points);
            jsonObject.AddField("Level", Level);
            jsonObject.AddField("IsCleaning", IsCleaning);
            jsonObject.AddField("TimesLaunched", TimesLaunched);
            jsonObject.AddField("TimesCompleted", TimesCompleted);
            jsonObject.AddField("TimesLost", TimesLost);
            jsonObject.AddField("TimesCompletedOnLevel", TimesCompletedOnLevel);
            jsonObject.AddField("AdvWatchedCount", AdvWatchedCount);
            jsonObject.AddField("Consumable", (int)Consumable);

            return jsonObject;
        }
    }
}
