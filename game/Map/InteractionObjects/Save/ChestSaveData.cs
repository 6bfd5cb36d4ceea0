/*
 * Save record for a chest's last opening time and current reward id. It is built from a
 * BaseChestObject or from JSON and written back under the same two keys.
 */
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class ChestSaveData
    {
        public int TimeLastOpened;
        public int CurrentRewardId;

        public ChestSaveData()
        {
            TimeLastOpened = 0;
            CurrentRewardId = 0;
        }

        public ChestSaveData(JSONObject jsonObject)
        {
            // A null object leaves both fields at 0, the same as the default constructor.
            if (jsonObject == null)
                return;

            TimeLastOpened = (int) jsonObject["TimeLastOpened"].i;
            CurrentRewardId = (int) jsonObject["CurrentRewardId"].i;
        }

        /// <summary>
        /// Takes a snapshot of the chest's two values at save time.
        /// </summary>
        public ChestSaveData(BaseChestObject chestObject) : this()
        {
            TimeLastOpened = chestObject.TimeLastOpened;
            CurrentRewardId = chestObject.CurrentRewardId;
        }

        public JSONObject ToJson()
        {
            var jsonObject = new JSONObject(JSONObject.Type.OBJECT);

            jsonObject.AddField("TimeLastOpened", TimeLastOpened);
            jsonObject.AddField("CurrentRewardId", CurrentRewardId);

            return jsonObject;
        }

    }
}
