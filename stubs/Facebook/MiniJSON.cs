// Stand-in for the Facebook SDK's MiniJSON (Facebook.MiniJSON.Json): writes values, dictionaries and lists as JSON text.
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string Serialize(object obj) => JsonSerializer.Serialize(obj, obj?.GetType() ?? typeof(object), Options);
    }
}
