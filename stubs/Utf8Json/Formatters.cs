// Part of the Utf8Json stand-in (Utf8Json is not served here): how Newtonsoft.Json is told to read
// and write the way the launcher expects.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Utf8Json.Formatters
{
    /// <summary>
    /// Names come from [DataMember(Name)] even without [DataContract]; [JsonFormatter] picks the
    /// formatter of a member.
    /// </summary>
    internal class DataMemberContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            var dataMember = member.GetCustomAttribute<DataMemberAttribute>();
            if (dataMember?.Name != null) property.PropertyName = dataMember.Name;
            var formatter = member.GetCustomAttribute<JsonFormatterAttribute>();
            if (formatter != null)
            {
                property.Converter = (JsonConverter)Activator.CreateInstance(
                    typeof(FormatterConverter<>).MakeGenericType(property.PropertyType),
                    Activator.CreateInstance(formatter.FormatterType));
            }

            return property;
        }
    }

    internal class FormatterConverter<T> : JsonConverter<T>
    {
        private readonly IJsonFormatter<T> _formatter;

        public FormatterConverter(IJsonFormatter<T> formatter) => _formatter = formatter;

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, T value, Newtonsoft.Json.JsonSerializer serializer)
        {
            var jsonWriter = new JsonWriter(writer);
            _formatter.Serialize(ref jsonWriter, value, null);
        }

        public override T ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, T existingValue,
            bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            var jsonReader = new JsonReader(reader);
            return _formatter.Deserialize(ref jsonReader, null);
        }
    }

    /// <summary>
    /// For object or dynamic targets: an object becomes a Dictionary&lt;string, object&gt;, an array
    /// a List&lt;object&gt;, a number a long or a double.
    /// </summary>
    internal class PlainObjectConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(object);

        public override bool CanWrite => false;

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue,
            Newtonsoft.Json.JsonSerializer serializer)
        {
            return ToPlain(JToken.Load(reader));
        }

        private static object ToPlain(JToken token)
        {
            switch (token)
            {
                case JObject item:
                    return item.Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JArray items:
                    return items.Select(ToPlain).ToList();
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
