// Stand-in for Utf8Json's formatter types (Utf8Json is not served here): only the members the
// launcher calls, over Newtonsoft.Json's reader and writer.
using System;

namespace Utf8Json
{
    public interface IJsonFormatterResolver
    {
    }

    public interface IJsonFormatter<T>
    {
        void Serialize(ref JsonWriter writer, T value, IJsonFormatterResolver formatterResolver);
        T Deserialize(ref JsonReader reader, IJsonFormatterResolver formatterResolver);
    }

    public struct JsonWriter
    {
        private readonly Newtonsoft.Json.JsonWriter _writer;

        internal JsonWriter(Newtonsoft.Json.JsonWriter writer) => _writer = writer;

        public void WriteString(string value) => _writer.WriteValue(value);
    }

    public struct JsonReader
    {
        private readonly Newtonsoft.Json.JsonReader _reader;

        internal JsonReader(Newtonsoft.Json.JsonReader reader) => _reader = reader;

        public string ReadString() => (string)_reader.Value;
    }

    /// <summary>
    /// The property that carries it is read and written by that formatter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonFormatterAttribute : Attribute
    {
        public JsonFormatterAttribute(Type formatterType) => FormatterType = formatterType;

        public Type FormatterType { get; }
    }
}
