using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using FenveLia.ProcessorControl.Launcher.Models;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Under Mono ProgramFilesX86 is "", so the launcher looks for the literal folder
    /// "\FENVELIA\Client-GUI" below the working directory, which these tests set. Mono cannot start
    /// a program whose path holds a backslash, so one script at a plain path is started instead.
    /// </summary>
    public class ControlProgramTests : IDisposable
    {
        private readonly string _previousDirectory = Directory.GetCurrentDirectory();
        private readonly string _programs;
        private readonly string _script;

        public ControlProgramTests()
        {
            var folder = Path.Combine(TestData.Folder, "programs");
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            _programs = Path.Combine(folder, "\\FENVELIA\\Client-GUI");
            if (Directory.Exists(_programs)) Directory.Delete(_programs, true);
            Install("new", "{\"unitTypeId\": 3, \"protocol\": \"P2\", \"guiver\": \"2.0.0.0\", \"argVersion\": \"Ver1\"}");
            Install("old", "{\"unitTypeId\": 3, \"protocol\": \"P2\", \"guiver\": \"1.5.0.0\", \"argVersion\": 0}");
            Install("other", "{\"unitTypeId\": 3, \"protocol\": \"P1\", \"guiver\": \"1.0.0.0\", \"argVersion\": 1}");
            Install("broken", "{\"unitTypeId\": 3,");
            // Writes its arguments, one a line, to args.txt beside it.
            _script = Path.Combine(folder, "gui.exe");
            File.WriteAllText(_script, "#!/bin/sh\nprintf '%s\\n' \"$@\" > args.txt\nsleep 1\n");
            Process.Start("chmod", "+x " + _script).WaitForExit();
        }

        public void Dispose() => Directory.SetCurrentDirectory(_previousDirectory);

        /// <summary>
        /// A config.json beside the program it describes.
        /// </summary>
        private void Install(string name, string config)
        {
            var folder = Path.Combine(_programs, name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "config.json"), config);
            File.WriteAllText(Path.Combine(folder, "gui.exe"), "");
        }

        /// <summary>
        /// Starts the program as the launcher does, with the argument version of the one found,
        /// and gives what it was started with once it has exited.
        /// </summary>
        private string[] Run(GuiStartupConfiguration unit, GuiConfiguration program)
        {
            RunExe.RunCommand(_script, unit, program.ArgVersion);
            Assert.Equal(UnitState.GuiOpen, unit.State);
            PollingTests.WaitFor(() => unit.State == UnitState.Active);
            return File.ReadAllLines(Path.Combine(Path.GetDirectoryName(_script), "args.txt"));
        }

        [Fact]
        public void ProgramsAreGroupedByIdAndProtocolOldestFirst()
        {
            var programs = new GuiConfigurationComplex().ConfigurationDictionary;

            Assert.Equal(new[] { new Version(1, 5, 0, 0), new Version(2, 0, 0, 0) },
                programs[(UnitId)3]["P2"].Select(program => program.GuiVersion));
            Assert.Equal(new[] { "Legacy", "Ver1" }, programs[(UnitId)3]["P2"].Select(program => program.ArgVersion.ToString()));
            Assert.Single(programs[(UnitId)3]["P1"]);
            var broken = Assert.Single(programs[UnitId.Unknown][""]);
            Assert.Equal(new Version(99, 99, 99, 99), broken.GuiVersion);
        }

        /// <summary>
        /// The path of a double click (its warning boxes are WPF, so it cannot run here): the first
        /// program for the unit's id and protocol; the menu offers the others.
        /// </summary>
        [Fact]
        public void ProgramStartsWithTheArgumentsOfItsVersionWhileTheUnitIsGuiOpen()
        {
            var port = PollingTests.FreePort();
            using (PollingTests.StartUnit(port))
            using (var unit = new GuiStartupConfiguration
            {
                Address = IPAddress.Loopback, DisplayName = "rack \"A\"", UsePort = true, HttpPort = port, ControlPort = 57000,
            })
            {
                unit.StartPolling();
                PollingTests.WaitFor(() => unit.State == UnitState.Active);
                var programs = new GuiConfigurationComplex().ConfigurationDictionary[unit.Id][unit.Protocol];

                Assert.Equal(new[] { "--address", "127.0.0.1", "--port", "57000" }, Run(unit, programs[0]));
                Assert.Equal(new[] { "--address", "127.0.0.1", "--port", "57000", "--option", "say \"hi\"", "--name", "rack \"A\"" },
                    Run(unit, programs[1]));

                // A program that cannot be started leaves the unit Active, to be started again.
                RunExe.RunCommand(Path.Combine(TestData.Folder, "missing.exe"), unit, programs[0].ArgVersion);
                Assert.Equal(UnitState.Active, unit.State);
            }
        }
    }
}
