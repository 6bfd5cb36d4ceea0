/*
 * Stores an obelisk's saved state, its alias and status, taken from a live ObeliskObject or read
 * from JSON, and writes it back with ToJson as integers under "Alias" and "Status".
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class ObeliskSaveData : InteractionObjectBaseSaveData
    {
        public InteractionObjectStatus Status;

        public ObeliskSaveData() // Новый объект при первом запуске игры
        {
        }

        public ObeliskSaveData(JSONObject jsonObject)
        {
            Alias = (InteractionObjectAlias)(int)jsonObject["Alias"].i;
            Status = (InteractionObjectStatus)(int)jsonObject["Status"].i;
        }

        public ObeliskSaveData(ObeliskObject obelisk)
        {
            // Alias comes from the obelisk's settings and status from its current runtime state.
            Alias = obelisk.Settings.Alias;
            Status = obelisk.Status;
        }

        public JSONObject ToJson()
        {
            var jsonObj = new JSONObject(JSONObject.Type.OBJECT);

            jsonObj.AddField("Alias", (int)Alias);
            jsonObj.AddField("Status", (int)Status);

            return jsonObj;
        }
    }
}
