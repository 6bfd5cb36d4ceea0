/*
 * Stores a level blocker's saved state, its alias and status, and converts it to and from a JSON
 * object. Both enums are written as integers under the keys "Alias" and "Status", and the JSON
 * constructor reads the same keys back, so the two must stay in step.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class LevelBlockerSaveData : InteractionObjectBaseSaveData
    {
        public InteractionObjectStatus Status;

        public LevelBlockerSaveData() // Новый объект при первом запуске игры
        {
        }

        public LevelBlockerSaveData(JSONObject jsonObject)
        {
            Alias = (InteractionObjectAlias)(int)jsonObject["Alias"].i;
            Status = (InteractionObjectStatus)(int)jsonObject["Status"].i;
        }
        
        public LevelBlockerSaveData(LevelBlockerObject levelBlockerObject)
        {
            Alias = levelBlockerObject.Settings.Alias;
            Status = levelBlockerObject.Status;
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
