/*
 * Stores the marketplace's saved state (alias, level and status), taken from a live
 * MarketPlaceObject or read from JSON, and writes it back with ToJson under the keys "Alias",
 * "Level" and "Status".
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class MarketPlaceSaveData : InteractionObjectBaseSaveData
    {
        public int Level;
        public InteractionObjectStatus Status;

        public MarketPlaceSaveData() // Новый объект при первом запуске игры
        {
        }

        public MarketPlaceSaveData(MarketPlaceObject marketPlaceObject)
        {
            Alias = marketPlaceObject.Settings.Alias;
            Level = marketPlaceObject.Level;
            Status = marketPlaceObject.Status;
        }

        /// <summary>
        /// The .i values are cast back to the enums; C# enum casts do not check range, so an
        /// unknown integer is kept as is.
        /// </summary>
        public MarketPlaceSaveData(JSONObject jsonObject)
        {
            Alias = (InteractionObjectAlias)(int)jsonObject["Alias"].i;
            Level = (int)jsonObject["Level"].i;
            Status = (InteractionObjectStatus)(int)jsonObject["Status"].i;
        }

        public JSONObject ToJson()
        {
            var jsonObj = new JSONObject(JSONObject.Type.OBJECT);

            jsonObj.AddField("Alias", (int)Alias);
            jsonObj.AddField("Level", Level);
            jsonObj.AddField("Status", (int)Status);

            return jsonObj;
        }
    }
}
