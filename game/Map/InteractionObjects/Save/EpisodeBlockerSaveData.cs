/*
 * Save record for an episode blocker's alias and status, read from and written to JSON with the
 * enums stored as integers.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class EpisodeBlockerSaveData : InteractionObjectBaseSaveData
    {
        public InteractionObjectStatus Status;

        public EpisodeBlockerSaveData()
        {
        }

        public EpisodeBlockerSaveData (JSONObject jsonObject)
        {
            Alias = (InteractionObjectAlias)(int)jsonObject["Alias"].i;
            Status = (InteractionObjectStatus)jsonObject["Status"].i;
        }

        /// <summary>
        /// The blocker's Settings must be set, because the alias is read from there.
        /// </summary>
        public EpisodeBlockerSaveData (EpisodeBlockerObject episodeBlocker) : this()
        {
            Alias = episodeBlocker.Settings.Alias;
            Status = episodeBlocker.Status;
        }

        public JSONObject ToJson()
        {
            var jsonObject = new JSONObject(JSONObject.Type.OBJECT);

            // The key names match the ones the JSON constructor reads, so a written record loads
            // back with the same values.
            jsonObject.AddField("Alias", (int)Alias);
            jsonObject.AddField("Status", (int)Status);

            return jsonObject;
        }
    }
}
