using System;
using System.IO;
using Xunit;

// All tests share one database file, so none run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velverix.MediaSync.WpfClient40.Tests
{
    /// <summary>
    /// Points |DataDirectory|, where the connection string finds the database, at a fresh
    /// temporary folder once per run: for the tests of this collection, or for a test that calls
    /// Init first.
    /// </summary>
    [CollectionDefinition(Name)]
    public class TestDatabase : ICollectionFixture<TestDatabase>
    {
        public const string Name = "Database";

        static TestDatabase()
        {
            var folder = Path.Combine(Path.GetTempPath(), "MediaSyncTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
        }

        /// <summary>
        /// Calling it runs the static constructor.
        /// </summary>
        public static void Init()
        {
        }
    }
}
