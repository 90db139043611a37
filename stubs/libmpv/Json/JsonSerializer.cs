// Stand-in for libmpv's JSON serializer, handing on to Newtonsoft.Json (public fields, lenient number/string conversion;
// a member whose value has another shape than its type, such as PHP's [] for an empty object, keeps its default;
// broken JSON still fails).
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace libmpv.Json
{
    public static class JsonSerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, Error = (sender, e) => e.ErrorContext.Handled = e.ErrorContext.Member != null };

        public static T DeserializeObject<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);

        public static T DeserializeObject<T>(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            using (var json = new JsonTextReader(reader))
                return Newtonsoft.Json.JsonSerializer.Create(Settings).Deserialize<T>(json);
        }

        public static void SerializeObject(Stream stream, object value)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true))
            using (var json = new JsonTextWriter(writer) { Formatting = Formatting.Indented })
                Newtonsoft.Json.JsonSerializer.Create(Settings).Serialize(json, value);
        }
    }
}
