/*
 * Three overloads each build a new JSON object with one float field per component, keyed by the
 * lowercase component names of Unity's structs.
 */
using UnityEngine;

namespace Welvalin.Shared.Scripts.Helpers
{
    /// <summary>
    /// Writes vectors and colours with the field names JsonUtility reads back.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// For example, (1, 2) is written as {"x":1,"y":2}.
        /// </summary>
        public static JSONObject ToJson(Vector2 value)
        {
            var result = new JSONObject(JSONObject.Type.OBJECT);
            result.AddField("x", value.x);
            result.AddField("y", value.y);
            return result;
        }

        public static JSONObject ToJson(Vector3 value)
        {
            var result = new JSONObject(JSONObject.Type.OBJECT);
            result.AddField("x", value.x);
            result.AddField("y", value.y);
            result.AddField("z", value.z);
            return result;
        }

        /// <summary>
        /// Writes Color's float components as they are, without converting them to bytes.
        /// </summary>
        public static JSONObject ToJson(Color value)
        {
            var result = new JSONObject(JSONObject.Type.OBJECT);
            result.AddField("r", value.r);
            result.AddField("g", value.g);
            result.AddField("b", value.b);
            result.AddField("a", value.a);
            return result;
        }
    }
}
