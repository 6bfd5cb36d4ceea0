using System;
using System.Text;

namespace Welvalin.Utils
{
    /// <summary>
    /// The save file's encoding: the text's UTF-8 bytes as Base64.
    /// </summary>
    public static class StringUtils
    {
        public static string SerializeToString(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        public static T DeserializeFromString<T>(string data)
        {
            return (T) (object) Encoding.UTF8.GetString(Convert.FromBase64String(data));
        }
    }
}
