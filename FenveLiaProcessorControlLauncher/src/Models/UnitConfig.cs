/*
 * Body of a unit's remoteconfig.cgi reply, read by GuiStartupConfiguration. A Port of zero or less
 * makes the reply ignored, and HasWebControl stays true unless the JSON says otherwise.
 */
using System.Runtime.Serialization;

namespace FenveLia.ProcessorControl.Launcher.Models
{
    public class UnitConfig
    {
        [DataMember(Name = "unitTypeId")]
        public UnitId Id { get; set; }

        [DataMember(Name = "port")] public int Port { get; set; }

        [DataMember(Name = "protocol")] public string Protocol { get; set; }

        [DataMember(Name = "version")] public string Version { get; set; }

        [DataMember(Name = "productName")] public string Name { get; set; }

        [DataMember(Name = "description")] public string Description { get; set; }

        [DataMember(Name = "arguments")] public string Arguments { get; set; }

        [DataMember(Name = "hasWebControl")] public bool HasWebControl { get; set; } = true;
    }
}
