/*
 * Loads one installed GUI's config.json into bindable, read-only properties and finds the
 * executable beside it. GuiConfigurationComplex builds one of these per config file it finds and
 * groups them. The context menu later passes ExePath and ArgVersion on to the launcher.
 */
using System;
using System.IO;
using Prism.Mvvm;
using Utf8Json;

namespace FenveLia.ProcessorControl.Launcher.Models
{
    public class GuiConfiguration : BindableBase
    {
        private UnitId _id = UnitId.Unknown;
        private string _protocol;
        private Version _guiVersion;
        private string _exePath;
        private ArgVersionId _argVersion;

        public GuiConfiguration(string path)
        {
            try
            {
                // Any failure from here on goes to the catch, which overwrites all five
                // properties. That includes an unreadable file, invalid JSON, a null result or a
                // folder without an .exe.
                var bytes = File.ReadAllBytes(path);
                var guiConfig = JsonSerializer.Deserialize<GuiConfig>(bytes);
                Id = guiConfig.Id;
                Protocol = guiConfig.Protocol;
                GuiVersion = guiConfig.Version;
                ArgVersion = guiConfig.ArgVersion;
                // Takes the first .exe in the config's own folder and ignores subfolders; if there
                // are several, the choice follows GetFiles order.
                ExePath = Directory.GetFiles(Path.GetDirectoryName(path) ?? throw new InvalidOperationException(), "*.exe",
                    SearchOption.TopDirectoryOnly)[0];
            }
            catch
            {
                Id = UnitId.Unknown;
                Protocol = string.Empty;
                GuiVersion = new Version("99.99.99.99");
                ExePath = string.Empty;
                ArgVersion = ArgVersionId.Ver1;
            }
        }

        public UnitId Id
        {
            get => _id;
            private set => SetProperty(ref _id, value);
        }

        public string Protocol
        {
            get => _protocol;
            private set => SetProperty(ref _protocol, value);
        }

        public Version GuiVersion
        {
            get => _guiVersion;
            private set => SetProperty(ref _guiVersion, value);
        }

        public string ExePath
        {
            get => _exePath;
            private set => SetProperty(ref _exePath, value);
        }

        public ArgVersionId ArgVersion
        {
            get => _argVersion;
            private set => SetProperty(ref _argVersion, value);
        }
    }
}
