/*
 * Save record for a decoration object's alias and status, with both enums stored as integers in
 * JSON.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class DecorationObjectSaveData : InteractionObjectBaseSaveData
    {
        public InteractionObjectStatus Status;

        public DecorationObjectSaveData()
        {
        }

        /// <summary>
        /// Both keys are read without a presence check, so the JSON must contain Alias and Status.
        /// </summary>
        public DecorationObjectSaveData(JSONObject jsonObject)
        {
            Alias = (InteractionObjectAlias)(int)jsonObject["Alias"].i;
            Status = (InteractionObjectStatus)jsonObject["Status"].i;
        }

        public DecorationObjectSaveData(DecorationObject decorationObject)
        {
            Alias = decorationObject.Settings.Alias;
            Status = decorationObject.Status;
        }

        public JSONObject ToJson()
        {
            var jsonObject = new JSONObject(JSONObject.Type.OBJECT);

            // Written as ints so that the JSON constructor can cast them back to the enums.
            jsonObject.AddField("Alias", (int)Alias);
            jsonObject.AddField("Status", (int)Status);

            return jsonObject;
        }
    }
}
