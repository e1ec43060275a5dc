/*
 * A Utf8Json formatter that writes an IPAddress as its JSON string text and reads it back the same
 * way.
 */
using System.Net;
using Utf8Json;

namespace FenveLia.ProcessorControl.Launcher.Formatter;

public class IpAddressFormatter : IJsonFormatter<IPAddress>
{
    public void Serialize(
        ref JsonWriter writer,
        IPAddress value,
        IJsonFormatterResolver formatterResolver)
    {
        writer.WriteString(value.ToString());
    }

    public IPAddress Deserialize(
        ref JsonReader reader,
        IJsonFormatterResolver formatterResolver)
    {
        if (!IPAddress.TryParse(reader.ReadString(), out var ipAddress))
        {
            return IPAddress.Any;
        }
        
        return ipAddress;
    }
}
