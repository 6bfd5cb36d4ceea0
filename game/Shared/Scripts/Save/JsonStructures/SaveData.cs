/*
 * Wraps a full save as three JSON sections (player, map and local data) plus a version string, and
 * converts it to and from one JSON text. The string constructor accepts text only when all three
 * sections are present. IsFilled reports whether usable player and map data were loaded.
 */
using System;

// ReSharper disable InconsistentNaming

namespace Welvalin.Shared.Scripts.Save.JsonStructures
{
    [Serializable]
    public class SaveData
    {
        private readonly JSONObject _player;
        private readonly JSONObject _map;
        private readonly JSONObject _localData;
        private readonly string _saveVersion;

        public SaveData()
        {
            _player = new JSONObject();
            _map = new JSONObject();
            _localData = new JSONObject();
            _saveVersion = String.Empty;
        }

        public SaveData(JSONObject player, JSONObject map, JSONObject localData, string saveVersion)
        {
            _player = player;
            _map = map;
            _localData = localData;
            _saveVersion = saveVersion;
        }

        public SaveData(string jsonString)
        {
            // Empty input or text missing a section returns early and leaves every field null, so
            // IsFilled then returns false.
            if (String.IsNullOrEmpty(jsonString))
            {
                return;
            }

            var result = new JSONObject(jsonString);
            if (result.Count == 0 || !result.HasFields(MapKey, PlayerKey, LowKey))
            {
                return;
            }

            _player = result.GetField(PlayerKey);
            _map = result.GetField(MapKey);
            _localData = result.GetField(LowKey);
            // Saves written without a version key load with an empty version string.
            _saveVersion = result.HasField(SaveVersionKey) ? result.GetField(SaveVersionKey).str : String.Empty;
        }

        private const string PlayerKey = "player";
        private const string MapKey = "map";
        private const string LowKey = "localData";
        private const string SaveVersionKey = "saveVersion";

        public JSONObject Player => _player;

        public JSONObject Map => _map;

        public JSONObject LocalData => _localData;

        public string SaveVersion => _saveVersion;

        public override string ToString()
        {
            // Writes the version first, then the three sections, under the same keys the string
            // constructor reads.
            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField(SaveVersionKey, _saveVersion);
            json.AddField(PlayerKey, _player);
            json.AddField(MapKey, _map);
            json.AddField(LowKey, _localData);
            return json.ToString();
        }

        public bool IsFilled()
        {
            // Requires player and map to be non-null, not JSON null and non-empty. Local data and
            // version are not checked.
            return _player != null && _map != null && !_player.IsNull && !_map.IsNull && _player.Count > 0 &&
                   _map.Count > 0;
        }
    }
}
