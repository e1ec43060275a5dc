/*
 * One saved entry of the unit list as JSON, with IpAddressFormatter converting the address. The
 * property initializers give ControlPort 57000 and HttpPort 55000 when a key is absent.
 */
using System.Net;
using System.Runtime.Serialization;
using FenveLia.ProcessorControl.Launcher.Formatter;
using Utf8Json;

namespace FenveLia.ProcessorControl.Launcher.Models
{
    public class IpListItem
    {
        [DataMember(Name = "address")]
        [JsonFormatter(typeof(IpAddressFormatter))]
        public IPAddress Address { get; set; }

        [DataMember(Name = "controlPort")] public int ControlPort { get; set; } = 57000;

        [DataMember(Name = "httpPort")] public int HttpPort { get; set; } = 55000;

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "number")]
        public int Number { get; set; }

        [DataMember(Name = "useport")]
        public bool UsePort { get; set; }
    }
}
