using System;
using System.IO;
using System.Reactive.Concurrency;
using Reactive.Bindings;
using FenveLia.ProcessorControl.Launcher.Models;
using Xunit;

// The launcher's data folder and working directory are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Points the launcher's data folder (ApplicationData, which Mono takes from XDG_CONFIG_HOME)
    /// into a folder of the tests' own. Under Mono the launcher's paths joined with "\\" are single
    /// names beside ApplicationData, so they all stay inside Folder.
    /// </summary>
    internal static class TestData
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "launcher-tests-" + Guid.NewGuid());

        /// <summary>
        /// With no WPF dispatcher here, ReactiveProperty's UI scheduler would post to the test
        /// thread's context; the immediate scheduler runs as the dispatcher would, in order.
        /// </summary>
        static TestData()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
            ReactivePropertyScheduler.SetDefault(ImmediateScheduler.Instance);
        }

        public static string UnitList => AppDataAccess.RootPath + "\\unitlist.json";

        public static string UnitListTemporary => UnitList + ".tmp";

        /// <summary>
        /// Empties the data folder and makes it anew, as the program's first start does.
        /// </summary>
        public static AppDataAccess NewAppData()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            Directory.CreateDirectory(Folder);
            return new AppDataAccess();
        }
    }
}
