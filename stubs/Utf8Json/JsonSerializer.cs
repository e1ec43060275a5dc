// Stand-in for Utf8Json (not served here): only the members the launcher calls, handing the JSON
// work to Newtonsoft.Json.
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Utf8Json.Formatters;

namespace Utf8Json
{
    public static class JsonSerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DataMemberContractResolver(),
            Converters = { new VersionConverter(), new PlainObjectConverter() },
        };

        public static byte[] Serialize<T>(T value)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, Settings));
        }

        /// <summary>
        /// Malformed or empty input throws.
        /// </summary>
        public static T Deserialize<T>(byte[] bytes)
        {
            // Bad input raises Newtonsoft.Json's exceptions here, where Utf8Json raises its own
            // JsonParsingException.
            using (var reader = new JsonTextReader(new StreamReader(new MemoryStream(bytes), Encoding.UTF8)))
            {
                var serializer = Newtonsoft.Json.JsonSerializer.Create(Settings);
                if (!reader.Read()) throw new JsonReaderException("No JSON value.");
                return serializer.Deserialize<T>(reader);
            }
        }

        public static string PrettyPrint(byte[] json)
        {
            return JToken.Parse(Encoding.UTF8.GetString(json)).ToString(Formatting.Indented);
        }
    }
}
