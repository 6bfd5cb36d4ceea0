/*
 * Save record for a farm's alias, farmed count, last farm time and status. It is copied from a
 * FarmObject or read from JSON and written back under the same keys.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class FarmSaveData : InteractionObjectBaseSaveData
    {
        public int FarmedCount;
        public int LastFarmTime;
        public InteractionObjectStatus Status;

        public FarmSaveData()
        {
        }

        public FarmSaveData(FarmObject farm)
        {
            Alias = farm.Settings.Alias;
            FarmedCount = farm.FarmedCount;
            LastFarmTime = farm.LastFarmTime;
            Status = farm.Status;
        }

        /// <summary>
        /// All four keys are read without presence checks, so the JSON must contain each of them.
        /// </summary>
        public FarmSaveData(JSONObject jsonObject)
        {
            Alias = (InteractionObjectAlias)(int)jsonObject["Alias"].i;
            FarmedCount = (int)jsonObject["FarmedCount"].i;
            LastFarmTime = (int)jsonObject["LastFarmTime"].i;
            Status = (InteractionObjectStatus)jsonObject["Status"].i;
        }

        public JSONObject ToJson()
        {
            var jsonObject = new JSONObject(JSONObject.Type.OBJECT);

            jsonObject.AddField("Alias", (int)Alias);
            jsonObject.AddField("FarmedCount", FarmedCount);
            jsonObject.AddField("LastFarmTime", LastFarmTime);
            // Status is stored as its integer value, as in the other save records.
            jsonObject.AddField("Status", (int)Status);

            return jsonObject;
        }
    }
}
