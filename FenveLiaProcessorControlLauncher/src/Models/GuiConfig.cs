/*
 * JSON shape of one installed GUI's config.json, which GuiConfiguration reads with Utf8Json; the
 * DataMember names give the JSON keys, so "guiver" fills Version.
 */
using System;
using System.Runtime.Serialization;

namespace FenveLia.ProcessorControl.Launcher.Models
{
    public class GuiConfig
    {
        [DataMember(Name = "unitTypeId")]
        public UnitId Id { get; set; }

        [DataMember(Name = "protocol")]
        public string Protocol { get; set; }

        [DataMember(Name = "guiver")]
        public Version Version { get; set; }

        [DataMember(Name = "argVersion")]
        public ArgVersionId ArgVersion { get; set; }
    }
}
