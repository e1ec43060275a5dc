/*
 * Scans the FENVELIA\Client-GUI tree under x86 Program Files for every config.json and indexes the
 * resulting GuiConfiguration objects by unit id, then by protocol. Each list is sorted by
 * GuiVersionCompare. The context menu looks up a polled unit's id and protocol here to offer the
 * versions it can launch.
 */
using System;
using System.Collections.Generic;
using FenveLia.ProcessorControl.Launcher.Compares;

namespace FenveLia.ProcessorControl.Launcher.Models
{
    public class GuiConfigurationComplex
    {
        /// <summary>
        /// Maps unit id, then protocol, to installed GUIs; a config that failed to load lands under
        /// UnitId.Unknown with an empty protocol.
        /// </summary>
        public readonly Dictionary<UnitId, Dictionary<string, List<GuiConfiguration>>> ConfigurationDictionary =
            new Dictionary<UnitId, Dictionary<string, List<GuiConfiguration>>>();

        public GuiConfigurationComplex()
        {
            var dir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\FENVELIA\\Client-GUI";

            // With no install folder the dictionary stays empty, so no Start Control GUI entry is
            // ever offered.
            if (!System.IO.Directory.Exists(dir)) return;
            System.IO.Directory.EnumerateFiles(dir, "config.json", System.IO.SearchOption.AllDirectories)
                .ForEach(file =>
                {
                    var gui = new GuiConfiguration(file);
                    if (!ConfigurationDictionary.ContainsKey(gui.Id))
                    {
                        ConfigurationDictionary.Add(gui.Id,
                            new Dictionary<string, List<GuiConfiguration>>
                                {{gui.Protocol, new List<GuiConfiguration> {gui}}});
                    }
                    else
                    {
                        var protocols = ConfigurationDictionary[gui.Id];
                        if (!protocols.ContainsKey(gui.Protocol))
                            protocols.Add(gui.Protocol, new List<GuiConfiguration> {gui});
                        else
                            protocols[gui.Protocol].Add(gui);
                    }
                });
            ConfigurationDictionary.ForEach(gui =>
                gui.Value.ForEach(
                    protocol => protocol.Value.Sort(new GuiVersionCompare())
                )
            );
        }
    }
}
