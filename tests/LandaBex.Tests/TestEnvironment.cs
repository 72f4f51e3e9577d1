using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LandaBex.Tests
{
    // The app keeps its files under %LocalAppData%; on Linux .NET takes that folder from
    // XDG_DATA_HOME, so every test run gets its own empty one before any app class is touched.
    internal static class TestEnvironment
    {
        public static string LocalAppData { get; private set; }

        [ModuleInitializer]
        internal static void Init()
        {
            LocalAppData = Path.Combine(Path.GetTempPath(), "landabex-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(LocalAppData);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", LocalAppData);
        }
    }
}
