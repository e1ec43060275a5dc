/*
 * Tests the launcher's saved unit list and its log. Each test first calls TestData.NewAppData().
 * It then writes unitlist.json or its temporary copy, either directly or through RestoreCollection
 * and ApplicationExit. It reads the list back through Initialize and checks the order, the fields,
 * which file wins and what is left on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using FenveLia.ProcessorControl.Launcher.Models;
using Reactive.Bindings;
using Xunit;

namespace Tests
{
    public class AppDataAccessTests
    {
        /// <summary>
        /// Builds a unit whose name and ports come from its number: number 2 gives "unit 2",
        /// ControlPort 50002 and HttpPort 8002, the values the asserts expect.
        /// </summary>
        private static GuiStartupConfiguration Unit(int number, string address) => new GuiStartupConfiguration
        {
            ListNumber = number,
            Address = IPAddress.Parse(address),
            DisplayName = "unit " + number,
            UsePort = true,
            ControlPort = 50000 + number,
            HttpPort = 8000 + number,
        };

        [Fact]
        public void SavedListComesBackSortedWithEveryField()
        {
            TestData.NewAppData().RestoreCollection(new[] { Unit(2, "127.0.0.2"), Unit(1, "::1") });

            var list = new AppDataAccess().Initialize().ToList();

            // The units were restored in the order 2 then 1 and come back as 1 then 2, sorted by
            // ListNumber.
            Assert.Equal(new[] { 1, 2 }, list.Select(u => u.ListNumber));
            // The IPv6 loopback and an IPv4 address both survive the round trip.
            Assert.Equal(IPAddress.IPv6Loopback, list[0].Address);
            Assert.Equal(IPAddress.Parse("127.0.0.2"), list[1].Address);
            Assert.Equal("unit 2", list[1].DisplayName);
            Assert.True(list[1].UsePort);
            Assert.Equal(50002, list[1].ControlPort);
            Assert.Equal(8002, list[1].HttpPort);
        }

        [Fact]
        public void TemporaryCopyWinsAndIsFoldedBackOnExit()
        {
            var appData = TestData.NewAppData();
            var saved = new ReactiveCollection<GuiStartupConfiguration> { Unit(1, "127.0.0.1") };
            // Neither file: the list is written and moved to unitlist.json.
            appData.ApplicationExit(saved);
            Assert.True(File.Exists(TestData.UnitList));
            Assert.False(File.Exists(TestData.UnitListTemporary));

            // Only unitlist.json: it is read and copied to the temporary file.
            Assert.Single(appData.Initialize());
            Assert.True(File.Exists(TestData.UnitListTemporary));

            // Restoring two units makes the next Initialize read two, not the one unit written at
            // exit.
            appData.RestoreCollection(new[] { Unit(1, "127.0.0.1"), Unit(2, "127.0.0.2") });
            Assert.Equal(2, appData.Initialize().Count());

            // Both files differ: the temporary one is copied over unitlist.json and deleted.
            appData.ApplicationExit(saved);
            // The collection passed to ApplicationExit holds one unit, yet two come back, so the
            // temporary file's content is what ends up in unitlist.json.
            Assert.False(File.Exists(TestData.UnitListTemporary));
            Assert.Equal(2, appData.Initialize().Count());

            // Only the temporary file: it is moved.
            File.Delete(TestData.UnitList);
            appData.ApplicationExit(saved);
            Assert.False(File.Exists(TestData.UnitListTemporary));
            Assert.Equal(2, appData.Initialize().Count());
        }

        [Fact]
        public void EmptiedOrMalformedListGivesAnEmptyListAndMalformedFileIsKept()
        {
            const string malformed = "[{\"address\": \"127.0.0.1\",";
            var appData = TestData.NewAppData();
            appData.RestoreCollection(new[] { Unit(1, "127.0.0.1") });
            // Restoring one unit and then calling RemoveTemporary leaves Initialize with no units.
            appData.RemoveTemporary();
            Assert.Empty(appData.Initialize());

            File.WriteAllText(TestData.UnitListTemporary, malformed);
            // A temporary file that cannot be parsed gives an empty list instead of an exception.
            Assert.Empty(appData.Initialize());

            // A malformed unitlist.json is kept as it is on exit.
            File.Delete(TestData.UnitListTemporary);
            File.WriteAllText(TestData.UnitList, malformed);
            Assert.Empty(appData.Initialize());
            appData.ApplicationExit(new ReactiveCollection<GuiStartupConfiguration>());
            // Exiting with an empty collection leaves the unreadable unitlist.json exactly as
            // written, so it is not replaced by the empty list.
            Assert.Equal(malformed, File.ReadAllText(TestData.UnitList));
        }

        [Fact]
        public void EntryWithoutPortsGetsTheDefaultPorts()
        {
            TestData.NewAppData();
            // The entry has an address, a name and a number but no port or UsePort fields.
            File.WriteAllText(TestData.UnitListTemporary, "[{\"address\": \"127.0.0.1\", \"name\": \"a\", \"number\": 1}]");

            var unit = new AppDataAccess().Initialize().Single();

            // Missing ports fall back to 57000 for control and 55000 for HTTP, and UsePort stays
            // false.
            Assert.Equal(57000, unit.ControlPort);
            Assert.Equal(55000, unit.HttpPort);
            Assert.False(unit.UsePort);
        }

        [Fact]
        public void DebugLineReachesTheDatedLogFile()
        {
            TestData.NewAppData();
            var message = "test line " + Guid.NewGuid();

            Logger.GetLogger.Debug(message);

            // The log file is named after the local date as yyyy-MM-dd.log, in the log folder
            // under AppDataAccess.RootPath.
            var log = AppDataAccess.RootPath + "\\log\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            // FileShare.ReadWrite lets the file open even while the logger may still hold it open
            // for writing.
            using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains(message, reader.ReadToEnd());
            }
        }
    }
}
