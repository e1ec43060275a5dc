/*
 * Drives MainWindowViewModel through its commands, with DialogHost acting as the user inside each
 * dialog it opens. Every test starts from a freshly emptied data folder that holds two saved
 * loopback units. Each test checks both the view model's collection and what a new AppDataAccess
 * reads back from disk.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using FenveLia.ProcessorControl.Launcher.Models;
using FenveLia.ProcessorControl.Launcher.ViewModels;
using Xunit;

namespace Tests
{
    public class MainWindowViewModelTests : IDisposable
    {
        private readonly DialogHost _dialogs = new DialogHost();
        private readonly MainWindowViewModel _viewModel;

        /// <summary>
        /// Starts the window's view model on a saved list of two units that nothing answers for.
        /// </summary>
        public MainWindowViewModelTests()
        {
            // UsePort is on, so polling asks each unit on its own HttpPort rather than the default
            // port 80; each port was free when picked, so nothing answers until a test starts a
            // unit there.
            TestData.NewAppData().RestoreCollection(new[] { 1, 2 }.Select(number => new GuiStartupConfiguration
            {
                ListNumber = number,
                Address = IPAddress.Loopback,
                DisplayName = "unit " + number,
                UsePort = true,
                HttpPort = PollingTests.FreePort(),
                ControlPort = 57000,
            }));
            // Built after the list is saved, so the view model starts out with these two units.
            _viewModel = new MainWindowViewModel(_dialogs);
        }

        /// <summary>
        /// Stops every unit's polling loop, which otherwise keeps running after the test ends.
        /// </summary>
        public void Dispose() => _viewModel.PollingStopCommand.Execute();

        /// <summary>
        /// xunit waits for every async void that a test starts, and a unit's polling is one that
        /// runs until Dispose stops it; without the test's context xunit does not wait for it.
        /// </summary>
        private static void PollingOutlivesTheTest() => SynchronizationContext.SetSynchronizationContext(null);

        /// <summary>
        /// Reads the saved list through a fresh AppDataAccess, so it shows what reached disk, as
        /// "number name" strings such as "1 unit 1".
        /// </summary>
        private static string[] SavedNames() =>
            new AppDataAccess().Initialize().Select(unit => unit.ListNumber + " " + unit.DisplayName).ToArray();

        [Fact]
        public void AddUnitChecksTheEntryThenAddsItNumberedSavedAndPolled()
        {
            PollingOutlivesTheTest();
            // One CanExecute result for each of the three entries the editor is given below.
            var okAllowed = new bool[3];
            _dialogs.User = dialog =>
            {
                var editor = (UnitEditorViewModel)dialog;
                // 256 is outside an IPv4 octet's 0 to 255 range, so the address is refused and OK
                // stays disabled.
                editor.Address.Value = "127.0.0.256";
                okAllowed[0] = editor.OkCommand.CanExecute();
                editor.Address.Value = "127.0.0.3";
                editor.IsNat.Value = true;
                // With NAT on, a control port of 0 is refused; 57003 is then accepted, giving
                // false, false, true.
                editor.ControlPort.Value = 0;
                okAllowed[1] = editor.OkCommand.CanExecute();
                editor.ControlPort.Value = 57003;
                okAllowed[2] = editor.OkCommand.CanExecute();
                editor.Name.Value = "new";
                editor.OkCommand.Execute();
            };

            // DialogHost runs the User action synchronously inside ShowDialog, so when Execute
            // returns the editor has closed and its result has been handled.
            _viewModel.AddUnitCommand.Execute();

            Assert.Equal(new[] { "UnitEditor" }, _dialogs.Names);
            Assert.Equal(new[] { false, false, true }, okAllowed);
            var added = _viewModel.GuiStartupConfigurationCollection.Last();
            // Numbering continues after the two saved units, so the new one is 3.
            Assert.Equal(3, added.ListNumber);
            Assert.Equal(IPAddress.Parse("127.0.0.3"), added.Address);
            Assert.Equal(57003, added.ControlPort);
            Assert.Equal(new[] { "1 unit 1", "2 unit 2", "3 new" }, SavedNames());
            PollingTests.WaitFor(() => added.State == UnitState.Searching);
        }

        [Fact]
        public void EditChangesTheRowInPlaceAndSavesIt()
        {
            PollingOutlivesTheTest();
            // Index 1 is the second saved unit, "unit 2".
            var row = _viewModel.GuiStartupConfigurationCollection[1];
            _viewModel.CurrentRowItem = row;
            // The context menu's Edit entry runs this; the menu itself is WPF.
            void Edit() => typeof(MainWindowViewModel).GetMethod("EditUnitNotificationExecute", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(_viewModel, null);

            // A cancelled edit polls the row again: the unit that starts answering meanwhile makes it Active.
            HttpListener unit = null;
            // The unit starts listening on the row's port while the dialog is still open, so the
            // poll that follows the cancel finds it.
            _dialogs.User = dialog =>
            {
                unit = PollingTests.StartUnit(row.HttpPort);
                ((UnitEditorViewModel)dialog).CancelCommand.Execute();
            };
            Edit();
            // Disposing the listener after the wait stops the unit answering for the rest of the
            // test.
            using (unit) PollingTests.WaitFor(() => row.State == UnitState.Active);

            _dialogs.User = dialog =>
            {
                var editor = (UnitEditorViewModel)dialog;
                // The editor opens filled with the row's current values.
                Assert.Equal("unit 2", editor.Name.Value);
                editor.Name.Value = "renamed";
                editor.Address.Value = "127.0.0.9";
                editor.OkCommand.Execute();
            };

            Edit();

            // The same instance stays in the list: the edit writes into the existing row rather
            // than replacing it.
            Assert.Same(row, _viewModel.GuiStartupConfigurationCollection[1]);
            Assert.Equal(IPAddress.Parse("127.0.0.9"), row.Address);
            Assert.Equal(new[] { "1 unit 1", "2 renamed" }, SavedNames());
        }

        [Fact]
        public void RemovingUnitsRenumbersAndSavesTheRest()
        {
            var list = _viewModel.GuiStartupConfigurationCollection;

            // After the first unit goes, the remaining one is renumbered from 2 to 1 and the list
            // is saved again.
            list.RemoveOnScheduler(list[0]);
            Assert.Equal(new[] { "1 unit 2" }, SavedNames());

            list.RemoveOnScheduler(list[0]);
            // Removing the last unit saves an empty list.
            Assert.Empty(new AppDataAccess().Initialize());
        }

        [Fact]
        public void StopAndStartPolling()
        {
            PollingOutlivesTheTest();
            // Waiting for Searching shows that polling was running before it is stopped.
            PollingTests.WaitFor(() => _viewModel.GuiStartupConfigurationCollection.All(unit => unit.State == UnitState.Searching));

            _viewModel.PollingStopCommand.Execute();
            // Stopping sets every unit to DisConnect before Execute returns.
            Assert.All(_viewModel.GuiStartupConfigurationCollection, unit => Assert.Equal(UnitState.DisConnect, unit.State));
            Assert.False(_viewModel.EnablePolling.Value);
            // EnablePollingInverse always holds the opposite of EnablePolling.
            Assert.True(_viewModel.EnablePollingInverse.Value);

            _viewModel.PollingStartCommand.Execute();
            Assert.True(_viewModel.EnablePolling.Value);
            PollingTests.WaitFor(() => _viewModel.GuiStartupConfigurationCollection.All(unit => unit.State == UnitState.Searching));
        }

        [Fact]
        public void ClosingStopsPollingAndWritesTheList()
        {
            var closing = new CancelEventArgs();

            // The command gets the window's closing arguments and leaves Cancel false, so the
            // window may close.
            _viewModel.ClosingCommand.Execute(closing);

            Assert.False(closing.Cancel);
            Assert.False(_viewModel.EnablePolling.Value);
            Assert.All(_viewModel.GuiStartupConfigurationCollection, unit => Assert.Equal(UnitState.DisConnect, unit.State));
            Assert.True(File.Exists(TestData.UnitList));
            // The list reaches unitlist.json and no temporary file is left beside it.
            Assert.False(File.Exists(TestData.UnitListTemporary));
            Assert.Equal(new[] { "1 unit 1", "2 unit 2" }, SavedNames());
        }

        [Fact]
        public void AboutShowsTheAssemblyTitleVersionAndCopyright()
        {
            AboutViewModel about = null;
            _dialogs.User = dialog => about = (AboutViewModel)dialog;

            _viewModel.AboutCommand.Execute();

            // The window title and the About dialog's values all come from the launcher assembly's
            // attributes.
            Assert.Equal("ProcessorControlLauncher", _viewModel.Title);
            Assert.Equal("ProcessorControlLauncher", about.Title);
            Assert.Equal("Version: 1.0.0.0", about.Version);
            Assert.Equal("Copyright (c) FENVELIA", about.Copyright);
        }
    }
}
